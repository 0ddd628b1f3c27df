namespace Reus.Model.Giants
{
    /// <summary>
    /// Shared settings of abilities that place an asset or an aspect.
    /// </summary>
    public class AspectAbilitySettings : AbilitySettings
    {
    }
}
