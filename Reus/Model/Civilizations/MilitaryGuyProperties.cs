/*
 * Property keys for a military guy: HP, batallion size and attacking.
 */
namespace Reus.Model.Civilizations
{
    public enum MilitaryGuyProperties
    { 
        HP,
        BatallionSize,
        IsAttacking
    }
}
