/*
 * Supplies the string operations the animation system calls on values: adding concatenates,
 * copying and setting pass references, and creating yields null.
 */
using System;

namespace QuaviBex.Animation.Traits
{
    /// <summary>
    /// The traits of <see cref="string"/> to create new animation property values and support animation.
    /// </summary>
    internal class StringTraits : Singleton<StringTraits>, IAnimationValueTraits<string>
    {
        static readonly StringTraits singleton = new StringTraits();

        /// <summary>
        /// For example "ab" added to "cd" gives "abcd"; order matters, with a first.
        /// </summary>
        public void Add(ref string a, ref string b, ref string result)
        {
            result = a + b;
        }

        public void Interpolate(ref string from, ref string to, float time, ref string result)
        {
            throw new NotImplementedException();
        }

        public void Create(ref string reference, out string value)
        {
            value = null;
        }

        /// <summary>
        /// Strings are immutable, so sharing the reference is enough for a copy.
        /// </summary>
        public void Copy(ref string source, ref string target)
        {
            target = source;
        }

        public void SetIdentity(ref string identity)
        {
            // This is the neutral value for Add: concatenating it to "ab" still gives "ab".
            identity = string.Empty;
        }

        public void Recycle(ref string value)
        {
        }

        public void Set(ref string value, IAnimatableProperty<string> property)
        {
            property.AnimationValue = value;
        }

        public void Reset(IAnimatableProperty<string> property)
        {

        }
    }
}
