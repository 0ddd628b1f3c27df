using System;
using Reus.Model.Civilizations.Challenges;

namespace Reus.View.UI
{
	/// <summary>
	/// This interface describes how a challenge handle can be interpreted.
	/// </summary>
	internal interface IChallengeInfoProxy : IDisposable {
		/// <summary>
		/// The challenge handle behind the object.
		/// </summary>
		ICivChallengeRequirementHandle Handle { get; }

		/// <summary>
		/// The objective statement in text.
		/// </summary>
		string Text { get; }

		/// <summary>
		/// Allows the item to subscribe to properties on its own.
		/// </summary>
		void Initialize();
	}
}
