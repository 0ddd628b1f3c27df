using Microsoft.Xna.Framework.Content;

using QuaviBex.Animation;

namespace Reus.Settings.Controller
{
    /// <summary>
    /// Represents an animation in the credits screen.
    /// </summary>
    public interface ICreditAnimation : ICreditSidebarItem
    {
        /// <summary>
        /// Initializes the specified content manager.
        /// </summary>
        /// <param name="contentManager">
        /// The content manager.
        /// </param>
        /// <param name="animationManager">
        /// The animation manager.
        /// </param>
        void Initialize(ContentManager contentManager, IAnimationService animationManager);
    }
}
