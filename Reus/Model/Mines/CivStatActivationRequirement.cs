/*
 * Defines a mine activation condition that compares one statistic of the owning civilization
 * against inclusive Min and Max bounds. CreateListener returns an object that subscribes to that
 * civilization's change event for the chosen statistic. On each change it re-evaluates the
 * condition, and it raises ActivationStateChanged only when the result flips. Dispose removes the
 * subscription.
 */
using System;
using Microsoft.Xna.Framework.Content;
using Reus.Model.Civilizations;

namespace Reus.Model.Mines
{
	public class CivStatActivationRequirement : IMineActivationRequirement
	{
		[ContentSerializer]
		public StatType Stat { get; private set; }

		[ContentSerializer(Optional = true)]
		public float Min { get; private set; }

		[ContentSerializer(Optional = true)]
		public float Max { get; private set; }

		/// <summary>
		/// Both bounds start unlimited, so a serialized entry that omits Min or Max leaves that
		/// side open.
		/// </summary>
		public CivStatActivationRequirement()
		{
			Min = float.NegativeInfinity;
			Max = float.PositiveInfinity;
		}

		/// <summary>
		/// Both bounds are inclusive: with Min 10, a value of exactly 10 passes. The patch must
		/// have an owner, because the stat is read from it directly.
		/// </summary>
		public bool CouldActivate(MineAsset mine)
		{
			float val = GetCurrentValue(mine.Patch.Owner);

			return val >= Min && val <= Max;
		}

		/// <summary>
		/// Reach is the sum of the left and right spans, while every other statistic is read
		/// directly. A StatType with no case here throws.
		/// </summary>
		private float GetCurrentValue(Civilization owner)
		{
			switch (Stat)
			{
				case StatType.Population:
					return owner.Population;
				case StatType.Technology:
					return owner.Technology;
				case StatType.Wealth:
					return owner.Wealth;
				case StatType.TotalFood:
					return owner.TotalFood;
				case StatType.TotalMechanics:
					return owner.TotalMechanics;
				case StatType.TotalValuables:
					return owner.TotalValuables;
				case StatType.Reach:
					return owner.ReachLeft.Span + owner.ReachRight.Span;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		public IMineActivationListener CreateListener(MineAsset mine)
		{
			return new CivStatActivationListener(this, mine);
		}

		/// <summary>
		/// Remembers the last evaluated result so subscribers hear only about real changes between
		/// active and inactive.
		/// </summary>
		private class CivStatActivationListener : IMineActivationListener, IDisposable
		{
			private readonly CivStatActivationRequirement requirement;
			private readonly MineAsset asset;
			/// <summary>
			/// Holds the civilization that owned the patch when the listener was built.
			/// Unsubscribing uses this same instance, even if the patch's owner changes later.
			/// </summary>
			private Civilization civ;
			private bool currentState;

			public CivStatActivationListener(CivStatActivationRequirement requirement, MineAsset asset)
			{
				this.requirement = requirement;
				this.asset = asset;
				// The starting state is worked out before subscribing, so the first change is
				// compared against the real current value.
				currentState = requirement.CouldActivate(asset);

				RegisterListener();
			}

			private void RegisterListener()
			{
				civ = asset.Patch.Owner;

				// Each StatType maps to the matching civilization property key. Reach subscribes
				// to the single Reach property, which covers both spans.
				switch (requirement.Stat)
				{
					case StatType.Population:
						civ.PropertyChanged[CivilizationProperties.Population] += OnValueChanged;
						break;
					case StatType.Technology:
						civ.PropertyChanged[CivilizationProperties.Technology] += OnValueChanged;
						break;
					case StatType.Wealth:
						civ.PropertyChanged[CivilizationProperties.Wealth] += OnValueChanged;
						break;
					case StatType.TotalFood:
						civ.PropertyChanged[CivilizationProperties.TotalFood] += OnValueChanged;
						break;
					case StatType.TotalMechanics:
						civ.PropertyChanged[CivilizationProperties.TotalMechanics] += OnValueChanged;
						break;
					case StatType.TotalValuables:
						civ.PropertyChanged[CivilizationProperties.TotalValuables] += OnValueChanged;
						break;
					case StatType.Reach:
						civ.PropertyChanged[CivilizationProperties.Reach] += OnValueChanged;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			private void UnregisterListener()
			{
				// Must mirror the switch in RegisterListener exactly; otherwise the handler stays
				// attached to the civilization.
				switch (requirement.Stat)
				{
					case StatType.Population:
						civ.PropertyChanged[CivilizationProperties.Population] -= OnValueChanged;
						break;
					case StatType.Technology:
						civ.PropertyChanged[CivilizationProperties.Technology] -= OnValueChanged;
						break;
					case StatType.Wealth:
						civ.PropertyChanged[CivilizationProperties.Wealth] -= OnValueChanged;
						break;
					case StatType.TotalFood:
						civ.PropertyChanged[CivilizationProperties.TotalFood] -= OnValueChanged;
						break;
					case StatType.TotalMechanics:
						civ.PropertyChanged[CivilizationProperties.TotalMechanics] -= OnValueChanged;
						break;
					case StatType.TotalValuables:
						civ.PropertyChanged[CivilizationProperties.TotalValuables] -= OnValueChanged;
						break;
					case StatType.Reach:
						civ.PropertyChanged[CivilizationProperties.Reach] -= OnValueChanged;
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			/// <summary>
			/// The event arguments are ignored and the whole requirement is evaluated again. For
			/// example, with Max 50, a population change from 48 to 52 fires the event once, and a
			/// later change to 55 does not fire it.
			/// </summary>
			private void OnValueChanged(object sender, PropertyChangedEventArgs<CivilizationProperties> e)
			{
				bool shouldBeActive = requirement.CouldActivate(asset);

				if (shouldBeActive != currentState)
				{
					currentState = shouldBeActive;

					if (this.ActivationStateChanged != null)
						this.ActivationStateChanged(this, EventArgs.Empty);
				}
			}

			public event EventHandler ActivationStateChanged;

			public void Dispose()
			{
				UnregisterListener();
			}
		}

		public enum StatType
		{
			Population,
			Technology,
			Wealth,
			TotalFood,
			TotalMechanics,
			TotalValuables,
			Reach
		}
	}
}
