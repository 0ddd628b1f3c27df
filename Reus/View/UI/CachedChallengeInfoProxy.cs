/*
 * Provides the base for the requirement entries shown under a civilization challenge, and a
 * factory that picks which concrete control to build for a requirement handle. Subclasses supply
 * BuildText; Text calls it on first read and keeps the result until Invalidate clears it.
 * CreateProxy tests the handle's requirement against a fixed sequence of requirement types, and
 * the first match decides the control. When nothing matches it returns null, and callers must
 * check for that.
 */
using System;
using Microsoft.Xna.Framework;
using Reus.Model.Civilizations;
using Reus.Model.Civilizations.Challenges;
using Reus.View.UI.Detail.Challenge;

namespace Reus.View.UI {
	internal abstract class CachedChallengeInfoProxy : IChallengeInfoProxy, IDisposable {
		private string text;

		public abstract void Initialize();

		protected CachedChallengeInfoProxy(ICivChallengeRequirementHandle handle) {
			this.Handle = handle;
		}

		public ICivChallengeRequirementHandle Handle {
			get;
			private set;
		}

		public string Text {
			get {
				// The cache is the null check itself, so a BuildText that returns null is called
				// again on every read.
				return text ?? (text = this.BuildText());
			}
		}

		protected abstract string BuildTooltip();
		protected abstract string BuildText();

		/// <summary>
		/// Clears the cached string so that the next Text read calls BuildText again.
		/// </summary>
		protected void Invalidate() {
			this.text = null;
		}

		public abstract void Dispose();

		public static IChallengeInfoProxy CreateProxy(CivChallenge challenge, ICivChallengeRequirementHandle handle) {

			ICivChallengeRequirement requirement = handle.Requirement;
			CivTypeRequirement civType = requirement as CivTypeRequirement;
			if (civType != null) {
				return new CivTypeRequirementDetailControl(challenge, civType, handle);
			}

			ClimateRequirement climate = requirement as ClimateRequirement;
			if (climate != null) {
				return new ClimateRequirementDetailControl(challenge, climate, handle);
			}

			DestroyRequirement destroy = requirement as DestroyRequirement;
			// A destroy requirement whose handle has no target civilization does not return here
			// and moves on to the later checks. The cast requires the handle to be a
			// DestroyRequirementHandle, or it throws InvalidCastException.
			if (destroy != null && ((DestroyRequirement.DestroyRequirementHandle)handle).TargetCivilization != null) {
				return new DestroyRequirementDetailControl(challenge, destroy, handle);
			}

			PeaceRequirement peace = requirement as PeaceRequirement;
			if (peace != null) {
				return new PeaceRequirementDetailControl(challenge, peace, handle);
			}

			RangeRequirement range = requirement as RangeRequirement;
			if (range != null) {
				return new RangeRequirementDetailControl(challenge, range, handle);
			}

			WarMarkRequirement warMark = requirement as WarMarkRequirement;
			if (warMark != null) {
				return new WarMarkRequirementDetailControl(challenge, warMark, handle);
			}

			AssetCountRequirement assetCount = requirement as AssetCountRequirement;
			if (assetCount != null) {
				// This branch passes the handle cast to AssetCountRequirementHandle and does not
				// pass the requirement itself.
				return new AssetCountDetailWindow(challenge, (AssetCountRequirement.AssetCountRequirementHandle)handle);
			}

			StatRequirement stat = requirement as StatRequirement;
			if (stat != null) {
				return new StatRequirementDetailControl(handle, challenge);
			}

			BetterThanRequirement betterThan = requirement as BetterThanRequirement;
			if (betterThan != null) {
				return new BetterThanRequirementDetailControl(handle, challenge);
			}

			AmountRequirement amount = requirement as AmountRequirement;
			if (amount != null) {
				return new AmountRequirementDetailControl(handle, challenge);
			}

			// Reached when the requirement matches none of the types above, or when it is a
			// destroy requirement without a target.
			return null;
		}
	}
}
