/*
 * Declares a single Update method that takes XNA GameTime.
 */
using Microsoft.Xna.Framework;

namespace Reus.Controller {
    public interface IController {

        void Update(GameTime gameTime);
    }
}
