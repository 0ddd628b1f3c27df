using System;
using QuaviBex.Animation.Traits;

namespace QuaviBex.Animation
{
    /// <summary>
    /// Represents an animation between two Strings values.
    /// </summary>
    public class StringKeyFrameAnimation : KeyFrameAnimation<String>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="StringKeyFrameAnimation"/> class.
        /// </summary>
        public StringKeyFrameAnimation()
        {
            // Turned off at construction because StringTraits does not blend two strings; it only
            // concatenates, copies and assigns them.
            EnableInterpolation = false;
        }

        /// <summary>
        /// Gets the traits of value.
        /// </summary>
        /// <value>The traits of value.</value>
        public override IAnimationValueTraits<String> Traits
        {
            get { return Singleton<StringTraits>.Instance; }
        }
    }
}
