using System;
using Reus.Model.Aspects;

namespace Reus.Model.Flora
{
    /// <summary>
    /// Provides data for events involving a <see cref="Aspect"/>.
    /// </summary>
    public class AspectEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the <see cref="Aspect"/> that the event is about.
        /// </summary>
        public Aspect Aspect
        {
            get;
            private set;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AspectEventArgs" /> class.
        /// </summary>
        /// <param name="aspect">The <see cref="Aspect"/> that the event is about.</param>
        public AspectEventArgs(Aspect aspect)
        {
            // The aspect is stored as given, and a null value is not rejected.
            Aspect = aspect;
        }
    }
}
