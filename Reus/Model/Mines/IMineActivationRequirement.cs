/*
 * A mine activation rule that checks a mine and builds a listener for it.
 */
namespace Reus.Model.Mines
{
    public interface IMineActivationRequirement
    {
        bool CouldActivate(MineAsset mine);
        IMineActivationListener CreateListener(MineAsset mine);
    }
}
