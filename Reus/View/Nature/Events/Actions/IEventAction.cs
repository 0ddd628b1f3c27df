/*
 * Action an event runs against an asset and its game object.
 */
using Reus.Model;
using QuaviBex;
using QuaviBex.Game;
using Microsoft.Xna.Framework.Content;

namespace Reus.View.Nature.Events.Actions
{
    public interface IEventAction
    {
        void Fire(Asset asset, GameObject assetRep);
    }
}
