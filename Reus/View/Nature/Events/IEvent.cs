/*
 * Event defined in content that holds actions and attaches to an asset's representation, with a
 * flag for runtime adds.
 */
using Microsoft.Xna.Framework.Content;
using QuaviBex;
using QuaviBex.Game;
using Reus.Model;
using Reus.View.Nature.Events.Actions;

namespace Reus.View.Nature.Events
{
    public interface IEvent
    {
        IEventAction[] Actions { get; }

        void Initialize(GameObject representation, Asset asset, NatureAssetRepresentation assetRepresentation, bool isRuntimeAdd);
    }
}
