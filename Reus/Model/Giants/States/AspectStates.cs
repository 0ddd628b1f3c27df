/*
 * States that carry out a giant's aspect, mine and swamp actions. The aspect states and
 * ChemicalRocksState are coroutines: OnProcess first yields a MoveState to the target, then
 * rechecks the ability's charges and plays an animation. After a named animation event it spends a
 * charge and applies the effect, and finally waits for the animation to end. ChemicalRocksState
 * hands the placement step to CreateMineState.OnProcess, which spends the charge and picks the
 * first allowed mine type. CreateSwampState instead queues a MoveState and a
 * CreateSwampChannelState in its state machine, and persists its patch and ability through
 * Serialize and Deserialize.
 */
using System;
using System.Collections;
using System.Linq;
using Game.Settings.Grammar;
using Reus.IO;
using Reus.Model.Civilizations;
using Reus.Model.Giants.Abilities;
using Reus.Model.Giants.Settings;
using Reus.Model.Requirements;
using QuaviBex.Extensions;


namespace Reus.Model.Giants.States
{
    // ReSharper disable once InconsistentNaming
    [System.Runtime.InteropServices.Guid("577721A9-4177-4218-A1D0-E92F1802C5BC")]
    internal class AspectOfTheHuntState : AspectState
    {
        /// <summary>
        /// The stored target patch, used for the population check; the move itself goes to
        /// Destination from the base.
        /// </summary>
        private readonly Patch patch;
        private readonly IAbilitySettingsContainer<AspectOfTheHuntSettingsLevel, AspectOfTheHuntSettings> settings;
        private readonly Reus.Settings.Model.Ability ability;

        public AspectOfTheHuntState(
            Patch patch,
            IAbilitySettingsContainer<AspectOfTheHuntSettingsLevel, AspectOfTheHuntSettings> settings
            ) : base(settings, Reus.Settings.Model.Ability.AspectOfTheHunt, patch)
        {
            this.patch = patch;
            this.settings = settings;
            ability = Reus.Settings.Model.Ability.AspectOfTheHunt;
        }

        public override IEnumerator OnProcess(Giant giant)
        {
            // The level is read before moving, so the population bonus matches the level at the
            // start of the action.
            AspectOfTheHuntSettingsLevel settingsLevel = settings.GetLevel(giant, ability);
            yield return new MoveState(Destination);

            // If the charges ran out during the walk, the action ends here with no animation, no
            // charge spent and no genes planted.
            if (giant.Abilities[ability].HasCharges)
                // we check again not consuming it because we need to check if we have space in the hierarchy still
            {
                AnimationContext context = giant.Animation.Play("Aspect of the Hunt", 0.3f);
                // Set before the wait, so the state counts as non-overridable for the rest of the
                // action, including the charge spend and PlantGenes.
                IsOverridable = false;
                // The charge and the effect wait for this named event, so they line up with that
                // point of the animation.
                yield return context.WaitForNamedEvent("Hunt2");

                // so we use it now
                giant.Abilities[ability].NumCharges -= 1;

                PlantGenes(giant);

                // Triggered on the giant's current patch after the move, not on the stored patch
                // field.
                giant.Patch.Trigger("AspectOfTheHunt_Planted");

                Civilization owner = patch.Owner;
                // The bonus applies only to a patch inside the owner's city center; unowned
                // patches and patches outside it get nothing.
                if (owner != null && owner.CityCenter.Contains(patch))
                {
                    // Because isMultiplier is false, a PopulationBonus of 5 raises population by
                    // 5, not by a factor of 5.
                    owner.IncreaseStatInstantly(CivMainStat.Population, settingsLevel.PopulationBonus, isMultiplier: false);
                }

                // The state stays active until the animation finishes, after the effect has
                // already been applied.
                yield return context.WaitForEnd();
            }
        }
    }

    // ReSharper disable once InconsistentNaming
    [System.Runtime.InteropServices.Guid("D27EFFEE-3B59-410E-9366-7E3A6068BD71")]
    internal class AspectOfTheExoticState : AspectState
    {
        private readonly Patch patch;
        /// <summary>
        /// Not readonly, unlike the matching fields of the other aspect states; the constructor is
        /// the only place that assigns it.
        /// </summary>
        private IAbilitySettingsContainer<AspectOfTheExoticSettingsLevel, AspectOfTheExoticSettings> settings;
        private Reus.Settings.Model.Ability ability;

