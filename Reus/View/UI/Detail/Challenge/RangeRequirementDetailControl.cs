/*
 * Shows how one civilization challenge range requirement stands, as a short "icon current/min"
 * text and a tooltip giving min, max and current value. Construction reads the current value and
 * subscribes to the civilization property-change events behind the requirement's target. Each
 * event re-reads the value, and the cached text is invalidated only when its whole-number part
 * changes. Dispose removes the same handlers. ListenToValues, UnlistenToValues and GetCurrentValue
 * switch over the same ten targets and throw for any other, while GetIconText falls back to the
 * target's name.
 */
using System;
using System.Text;
using Reus.Localization;
using Reus.Model;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;

namespace Reus.View.UI.Detail.Challenge
{
    /// <summary>
    /// Shows details on a particular range requirement
    /// </summary>
    internal class RangeRequirementDetailControl : CachedChallengeInfoProxy
    {
        #region Instance members	
        /// <summary>
        /// Taken from the challenge at construction; every subscription and value read goes through
        /// this civilization.
        /// </summary>
        private readonly Civilization civ;
        private readonly CivChallenge challenge;
        private readonly RangeRequirement requirement;
        private readonly ICivChallengeRequirementHandle handle;

        /// <summary>
        /// Truncated value last read from the civilization; both the text and the tooltip are built
        /// from it rather than from the live value, so they lag until Initialize or OnValueChanged
        /// updates it.
        /// </summary>
        private int lastValue;

        public RangeRequirementDetailControl(CivChallenge challenge, RangeRequirement requirement,
            ICivChallengeRequirementHandle handle)
            : base(handle)
        {
            this.challenge = challenge;
            this.civ = challenge.Civilization;
            this.requirement = requirement;
            this.handle = handle;
            // Subscribing here means the control listens from construction on and holds handlers
            // on the civilization until Dispose runs.
            Initialize();
        }

        public override void Initialize()
        {
            // The cast truncates toward zero, so a population of 12.9 is shown as 12.
            lastValue = (int)GetCurrentValue();
            ListenToValues();
        }

        protected override string BuildTooltip()
        {
            // Arguments go in the order icon, Min, Max, current value; the localized format string
            // decides where each appears, and Min and Max are passed without the int cast used in
            // BuildText.
            return L.Get(LK.RangeRequirementDetailRangeFormat, GetIconText(), requirement.Min, requirement.Max, lastValue);
        }

        public override void Dispose()
        {
            UnlistenToValues();
        }
        #endregion

