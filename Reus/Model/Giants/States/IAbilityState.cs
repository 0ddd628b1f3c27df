/*
 * A state tied to an ability, exposing that ability's settings container.
 */
namespace Reus.Model.Giants.States
{
    public interface IAbilityState
    {
		IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings { get; }
    }
}
