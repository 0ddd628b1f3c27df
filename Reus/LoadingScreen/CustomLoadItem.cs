/*
 * Adapts a delegate into a load item that runs it when loaded.
 */
using System;

namespace Reus.LoadingScreen
{
    class CustomLoadItem : ILoadItem
    {
        Action action;

        public CustomLoadItem(Action action)
        {
            this.action = action;
        }

        public void Load()
        {
            // A null action fails here rather than in the constructor.
            action.Invoke();
        }
    }
}
