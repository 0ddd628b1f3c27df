/*
 * A named collection of skeletons that adds nothing to what NamedObjectCollection provides.
 */
using Microsoft.Xna.Framework.Content;
using QuaviBex.Collections;

namespace QuaviBex.SkeletalAnimation
{
    public class SkeletonCollection : NamedObjectCollection<Skeleton>
    {
    }
}
