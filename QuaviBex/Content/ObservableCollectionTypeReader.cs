/*
 * Fills an ObservableCollection from a count-prefixed list of shared resources, appending to an
 * existing instance when the loader supplies one.
 */
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework.Content;

namespace QuaviBex.Content
{
    public class ObservableCollectionTypeReader<T> : ContentTypeReader<ObservableCollection<T>>
    {
        protected override ObservableCollection<T> Read(ContentReader input, ObservableCollection<T> existingInstance)
        {
            if (existingInstance == null) existingInstance = new ObservableCollection<T>();

            var numItems = input.ReadInt32();
            for (int i = 0; i < numItems; i++)
                input.ReadSharedResource<T>(item => existingInstance.Add(item));

            return existingInstance;
        }
    }
}