        public AspectOfTheExoticState(
            Patch patch,
            IAbilitySettingsContainer<AspectOfTheExoticSettingsLevel, AspectOfTheExoticSettings> settings
            ) : base(settings, Reus.Settings.Model.Ability.AspectOfTheExotic, patch)
        {
            this.patch = patch;
            this.settings = settings;
            ability = Reus.Settings.Model.Ability.AspectOfTheExotic;
        }

        public override IEnumerator OnProcess(Giant giant)
        {
            // Unlike the other aspects, this state moves to the stored patch rather than to
            // Destination.
            yield return new MoveState(patch);

            if (giant.Abilities[ability].HasCharges)
            {
                AspectOfTheExoticSettingsLevel level = settings.GetLevel(giant, ability);
                AnimationContext context = giant.Animation.Play("Exotic Hide Genetics", 0.3f);
                IsOverridable = false;
                yield return context.WaitForNamedEvent("Exotic1");
                // As in the other aspect states, the charge is spent only once the named event
                // arrives.
                giant.Abilities[ability].NumCharges -= 1;


                PlantGenes(giant);

                // Triggered on the giant's current patch, with a trigger name that differs from
                // the state's own name.
                giant.Patch.Trigger("AspectOfTheHide_Planted");

                yield return context.WaitForEnd();
            }
        }
    }

    // ReSharper disable once InconsistentNaming
    [System.Runtime.InteropServices.Guid("FB9E77A5-08CE-471E-9B39-1045181CF1FE")]
    public class AspectOfTheLeafState : AspectState
    {
        private readonly Patch patch;
        private readonly IAbilitySettingsContainer<AspectOfTheLeafSettingsLevel, AspectOfTheLeafSettings> settings;
        private readonly Reus.Settings.Model.Ability ability;

        public AspectOfTheLeafState(
            Patch patch,
            IAbilitySettingsContainer<AspectOfTheLeafSettingsLevel, AspectOfTheLeafSettings> settings
            ) : base(settings, Reus.Settings.Model.Ability.AspectOfTheLeaf, patch)
        {
            this.patch = patch;
            this.settings = settings;
            ability = Reus.Settings.Model.Ability.AspectOfTheLeaf;
        }

        public override IEnumerator OnProcess(Giant giant)
        {
            yield return new MoveState(Destination);

            if (giant.Abilities[ability].HasCharges)
                // we check again not consuming it because we need to check if we have space in the hierarchy
            {
                AnimationContext context = giant.Animation.Play("Aspect of the Medicine", 0.3f);
                IsOverridable = false;
                // The charge and the effect wait for this named event before running.
                yield return context.WaitForNamedEvent("medicine");

                // so we take use it now
                giant.Abilities[ability].NumCharges -= 1;


                PlantGenes(giant);

                // Unlike the hunt and fruit states, the trigger goes to the stored patch rather
                // than to giant.Patch.
                patch.Trigger("AspectOfTheLeaf_Planted");

                yield return context.WaitForEnd();
            }
        }
    }

    // ReSharper disable once InconsistentNaming
    [System.Runtime.InteropServices.Guid("CE56F6A9-6C89-4FB6-BB0B-F6A43A129DA5")]
    internal class AspectOfTheFruitState : AspectState
    {
        private readonly IAbilitySettingsContainer<AspectOfTheFruitSettingsLevel, AspectOfTheFruitSettings> settings;
        private readonly Reus.Settings.Model.Ability ability;
        private readonly Patch patch;

        public AspectOfTheFruitState(
            Patch patch,
            IAbilitySettingsContainer<AspectOfTheFruitSettingsLevel, AspectOfTheFruitSettings> settings
            ) : base(settings, Reus.Settings.Model.Ability.AspectOfTheFruit, patch)
        {
            this.settings = settings;
            this.patch = patch;
            ability = Reus.Settings.Model.Ability.AspectOfTheFruit;
        }

