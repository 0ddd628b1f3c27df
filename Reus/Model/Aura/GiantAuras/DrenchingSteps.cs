/*
 * Giant aura that heals its owner in proportion to the total Mechanics of the patches in its
 * range; it does not consult the target setting.
 */
namespace Reus.Model.Aura.GiantAuras
{
    using System.Linq;

    using Microsoft.Xna.Framework;

    using Reus.Model.Giants; 
    using Reus.Settings.Model;

    internal class DrenchingSteps : GiantAura
    {
        public float HPRegenPerMech { get; set; }

        public DrenchingSteps(float position, float width, AuraTarget target, Planet planet, Giant owner, float hpRegenPerMech)
            : base(position, width, target, planet, owner)
        {
            this.HPRegenPerMech = hpRegenPerMech;
        }

        public override void UpdateAura(GameTime gameTime)
        {
            float mechanics = this.GetPatchesWithinAura().Sum(p => (float)p.Mechanics);
            // Per-second regen per mech times total mechanics, scaled by frame milliseconds: 0.5
            // per mech with 8 mechanics over 16 ms gives 0.5 * 8 / 1000 * 16 = 0.064.
            float regenaration = (this.HPRegenPerMech * mechanics) / 1000 * gameTime.ElapsedGameTime.Milliseconds;
            this.Owner.Health += regenaration;
        }
    }
}
