/*
 * Named collection of skeleton animations whose names compare case-insensitively under the
 * invariant culture.
 */
using System;
using QuaviBex.Collections;

namespace QuaviBex.SkeletalAnimation
{
    public class SkeletonAnimationCollection : NamedObjectCollection<SkeletonAnimation>
    {
        public SkeletonAnimationCollection()
            : base(StringComparer.InvariantCultureIgnoreCase)
        {
        }
    }
}
