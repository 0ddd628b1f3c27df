/*
 * Builds the display text for a challenge requirement that compares a civilization stat. It joins
 * a phrase about which tribes must meet the requirement with a phrase about the stat comparison,
 * and the tooltip uses the same text. The constructor casts the handle's requirement to
 * StatRequirement, which throws if the requirement is any other type. Initialize and Dispose do
 * nothing.
 */
using Reus.Model.Civilizations.Challenges;
using Reus.View.UI.Detail.Challenge;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using QuaviBex.Game;
using Reus.Model.Civilizations;
using Reus.Localization;
using Reus.Model;

namespace Reus.View.UI.Detail.Challenge
{
	using Model.Civilizations;

	class StatRequirementDetailControl : CachedChallengeInfoProxy
	{
		StatRequirement requirement;
		Civilization civilization;

		Civilization[] otherCivs;

		public StatRequirementDetailControl (ICivChallengeRequirementHandle handle, CivChallenge challenge)
			: base(handle)
		{
			this.requirement = (StatRequirement)handle.Requirement;
			this.civilization = challenge.Civilization;
		}

		public override void Initialize()
		{

		}

		protected override string BuildTooltip()
		{
			return BuildText();
		}
		

		protected override string BuildText()
		{
			string tribesText;
			// OnlyNeighbours is checked first and takes precedence over the other flags.
			// RequiredForAll, or an Amount above 1, selects the all-neighbours text. For example,
			// Amount 2 with OnlyNeighbours gives the all-neighbours wording rather than a count.
			if (requirement.OnlyNeighbours)
			{
				if (requirement.RequiredForAll || requirement.Amount > 1)
					tribesText = L.Get(LK.StatRequirementAllNeighbours);
				else
					tribesText = L.Get(LK.StatRequirementOneNeighbour);
			}
			else if (requirement.RequiredForAll)
			{
				if (requirement.IncludeSelf)
					tribesText = L.Get(LK.StatRequirementAllTribesIncludingSelf);
				else
					tribesText = L.Get(LK.StatRequirementAllOtherTribes);
			}
			else
			{
				// Without either flag, an Amount of 2 or more is inserted into the text as a
				// count. An Amount of 1 or less gives the single-tribe wording.
				if (requirement.Amount > 1)
					tribesText = L.Get(LK.StatRequirementAmountOfTribes, requirement.Amount);
				else
					tribesText = L.Get(LK.StatRequirementOneTribe);
			}

			string statText;
			// BetterThan true selects the more-than text; every other case uses the less-than
			// text. Both texts receive StatValue and the variable's name.
			if (requirement.BetterThan)
				statText = L.Get(LK.StatRequirementMoreThan, requirement.StatValue, GetVariableText(requirement.CivilizationVariable));
			else
				statText = L.Get(LK.StatRequirementLessThan, requirement.StatValue, GetVariableText(requirement.CivilizationVariable));

			return L.Get(LK.StatRequirementText, tribesText, statText);
		}

		/// <summary>
		/// Only three variables have localized names: food, technology and wealth, which map to the
		/// food, culture and happiness keys. Any other value falls back to its enum name followed
		/// by a colon.
		/// </summary>
		private string GetVariableText(CivilizationVariable variable)
		{
			switch (variable)
			{
				case CivilizationVariable.FoodInUse:
					return L.Get(LK.CivilizationVariableFood);
				case CivilizationVariable.TechnologyInUse:
					return L.Get(LK.CivilizationVariableCulture);
				case CivilizationVariable.WealthInUse:
					return L.Get(LK.CivilizationVariableHappiness);
				default:
					return variable + ":";
			}
		}

		public override void Dispose()
		{
		}
	}
}
