/*
 * Reads a count-prefixed list of Skeleton objects into a SkeletonCollection.
 */
using Microsoft.Xna.Framework.Content;

namespace QuaviBex.SkeletalAnimation.Content
{
    class SkeletonCollectionReader : ContentTypeReader<SkeletonCollection>
    {
        protected override SkeletonCollection Read(ContentReader input, SkeletonCollection existingInstance)
        {
            // A new collection is always built, and any existing instance passed by the loader is
            // ignored.
            SkeletonCollection list = new SkeletonCollection();
            int count = input.ReadInt32();
            for (int i = 0; i < count; i++)
            {
                list.Add(input.ReadObject<Skeleton>());
            }
            return list;
        }
    }
}
