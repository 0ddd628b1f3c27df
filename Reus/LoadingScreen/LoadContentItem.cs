/*
 * Wraps one content-pipeline load as a loadable item: it keeps the ContentManager and asset name
 * given at construction, and Load fetches that asset as type T.
 */
using Microsoft.Xna.Framework.Content;

namespace Reus.LoadingScreen
{
    internal class LoadContentItem<T>: ILoadItem
    {
        public T Result { get; private set; }

        private readonly ContentManager contentManager;
        private readonly string name;

        public LoadContentItem(ContentManager contentManager, string name)
        {
            this.contentManager = contentManager;
            this.name = name;
        }

        public void Load()
        {
            // The loaded asset is stored in Result.
            this.Result = this.contentManager.Load<T>(this.name);
        }
    }
}
