/*
 * An ability with level settings, told when a giant's level for it goes up or down.
 */
namespace Reus.Model.Giants.Abilities
{
    public interface IAbility
    {
        IAbilitySettingsContainer<AbilitySettingsLevel, AbilitySettings> Settings { get; }

        void OnUpgraded(int oldLevel, int newLevel, Giant giant);
        void OnDowngraded(int oldLevel, int newLevel, Giant giant);
    }
}
