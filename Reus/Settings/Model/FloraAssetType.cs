/*
 * Lists four flora kinds, implicitly numbered from zero with Tree first.
 */
namespace Reus.Settings.Model
{
    public enum FloraAssetType
    {
        Tree,
        Grass,
        Bush,
        Special
    }
}