        public override IEnumerator OnProcess(Giant giant)
        {
            AspectOfTheFruitSettingsLevel settingsLevel = settings.GetLevel(giant, ability);
            // The level fetched above is read before this move, as in AspectOfTheHuntState.
            yield return new MoveState(Destination);

            if (giant.Abilities[ability].HasCharges)
                // we check again not consuming it because we need to check if we have space in the hierarchy
            {
                AnimationContext context = giant.Animation.Play("Aspect of the Fruit", 0.3f);
                IsOverridable = false;
                yield return context.WaitForNamedEvent("Aspect");

                // so we use it now
                giant.Abilities[ability].NumCharges -= 1;

                PlantGenes(giant);

                // Triggered on the giant's current patch after the move.
                giant.Patch.Trigger("AspectOfTheFruit_Planted");

                yield return context.WaitForEnd();
            }
        }
    }

    // ReSharper disable once InconsistentNaming
    [System.Runtime.InteropServices.Guid("9A224B9A-2FDA-46FA-A014-FF4A3E9DD458")]
    public class CreateMineState : CoroutineState
    {
        /// <summary>
        /// The fields are protected so that ChemicalRocksState can move to the same patch and check
        /// the same ability's charges before running this base logic.
        /// </summary>
        protected readonly Reus.Settings.Model.Ability ability;
        protected readonly Patch patch;
        protected readonly IAbilitySettingsContainer<CreateMineSettingsLevel, AbilitySettings> settings;

        public CreateMineState(
            Reus.Settings.Model.Ability ability,
            Patch patch,
            IAbilitySettingsContainer<CreateMineSettingsLevel, AbilitySettings> settings
            )
        {
            this.ability = ability;
            this.patch = patch;
            this.settings = settings;
        }


        public override string Name
        {
            get { return ability.ToString(); }
        }

        /// <summary>
        /// This method does not check HasCharges and spends one charge at once, so any caller has
        /// to confirm charges first, as ChemicalRocksState does.
        /// </summary>
        public override IEnumerator OnProcess(Giant giant)
        {
            // Set at the start, because the charge is spent immediately.
            IsOverridable = false;

            giant.Abilities[ability].NumCharges -= 1;

            var mineDefinitions = giant.Planet.Mines.Definitions;

            var settingsLevel = settings.GetLevel(giant, ability);
            var failureReasons = new System.Collections.Generic.List<FailureReason>();

            Mines.MineDefinition mine = null;
            // The order of MineTypes in the level matters: the first definition that is not
            // globally locked and whose requirements pass on this patch and its current mine wins.
            var possibilities = settingsLevel.MineTypes.Select(type => mineDefinitions[type]);
            foreach (var def in possibilities.Where(def => !def.IsGloballyLocked))
            {
                // Each definition that fails adds one reason, so the list ends up with one entry
                // per rejected type.
                var reason = Mines.MineLogic.MeetsRequirements(def, patch, patch.Mine);
                if (reason == FailureReason.None)
                {
                    mine = def;
                    break;
                }
                failureReasons.Add(reason);
            }

            if (mine == null)
            {
                // The most frequent reason is reported. For example, reasons [A, B, A] give counts
                // 2, 1, 2, so A is chosen.
                FailureReason fail = failureReasons.ArgMax(r => failureReasons.Count(g => g == r));

                // The chosen reason reaches the giant as an UnableToPlaceFloraThought, and no
                // charge is returned.
                giant.Thoughts.Add(new Thought.UnableToPlaceFloraThought(fail));
            }
            else
            {
                // The level's five bonuses are wrapped and passed to PlaceMine together with the
                // chosen definition and the patch.
                var bonus = new ScalableAssetStatWrapper(
                    settingsLevel.AbundanceBonus, settingsLevel.MechanicsBonus,
                    settingsLevel.ValuablesBonus, settingsLevel.DangerBonus, settingsLevel.FloraBonus);

                giant.Planet.Mines.PlaceMine(mine, patch, bonus);
            }
            // Because this is an iterator, all the work above runs on the first MoveNext, and then
            // this single yield ends it.
            yield return null;
        }
    }

