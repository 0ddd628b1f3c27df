/*
 * An item with a settable patch.
 */
namespace Reus.Model
{
    public interface IPatchItem : IItem
    {
        Patch Patch { get; set; }
    }
}
