/*
 * Base for giant abilities that place mines. Subclasses pass in the ability and its settings
 * container. The ability reads that container per giant to rate a target patch and to create the
 * CreateMineState that carries out the action. Its range is the planet surface's range around the
 * patch.
 */
using System.Collections.Generic;
using System.Linq;
using Reus.IO;
using Reus.Model.Giants.Settings;
using Reus.Model.Giants.States;
using Reus.Model.Mines;
using Reus.Model.Requirements;
using Reus.Settings.Model;

namespace Reus.Model.Giants.Abilities
{
	/// <summary>
	/// A create mine ability is an ability that creates a mine.
	/// </summary>
	public abstract class CreateMineAbility : ActiveAbility, IActiveRangeAbility
	{
		protected readonly Ability ability;
		protected readonly IAbilitySettingsContainer<CreateMineSettingsLevel, AspectAbilitySettings> settings;

		public virtual IState CreateState(Giant giant, Patch patch)
		{
			return new CreateMineState(ability, patch, settings);
		}

		public AbilityEffectiveness CalculateEffectiveness(Giant giant, Patch patch)
		{
			// The level depends on the giant, so the mine types on offer can differ from one giant
			// to another.
			CreateMineSettingsLevel settings = this.settings.GetLevel(giant, ability);

			// One mine type whose definition meets its requirements on this patch, against the
			// current mine, is enough.
			bool canCreateMineType =
				settings.MineTypes.Any(
					str =>
					MineLogic.MeetsRequirements(ModelSettings.Instance.MineDefinitions[str], patch, patch.Mine) ==
						FailureReason.None
				);

			if (!canCreateMineType)
				return AbilityEffectiveness.NoEffect;

			// This is checked only after some mine type fits. An unowned patch on a planet with
			// any civilization, or a patch that has a special asset, gives Ineffective. On a
			// planet with no civilizations, an unowned patch still gives Effective.
			if ((patch.Owner == null && patch.Planet.Civilizations.Count > 0) || patch.SpecialAsset != null)
				return AbilityEffectiveness.Ineffective;

			return AbilityEffectiveness.Effective;
		}

		public IEnumerable<Patch> GetRange(Giant giant, Patch patch, int modifier = 0)
		{
			return giant.Planet.Surface.GetRange(patch, modifier);
		}

		protected CreateMineAbility(Ability ability, IAbilitySettingsContainer<CreateMineSettingsLevel, AspectAbilitySettings> settings)
		{
			this.ability = ability;
			this.settings = settings;
		}

		public override IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings
		{
			get
			{
				return this.settings;
			}
		}
	}
}
