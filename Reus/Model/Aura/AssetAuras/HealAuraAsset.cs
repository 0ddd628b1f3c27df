/*
 * Heals whatever the aura targets (giants, nature assets or civilizations) at a fixed rate per
 * second, while staying at the position given at construction; any other target value makes an
 * update do nothing.
 */
namespace Reus.Model.Aura.AssetAuras
{
    using System.Linq;

    using QuaviBex.Extensions;
    using Microsoft.Xna.Framework;

    using Reus.Model.Civilizations;
    using Reus.Model.Giants;

    internal class HealAuraAsset : AssetAura
    {
        public float HealPerSecond { get; set; }

        public HealAuraAsset(float position, float width, AuraTarget target, Planet planet, float healPerSecond, Asset asset) : 
            base(position, width, target, planet, asset)
        {
            this.HealPerSecond = healPerSecond;
        }

        public override void UpdateAura(GameTime gameTime)
        {
            if (this.Target == AuraTarget.Giants)
            {
                // The rate is per second, so it is scaled by this frame's milliseconds: 20 per
                // second over a 16 ms frame adds 0.32. ToArray fixes the set of healed items
                // before any health changes.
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