        #region Business logic
        /// <summary>
        /// Maps each target to the property events that can change GetCurrentValue's result, e.g.
        /// FoodInUse reads Population and so listens to Population. Greed reads Irresponsibility
        /// but listens to Apathy, Greed and Toxicity, so it gets three handlers. Any other target
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private void ListenToValues()
        {
            switch (requirement.Target)
            {
                case CivilizationVariable.FoodInUse:
                    civ.PropertyChanged[CivilizationProperties.Population] += OnValueChanged;
                    break;
                case CivilizationVariable.WealthInUse:
                    civ.PropertyChanged[CivilizationProperties.Wealth] += OnValueChanged;
                    break;
                case CivilizationVariable.TechnologyInUse:
                    civ.PropertyChanged[CivilizationProperties.Technology] += OnValueChanged;
                    break;
                case CivilizationVariable.FoodGreed:
                    civ.PropertyChanged[CivilizationProperties.Apathy] += OnValueChanged;
                    break;
                case CivilizationVariable.WealthGreed:
                    civ.PropertyChanged[CivilizationProperties.Greed] += OnValueChanged;
                    break;
                case CivilizationVariable.TechGreed:
                    civ.PropertyChanged[CivilizationProperties.Toxicity] += OnValueChanged;
                    break;
                case CivilizationVariable.Greed:
                    civ.PropertyChanged[CivilizationProperties.Apathy] += OnValueChanged;
                    civ.PropertyChanged[CivilizationProperties.Greed] += OnValueChanged;
                    civ.PropertyChanged[CivilizationProperties.Toxicity] += OnValueChanged;
                    break;
                case CivilizationVariable.Danger:
                    civ.PropertyChanged[CivilizationProperties.TotalDanger] += OnValueChanged;
                    break;
                case CivilizationVariable.Awe:
                    civ.PropertyChanged[CivilizationProperties.ApathyRR] += OnValueChanged;
                    break;
                case CivilizationVariable.Flora:
                    civ.PropertyChanged[CivilizationProperties.TotalFlora] += OnValueChanged;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Must mirror ListenToValues case by case so that every handler added is removed; a target
        /// changed in one switch and not the other leaves a handler attached to the civilization.
        /// </summary>
        private void UnlistenToValues()
        {
            switch (requirement.Target)
            {
                case CivilizationVariable.FoodInUse:
                    civ.PropertyChanged[CivilizationProperties.Population] -= OnValueChanged;
                    break;
                case CivilizationVariable.WealthInUse:
                    civ.PropertyChanged[CivilizationProperties.Wealth] -= OnValueChanged;
                    break;
                case CivilizationVariable.TechnologyInUse:
                    civ.PropertyChanged[CivilizationProperties.Technology] -= OnValueChanged;
                    break;
                case CivilizationVariable.FoodGreed:
                    civ.PropertyChanged[CivilizationProperties.Apathy] -= OnValueChanged;
                    break;
                case CivilizationVariable.WealthGreed:
                    civ.PropertyChanged[CivilizationProperties.Greed] -= OnValueChanged;
                    break;
                case CivilizationVariable.TechGreed:
                    civ.PropertyChanged[CivilizationProperties.Toxicity] -= OnValueChanged;
                    break;
                case CivilizationVariable.Greed:
                    civ.PropertyChanged[CivilizationProperties.Apathy] -= OnValueChanged;
                    civ.PropertyChanged[CivilizationProperties.Greed] -= OnValueChanged;
                    civ.PropertyChanged[CivilizationProperties.Toxicity] -= OnValueChanged;
                    break;
                case CivilizationVariable.Danger:
                    civ.PropertyChanged[CivilizationProperties.TotalDanger] -= OnValueChanged;
                    break;
                case CivilizationVariable.Awe:
                    civ.PropertyChanged[CivilizationProperties.ApathyRR] -= OnValueChanged;
                    break;
                case CivilizationVariable.Flora:
                    civ.PropertyChanged[CivilizationProperties.TotalFlora] -= OnValueChanged;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Ignores sender and event data and re-reads the value, so one handler serves every
        /// subscribed property. Only a change in the truncated value updates lastValue and
        /// invalidates: 12.2 to 12.7 stays 12 and does nothing, while 12.7 to 13.1 sets 13 and
        /// invalidates.
        /// </summary>
        private void OnValueChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
        {
            int newValue = (int)GetCurrentValue();
            if (newValue != lastValue)
            {
                lastValue = newValue;
                Invalidate();
            }
        }

        /// <summary>
        /// Greed returns Irresponsibility, not civ.Greed, which WealthGreed returns instead.
        /// </summary>
        private float GetCurrentValue()
        {

            switch (requirement.Target)
            {
                case CivilizationVariable.FoodInUse:
                    return civ.Population;
                case CivilizationVariable.WealthInUse:
                    return civ.Wealth;
                case CivilizationVariable.TechnologyInUse:
                    return civ.Technology;
                case CivilizationVariable.FoodGreed:
                    return civ.Apathy;
                case CivilizationVariable.WealthGreed:
                    return civ.Greed;
                case CivilizationVariable.TechGreed:
                    return civ.Toxicity;
                case CivilizationVariable.Greed:
                    return civ.Irresponsibility;
                case CivilizationVariable.Danger:
                    return civ.TotalDanger;
                case CivilizationVariable.Awe:
                    return civ.ApathyRR;
                case CivilizationVariable.Flora:
                    return civ.TotalFlora;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override string BuildText()
        {
            StringBuilder sb = new StringBuilder();
            // The icon comes first and Max is left out, so an icon "P", a value of 12 and a Min of
            // 20.5 give "P  12/20", since Min is truncated by the cast.
            sb.AppendFormat("{2}  {0}/{1}", lastValue, (int)requirement.Min, GetIconText());
            return sb.ToString();
        }

        /// <summary>
        /// Only five targets have a localized short icon; the rest do not throw but show the enum
        /// name with a colon, e.g. "Danger:".
        /// </summary>
        private string GetIconText()
        {
            switch (requirement.Target)
            {
                case CivilizationVariable.FoodInUse:
                    return L.Get(LK.IconPopulationShort);
                case CivilizationVariable.WealthInUse:
                    return L.Get(LK.IconWealthShort);
                case CivilizationVariable.TechnologyInUse:
                    return L.Get(LK.IconTechnologyShort);
                case CivilizationVariable.Awe:
                    return L.Get(LK.IconApathyRRShort);
                case CivilizationVariable.Flora:
                    return L.Get(LK.IconFloraShort);
                default:
                    return requirement.Target + ":";
            }
        }
        #endregion
    }
}
