/*
 * Coroutine for the mountain ability. It moves to the patch, plays the start animation and spends
 * a charge. Then it lifts each patch within Radius, fires the giant's created event and waits for
 * the finish animation. Radius comes from the shared settings, not from the giant's level.
 */
using System;
using System.Collections;
using Reus.Model.Giants.Abilities;

namespace Reus.Model.Giants.States
{
    /// <summary>
    /// Walks to the patch and, with a charge left, raises the patches within Radius above the
    /// mountain height, the centre highest; a patch is never lowered.
    /// </summary>
    internal class CreateMountainState : CoroutineState
    {
        private readonly Reus.Settings.Model.Ability ability;
        private readonly Patch patch;
        private readonly IAbilitySettingsContainer<AbilitySettingsLevel, RaiseMountainSettings> settings;

        public CreateMountainState(Reus.Settings.Model.Ability ability, Patch patch,
            IAbilitySettingsContainer<AbilitySettingsLevel, RaiseMountainSettings> settings)
        {
            this.ability = ability;
            this.patch = patch;
            this.settings = settings;
        }

        public override string Name { get { return ability.ToString(); } }

        public override IEnumerator OnProcess(Giant giant)
        {
            yield return new MoveState(patch);
            if (!giant.Abilities[ability].HasCharges)
                yield break;

            IsOverridable = false;
            yield return giant.Animation.Play(AnimationNames.RockGiant_Raise_Mountain_Start, 0.3f).WaitForEnd();
            giant.Abilities[ability].NumCharges -= 1;

            var radius = settings.Settings.Radius;
            foreach (var p in giant.Planet.Surface.GetRange(patch, radius))
            {
                // Height falls linearly with distance from MaxPatchHeight at the centre. Dividing
                // by radius + 1f keeps the division in floating point and the edge factor above
                // zero. With radius 2 the factor is 1, 2/3 and 1/3 at distances 0, 1 and 2, so
                // even the edge stays above MountainHeightThreshold + 1.
                var height = Patch.MountainHeightThreshold + 1 + (Patch.MaxPatchHeight - Patch.MountainHeightThreshold - 1) * (1 - patch.GetDistance(p) / (radius + 1f));
                // Max leaves patches that are already higher untouched.
                p.Elevation = Math.Max(p.Elevation, height);
                p.Trigger("CreateMountain_HeightIncrease");
            }
            giant.Trigger(GiantEvents.CreateMountain_Created);
            yield return giant.Animation.Play(AnimationNames.RockGiant_Raise_Mountain_Finish, 0.3f).WaitForEnd();
        }
    }
}
