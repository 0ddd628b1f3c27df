/*
 * Factory for nature asset representations and icons. Initialize receives the factory database,
 * and creation receives any previous representation and a runtime-add flag.
 */
using QuaviBex;
using QuaviBex.Game;
using QuaviBex.Graphics;
using Microsoft.Xna.Framework.Content;
using Reus.Model;

namespace Reus.View.Nature
{
    public interface IFloraRepresentationFactory : INamedObject
    {
        void Initialize(RepresentationFactoryDatabase database);

        NatureAssetRepresentation CreateRepresentation(NatureAsset asset, NatureAssetRepresentation oldAsset, bool isRuntimeAdd);

        Icon CreateIcon(ContentManager contentManager);
    }
}
