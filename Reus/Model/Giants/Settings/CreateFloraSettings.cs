namespace Reus.Model.Giants.Settings
{
    /// <summary>
    /// Range is the same at every level of a flora ability.
    /// </summary>
    public class CreateFloraSettings : AspectAbilitySettings
    {
        public int Range;
    }
}