    // ReSharper disable once InconsistentNaming
    [System.Runtime.InteropServices.Guid("7A141F8E-DC18-4C23-9344-0027A72FD0AF")]
    public class ChemicalRocksState : CreateMineState
    {
        public ChemicalRocksState(
            Reus.Settings.Model.Ability ability,
            Patch patch,
            IAbilitySettingsContainer<CreateMineSettingsLevel, AbilitySettings> settings
            ) : base(ability, patch, settings)
        {
        }


        public override string Name
        {
            get { return ability.ToString(); }
        }

        public override IEnumerator OnProcess(Giant giant)
        {
            // The move goes to the stored patch before the charge check.
            yield return new MoveState(patch);

            // No charge is spent here; base.OnProcess spends it. If none are left after the move,
            // nothing happens.
            if (giant.Abilities[ability].HasCharges)
            {
                IsOverridable = false;
                AnimationContext context = giant.Animation.Play("Chemical Rocks", 0.3f);
                yield return context.WaitForNamedEvent("Chemical1");
                patch.Trigger("ForceMedium");
                // The outwards-in effect around the giant's patch is yielded before
                // base.OnProcess, so the mine is placed after it.
                yield return TriggerHelper.OutwardsIn(giant.Patch, 2, "CreateMineralEffect", 0.3f);
                // Runs the base coroutine, which spends the charge and either places the mine or
                // records why it could not.
                yield return base.OnProcess(giant);
                yield return context.WaitForEnd();
            }
        }
    }

    // ReSharper disable once InconsistentNaming
    [System.Runtime.InteropServices.Guid("DC9447E2-50B2-406F-9E0C-1CB815D31F66")]
    internal class CreateSwampState : HierarchyState
    {
        /// <summary>
        /// These fields are not readonly because Deserialize refills them on a state built with the
        /// empty constructor.
        /// </summary>
        private Reus.Settings.Model.Ability ability;
        private Patch destination;
        private IAbilitySettingsContainer<CreateSwampSettingsAbilityLevel, AbilitySettings> settings;

        /// <summary>
        /// Leaves destination null, so MakeList adds nothing until Deserialize restores the patch.
        /// </summary>
        protected CreateSwampState()
        {
        } // For Serialization.

        public CreateSwampState(
            Reus.Settings.Model.Ability ability,
            IAbilitySettingsContainer<CreateSwampSettingsAbilityLevel, AbilitySettings> settings,
            Patch destination)
        {
            this.ability = ability;
            this.settings = settings;
            this.destination = destination;
            // Sub-states are queued at construction: first a walk to the destination, then
            // CreateSwampChannelState.
            MakeList();
        }

        public override Token Serialize()
        {
            // The cast assumes the base serializes to a TokenDictionary. The patch is stored by
            // index and the ability as its int value; settings are not written.
            var token = (TokenDictionary) base.Serialize();
            token.Add("Patch", destination.Index);
            token.Add("Ability", (int)ability);
            return token;
        }

        public override void Deserialize(Token token, Giant giant, Planet planet)
        {
            // Reads back the same keys. The settings container is found again through
            // AbilityReflectory by ability id and cast to the swamp settings type.
            destination = planet.Surface[token.GetValue<int>("Patch")];
            ability = (Reus.Settings.Model.Ability)token.GetValue<int>("Ability");
            settings = (IAbilitySettingsContainer<CreateSwampSettingsAbilityLevel, AbilitySettings>)Abilities.AbilityReflectory.Instance[ability].Settings;
            // MakeList runs only after destination is restored, because with a null destination it
            // queues nothing.
            MakeList();
            base.Deserialize(token, giant, planet);
        }

        public override void Enter(Giant giant, TimeSpan totalGameTime)
        {
            base.Enter(giant, totalGameTime);
            // Set after base.Enter, so this state stays overridable whatever the base sets on
            // entry.
            IsOverridable = true;
        }

        public override void Exit(Giant giant, TimeSpan totalGameTime, IState newState)
        {
            base.Exit(giant, totalGameTime, newState);
        }

        public override void MakeList()
        {
            // Guard for the serialization-constructor path, where no destination exists yet.
            if (destination == null)
                return;
            stateMachine.Add(new MoveState(destination));
            stateMachine.Add(new CreateSwampChannelState());
        }
    }
}
