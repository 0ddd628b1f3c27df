/*
 * A patch item updated with game time, returning a bool.
 */
namespace Reus.Model
{
    public interface IUpdateablePatchItem : IPatchItem
    {
        bool Update(Microsoft.Xna.Framework.GameTime gameTime);
    }
}
