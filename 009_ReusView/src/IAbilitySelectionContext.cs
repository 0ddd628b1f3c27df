using System;
using Reus.Model.Giants;
using Reus.Settings.Model;

namespace Reus.View
{
	/// <summary>
	/// The selected giant and the ability the player is about to use.
	/// </summary>
	public interface IAbilitySelectionContext
	{
		Ability Ability { get; }

		Giant SelectedGiant { get; }

		event EventHandler OnAbilitySelectionChanged;
	}
}
