/*
 * An aurora spawns on a patch and drifts around the planet each frame. When it meets a giant other
 * than its creator, it grants that giant a temporary movement bonus and a heal that grows with the
 * aurora's age. MoveAurora advances the wrapped Position and fires a patch trigger on entering a
 * new patch; CheckCollision then tests for a giant at the current Position and Width. Speed, Time
 * and Width start from the shared ability settings, while the per-level settings supply the buff
 * and heal modifiers.
 */
namespace Reus.Model
{
    using System;
    using System.Linq;

    using Microsoft.Xna.Framework;

    using Reus.Model.Buffs;
    using Reus.Model.Giants;
    using Reus.Model.Giants.Settings;
    using Reus.Settings.Model;

    /// <summary>
    /// An aurora is an environmental hazard caused by the Mage/Giant.
    /// </summary>
    public class Aurora
    {
        private readonly AuroraAbilitySettings settings;
        private readonly AuroraAbilitySettingsLevel settingsLevel;

        private float position;

        private bool right;

        public Aurora(Giant giant, TimeSpan spawnTime, Patch patch, AuroraAbilitySettings settings, AuroraAbilitySettingsLevel settingsLevel, bool right)
        {
            this.Giant = giant;
            // Assigned to the field directly, so the patch's relative index must already lie on
            // the same 0 to 1 scale that the Position setter keeps.
            this.position = patch.RelativeIndex;
            this.SpawnTime = spawnTime;
            this.Start = patch;
            this.settings = settings;
            this.settingsLevel = settingsLevel;
            this.Speed = settings.Speed;
            this.Time = settings.Time;
            this.Width = settings.Width;
            this.right = right; ;
            this.CurrentPatch = patch;
        }

        public TimeSpan SpawnTime { get; private set; }

        public Patch Start { get; private set; }

        public float Position
        {
            get
            {
                return this.position;
            }

            set
            {
                // Wraps a position that has left the 0 to 1 range back into it, for example
                // -0.02 becomes 0.98 and 1.02 becomes 0.02.
                if (value < 0)
                    this.position = value + 1;
                else if (value >= 1)
                    this.position = value - 1;
                else
                    this.position = value;
            }
        }

        private Patch CurrentPatch { get; set; }

        public float Speed { get; set; }

        public float Time { get; set; }

        public float Width { get; set; }

        public Giant Giant { get; set; }

        public bool Right
        {
            get
            {
                return this.right;
            }
        }

        public void MoveAurora(GameTime gameTime)
        {
            if (this.Right)
            {
                // Speed is distance per millisecond: at 0.0001, a 16 ms frame moves 0.0016 of the
                // way round, toward lower positions when Right is set.
                Position -= (float)gameTime.ElapsedGameTime.TotalMilliseconds * this.Speed;
            }
            else
            {
                Position += (float)gameTime.ElapsedGameTime.TotalMilliseconds * this.Speed;
            }

            // The trigger fires only when the patch under Position changes, not on every frame.
            var p = CurrentPatch.Planet.Surface.GetPatchAt(this.Position);
            if (p != this.CurrentPatch)
            {
                this.CurrentPatch = p;
                this.CurrentPatch.Trigger("Aurora_Moved");
            }
        }

        public bool CheckCollision()
        {
            // Only the first giant overlapping the aurora is considered; if that giant is the
            // creator, the call returns false even when another giant also overlaps.
            var giant = this.Start.Planet.Giants.FirstOrDefault(g => g.HasCollision(this.Position, this.Width));
            if (giant == null || giant == this.Giant)
                return false;

            giant.AddBuff(new AdditiveGiantBuff("Movement", TimeSpan.FromSeconds(this.settingsLevel.Duration), giant.MovementSpeed * (this.settingsLevel.SpeedBonusPercentage / 100), "Aurora"));
            // With base 10, modifier 2 and an aurora spawned 3 s ago, the heal is 10 + 3000 * 2 /
            // 1000 = 16.
            giant.Health += this.settings.HealingPowerBase + (float)(giant.Planet.GameTime - this.SpawnTime).TotalMilliseconds * this.settingsLevel.HealingPowerModifier / 1000;

            return true;
        }
    }
}
