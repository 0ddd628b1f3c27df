/*
 * An item of a given kind, updated with game time.
 */
namespace Reus.Model
{
    public interface IViewItem : IItem
    {
        ItemKind Kind { get; }
        bool Update(Microsoft.Xna.Framework.GameTime gameTime);
    }
}
