using System;
using Microsoft.Xna.Framework;
using Reus.Settings.Model;
using Reus.Settings.Model.Giants;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model.Giants.Abilities
{
	/// <summary>
	/// An attribute class that is used to define the <see cref="GiantAbility"/> classes and their static values.
	/// </summary>
	class AbilityAttribute : Attribute
	{
		public Ability Ability
		{
			get;
			private set;
		}
		public string  SettingsLocation
		{
			get;
			private set;
		}

		/// <summary>
		/// Constructs a new instance of this class.
		/// </summary>
		/// <param name="abilily">The ability type.</param>
		/// <param name="settingsLocation">The name and location of the content class.</param>
		public AbilityAttribute(Ability abilily, String settingsLocation)
		{
			this.Ability      = abilily;
			// Every location is resolved under "Settings/Model/Abilities/", so callers pass only
			// the tail.
			this.SettingsLocation = "Settings/Model/Abilities/" + settingsLocation;
		}
	}
}
