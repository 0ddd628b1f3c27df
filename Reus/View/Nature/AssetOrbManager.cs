/*
 * Holds the nature asset passed to its constructor; the class exposes no other members.
 */
namespace Reus.View.Nature
{
    using Reus.View.Components;
    using Microsoft.Xna.Framework;
    using Reus.Model;
    using QuaviBex;
    using QuaviBex.Animation;
    using QuaviBex.Animation.Easing;
    using QuaviBex.Game;
    using QuaviBex.Game2D;

    internal class AssetOrbManager
    {
        /// <summary>
        /// Set once by the constructor.
        /// </summary>
        private NatureAsset asset;

        public AssetOrbManager(NatureAsset asset)
        {
            this.asset = asset;
        }
    }
}
