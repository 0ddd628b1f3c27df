/*
 * Coroutine for the ocean ability. It walks to the patch, waits for the start animation and spends
 * a charge. It then starts the loop animation and sound without waiting and lowers the range ring
 * by ring, from distance 0 to Radius. After each ring, the last included, it waits ringTime before
 * the finish animation plays.
 */
using System;
using System.Collections;
using System.Linq;
using Reus.Model.Giants.Abilities;

namespace Reus.Model.Giants.States
{
    /// <summary>
    /// Walks to the patch and, with a charge left, sinks the patches within Radius below sea
    /// level ring by ring from the centre over the level's ExpandTime, the centre deepest; a
    /// patch is never raised.
    /// </summary>
    internal class CreateOceanState : CoroutineState
    {
        /// <summary>
        /// Extra depth below -1 that the centre patch reaches.
        /// </summary>
        private const float Depth = 10f;

        private readonly Reus.Settings.Model.Ability ability;
        private readonly IAbilitySettingsContainer<CreateOceanAbilitySettingsLevel, CreateOceanSettings> settings;
        private readonly Patch patch;

        public CreateOceanState(Reus.Settings.Model.Ability ability,
            IAbilitySettingsContainer<CreateOceanAbilitySettingsLevel, CreateOceanSettings> settings, Patch patch)
        {
            this.ability = ability;
            this.settings = settings;
            this.patch = patch;
        }

        public override string Name { get { return ability.ToString(); } }

        public override IEnumerator OnProcess(Giant giant)
        {
            yield return new MoveState(patch);
            if (!giant.Abilities[ability].HasCharges)
                yield break;

            IsOverridable = false;
            yield return giant.Animation.Play(AnimationNames.OceanGiant_CreateOcean_Start, 0.3f).WaitForEnd();
            giant.Abilities[ability].NumCharges -= 1;
            // Not awaited, so the loop keeps playing while the rings sink.
            giant.Animation.Play(AnimationNames.OceanGiant_CreateOcean_Loop, 0.3f);
            giant.Trigger("StartOceanFlatlandSound");

            var radius = settings.Settings.Radius;
            // The centre counts as a ring, hence radius + 1. Example: ExpandTime 6 and Radius 2
            // give 6 / 3 = 2 per ring over three rings.
            var ringTime = settings.GetLevel(giant, ability).ExpandTime / (radius + 1);
            // The range is gathered once and filtered by distance for each ring.
            var range = giant.Planet.Surface.GetRange(patch, radius).ToArray();
            for (int ring = 0; ring <= radius; ring++)
            {
                foreach (var p in range.Where(p => patch.GetDistance(p) == ring))
                {
                    // With radius 2 the centre goes to -11, ring 1 to about -7.67 and ring 2 to
                    // about -4.33. Min keeps patches that are already deeper.
                    p.Elevation = Math.Min(p.Elevation, -1 - Depth * (1 - ring / (radius + 1f)));
                    p.Trigger("CreateOcean_GroundRemoved");
                }
                yield return new WaitForSeconds(giant.Planet, ringTime);
            }
            yield return giant.Animation.Play(AnimationNames.OceanGiant_CreateOcean_Finish, 0.3f).WaitForEnd();
        }
    }
}
