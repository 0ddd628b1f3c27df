/*
 * Items a guy can carry; each GH name shares its number with another member, except GHTorch.
 */
namespace Reus.Model.Civilizations
{
    public enum Item
    {
        Shield = 0,
        GHAxe = 0,
        Spear = 1,
        GHClub = 1,
        Sword = 2,
        GHRake1 = 2,
        Gun = 3,
        GHRake2 = 3,
        None = 4,
        GHShovel = 4,
        GHTorch = 5,
    }
}
