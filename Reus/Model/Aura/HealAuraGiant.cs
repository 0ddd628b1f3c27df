/*
 * Heals the chosen target (giants, nature assets or civilizations) around the owning giant at a
 * fixed rate per second; any other target value makes an update do nothing.
 */
namespace Reus.Model.Aura
{
    using System.Linq;

    using QuaviBex.Extensions;
    using Microsoft.Xna.Framework;
    using Reus.Model.Civilizations;
    using Reus.Model.Giants;

    internal class HealAuraGiant : GiantAura
    {
        public float HealPerSecond { get; set; }

        public HealAuraGiant(float position, float width, AuraTarget target, Planet planet, float healPerSecond, Giant giant)
            : base(position, width, target, planet, giant)
        {
            this.HealPerSecond = healPerSecond;
        }

        public override void UpdateAura(GameTime gameTime)
        {
            // Moves the aura to the owner's current position before the range queries, so the
            // healed area follows the giant from frame to frame.
            this.Position = this.Owner.Position;
            if (this.Target == AuraTarget.Giants)
            {
                // Uses the same per-second scaling as the asset-owned heal: 20 per second over a
                // 16 ms frame adds 0.32, and the array snapshot fixes the set first.
                this.GetGiantsWithinAura().ToArray().Foreach(g => g.Health += HealPerSecond / 1000 * gameTime.ElapsedGameTime.Milliseconds);
            }
            else
                if (this.Target == AuraTarget.Assets)
                {
                    this.GetAssetsWithinAura().ToArray().Foreach(a => a.Health += HealPerSecond / 1000 * gameTime.ElapsedGameTime.Milliseconds);
                }
                else
                    if (this.Target == AuraTarget.Civilizations)
                    {
                        this.GetCivilizationsWithinAura().ToArray().Foreach(civ => civ.HP += HealPerSecond / 1000 * gameTime.ElapsedGameTime.Milliseconds);
                    }
        }
    }
}
