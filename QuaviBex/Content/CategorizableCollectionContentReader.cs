/*
 * Rebuilds a CategorizableCollection from content: an Int32 count followed by that many objects
 * read with ReadObject.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

namespace QuaviBex.Content
{
    public class CategorizableCollectionContentReader<T> : ContentTypeReader<CategorizableCollection<T>>
    {
        protected override CategorizableCollection<T> Read(ContentReader input, CategorizableCollection<T> existingInstance)
        {
            List<T> contentCollection = new List<T>();
            int count = input.ReadInt32();


            for (int i = 0; i < count; i++)
            {
                contentCollection.Add(input.ReadObject<T>());
            }

            // existingInstance is ignored; a new collection is built each time, empty when count
            // is zero or less.
            return new CategorizableCollection<T>(contentCollection);
        }
    }
}
