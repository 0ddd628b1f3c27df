using Microsoft.Xna.Framework;

namespace Reus.Model
{
    /// <summary>
    /// A place on a patch that holds at most one asset. Position is in 0..1 patch space.
    /// </summary>
    public abstract class AssetSlot
    {
        public abstract Asset Asset { get; set; }

        public abstract int Index { get; }

        public bool IsSpecial { get; protected set; }

        public Vector2 Position { get; protected set; }

        /// <summary>
        /// The other slots of the same row; the special slot has none.
        /// </summary>
        public AssetSlot[] OthersInRow { get; internal set; }

        /// <summary>
        /// Position in planet space: X runs over the whole ring (patch index plus the in-patch X,
        /// divided by the patch count), Y is the in-patch height.
        /// </summary>
        public Vector2 PlanetPosition
        {
            get
            {
                var patch = Asset.Patch;
                return new Vector2((patch.Index + Position.X) / patch.Planet.PlanetPatchCount, Position.Y);
            }
        }
    }
}
