/*
 * Base for area effects centred on a point of the planet's surface. Subclasses implement
 * UpdateAura and use the protected queries to find the giants, civilizations, nature assets, their
 * aspects or the patches that overlap Position and Width. The queries are lazy LINQ sequences, so
 * each one is evaluated anew every time it is enumerated.
 */
namespace Reus.Model.Aura
{
    using System.Collections.Generic;
    using System.Linq;

    using Aspects;

    using Microsoft.Xna.Framework;

    using Reus.Model.Civilizations;
    using Reus.Model.Giants;

    using QuaviBex.Extensions;

    public abstract class Aura
    {
        protected AuraTarget Target { get; set; }

        protected float Width { get; set; }

        protected float Position { get; set; }

        protected Planet Planet { get; set; }

        public abstract void UpdateAura(GameTime gameTime);

        protected Aura(float position, float width, AuraTarget target, Planet planet)
        {
            this.Position = position;
            this.Width = width;
            this.Target = target;
            this.Planet = planet;
        }

        protected IEnumerable<Giant> GetGiantsWithinAura()
        {
            return this.Planet.Giants.Where(g => g.HasCollision(this.Position, this.Width));
        }

        protected IEnumerable<NatureAsset> GetAssetsWithinAura()
        {
            // Starts from the patches in range, drops patches that have no special asset, then
            // also requires each asset to collide with the aura itself.
            return this.GetPatchesWithinAura().Select(p => p.SpecialAsset).NotNull().Where(na => na.HasCollision(this.Position, this.Width));
        }

        protected IEnumerable<Civilization> GetCivilizationsWithinAura()
        {
            return this.Planet.Civilizations.Where(c => c.HasCollision(this.Position, this.Width));
        }

        protected IEnumerable<Aspect> GetGenesWithinAura()
        {
            this.GetAssetsWithinAura();
            return this.GetAssetsWithinAura().SelectMany(a => a.Aspects);
        }

        protected IEnumerable<Patch> GetPatchesWithinAura()
        {
            // Converts the width to a patch radius, truncated: with 100 patches and a width of
            // 0.1, the radius is 100 * 0.1 / 2 = 5.
            return this.Planet.Surface.GetRadialRange(this.Position, (int)(this.Planet.Surface.Count * this.Width / 2));
        }
    }
}
