/*
 * Access to ability settings, per-level data, and a level lookup for a giant and an ability.
 */
using QuaviBex;

namespace Reus.Model.Giants
{
	public interface IAbilitySettingsContainer
	{
		AbilitySettings Settings { get; }
		int MaxLevel { get; }
		AbilitySettingsLevel[] Levels { get; }

		AbilitySettingsLevel GetLevel(
			Giant giant,
			Reus.Settings.Model.Ability ability);
	}

	/// <summary>
	/// Both type parameters are out, so a container of derived types can serve where IAbility
	/// expects AbilitySettingsLevel and AbilitySettings; the new members hide the untyped ones.
	/// </summary>
	public interface IAbilitySettingsContainer<out LevelType, out SettingsType> : IAbilitySettingsContainer
        where LevelType : AbilitySettingsLevel
    {
        new LevelType[] Levels { get; }
        new SettingsType Settings { get; }

        new LevelType GetLevel(
			Giant giant,
			Reus.Settings.Model.Ability ability);
    }
}
