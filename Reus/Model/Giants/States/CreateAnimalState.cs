/*
 * Shared body of the animal-creating abilities. It yields a MoveState to the target patch, plays
 * the subclass's animation and spends one charge. Then it tries the level's animal types in order.
 * The first type whose requirements the patch meets is spawned with the level's stat bonuses and
 * those of the level's aspects that fit it. Each type that fails only records its FailureReason.
 * Subclasses supply just the animation.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuaviBex.Extensions;
using Reus.Model.Giants.Settings;
using Reus.Model.Requirements;

namespace Reus.Model.Giants.States
{
    /// <summary>
    /// Walks to the patch and, with a charge left, places the first animal of the giant's level
    /// whose requirements the patch meets, with the level's bonuses and aspects; when none fits the
    /// giant thinks of the most common reason.
    /// </summary>
    public abstract class CreateAnimalState : CoroutineState
    {
        protected readonly Reus.Settings.Model.Ability ability;
        protected readonly Patch patch;
        protected readonly IAbilitySettingsContainer<CreateAnimalSettingsLevel, CreateAnimalSettings> settings;
        private readonly string animation;

        protected CreateAnimalState(Reus.Settings.Model.Ability ability, Patch patch,
            IAbilitySettingsContainer<CreateAnimalSettingsLevel, CreateAnimalSettings> settings, string animation)
        {
            this.ability = ability;
            this.patch = patch;
            this.settings = settings;
            this.animation = animation;
        }

        public override string Name { get { return ability.ToString(); } }

        public override IEnumerator OnProcess(Giant giant)
        {
            yield return new MoveState(patch);
            if (!giant.Abilities[ability].HasCharges)
                yield break;

            // Once the animation starts the action can no longer be overridden.
            IsOverridable = false;
            yield return giant.Animation.Play(animation, 0.3f).WaitForEnd();
            // The charge is spent before any requirement check, so a placement that fails still
            // costs one.
            giant.Abilities[ability].NumCharges -= 1;

            var level = settings.GetLevel(giant, ability);
            var failures = new List<FailureReason>();
            foreach (var definition in level.AnimalTypes.Select(a => ModelSettings.Instance.AnimalDefinitions[a]))
            {
                var reason = Animals.AnimalLogic.MeetsRequirements(definition, patch, patch.AnimalSource);
                if (reason != FailureReason.None)
                {
                    failures.Add(reason);
                    continue;
                }
                var aspects = ModelSettings.Instance.AspectParams.GetByNameAndValid(level.Aspects, definition, patch, null).ToArray();
                giant.Planet.Animals.SpawnAnimalSource(definition, patch, new ScalableAssetStatWrapper(
                    level.AbundanceBonus, level.MechanicsBonus, level.ValuablesBonus, level.DangerBonus, level.FloraBonus), aspects);
                yield break;
            }
            if (failures.Count > 0)
                giant.Thoughts.Add(new Thought.UnableToPlaceFloraThought(failures.ArgMax(r => failures.Count(f => f == r))));
        }
    }
}
