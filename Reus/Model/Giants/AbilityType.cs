namespace Reus.Model.Giants
{
    /// <summary>
    /// Signature covers each giant's unique abilities, and the pairs that follow each have one
    /// member that strengthens and one that weakens.
    /// </summary>
    public enum AbilityType
    {
        // the players unique ability with childs per unique type
        Signature,
        // this is called the red sun and used to beeff aspects
        RedSun,
        // this is called the red moon used to weaken aspects
        RedMoon,
        // this is called the yellow sun and used to influence foccii
        YellowSun,
        // this is called the yellow moon used to weaken influence
        YellowMoon,
        // this is called the blue sun used to raise and lower worth
        BlueSun,
        // this is called the bluew moon used to weaken raising and lowering of worth
        BlueMoon
    }
}
