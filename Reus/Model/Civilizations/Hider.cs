/*
 * Decoration item that copies a randomly chosen nature asset from the planet and gives it a random
 * colour and offset.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model.Civilizations
{
    public class Hider : IItem
    {
        private readonly Planet planet;
        public Asset Asset { get; set; }
        public Vector2 Offset { get; set; }
        public Color Color { get; set; }

        public Hider(Planet planet)
        {
            this.planet = planet;
            // Gathers every NatureAsset in all patch slots, shuffles them and takes the first, so
            // construction throws if the planet has none.
            this.Asset = this.planet.Surface.SelectMany(p => p.Slots).OfType<NatureAsset>().Shuffle(RandomHelper.Random).First();
            this.Color = new Color(RandomHelper.NextFloat(),RandomHelper.NextFloat(),RandomHelper.NextFloat());
            // The horizontal offset spans -100 to 100, the vertical only -1 to 1.
            this.Offset = new Vector2(RandomHelper.NextFloat(-100, 100), RandomHelper.NextFloat(-1, 1));
        }
    }
}
