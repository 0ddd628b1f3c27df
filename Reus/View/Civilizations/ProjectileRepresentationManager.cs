namespace Reus.View.Civilizations
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using Microsoft.Xna.Framework;
    using QuaviBex;
    using QuaviBex.Game;
    using QuaviBex.Audio;
    using System.Collections.Generic;
    
    /// <summary>
    /// Manages all projectiles in view
    /// </summary>
    internal class ProjectileRepresentationManager
    {
        private readonly Collection<Projectile> projectiles;

        private AudioManager audioManager;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProjectileRepresentationManager"/> class.
        /// </summary>
        public ProjectileRepresentationManager(AudioManager manager)
        {
            audioManager = manager;
            this.projectiles = new Collection<Projectile>();
        }

        /// <summary>
        /// Updates the specified duration.
        /// </summary>
        /// <param name="gameTime">The game time.</param>
        public void Update(GameTime gameTime)
        {
            // move the projectiles
            foreach(Projectile projectile in this.projectiles.Where(p => p.UpdateLocation(gameTime)).ToArray())
            {
                // removed the projectile if he needs to be removed
                this.RemoveProjectile(projectile);
            }
        }

        /// <summary>
        /// Adds the new projectile.
        /// </summary>
        /// <param name="newProjectile">The new projectile.</param>
        public void AddProjectile(Projectile newProjectile, GameObject gameObject)
        {   
            // The projectile becomes a child of gameObject, and that is where it gets loaded and
            // drawn.
            gameObject.Children.Add(newProjectile);

            this.projectiles.Add(newProjectile);
            // Listens for unload so that projectiles destroyed elsewhere are also dropped from the
            // list.
            newProjectile.Unloaded += this.OnUnloaded;
        }

        /// <summary>
        /// Called when unloaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnUnloaded(object sender, EventArgs e)
        {
            // Only Projectile instances are subscribed here, so the cast does not yield null.
            var vp = sender as Projectile;
            this.projectiles.Remove(vp);
            vp.Unloaded -= this.OnUnloaded;
        }

        /// <summary>
        /// Removes the projectile.
        /// </summary>
        /// <param name="projectile">The projectile.</param>
        private void RemoveProjectile(Projectile projectile)
        {
            // Destroy unloads the projectile, and OnUnloaded then removes it from the collection.
            projectile.Destroy();
        }
    }
}
