using System;
using Reus.Settings.Model;

namespace Reus.View
{
	/// <summary>
	/// The ability the player is about to use.
	/// </summary>
	public interface IAbilitySelectionContext
	{
		Ability Ability { get; }

		event EventHandler OnAbilitySelectionChanged;
	}
}
