/*
 * Keeps a locked table of particle system components and updates them all in parallel on every
 * ticker tick. After each tick it destroys the owners of the systems whose update returned false.
 * Add returns an index that Remove later takes, and every access to the table goes through the
 * same lock.
 */
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using QuaviBex.Collections;
using QuaviBex.Game;

namespace QuaviBex.Game2D
{
    internal class ParticleUpdateManager : ISynchronousTickable
    {
        /// <summary>
        /// Holds the systems that finished during the current tick; each slot is cleared once its
        /// owner is destroyed.
        /// </summary>
        private readonly ParticleSystemComponent[] particlesToRemove;

        private readonly LookupCollection<ParticleSystemComponent> particleSystems;

        public ParticleUpdateManager(Ticker ticker)
        {
            particleSystems = new LookupCollection<ParticleSystemComponent>(2048);
            particlesToRemove = new ParticleSystemComponent[2048];

            ticker.RegisterTickable(this);
        }

        public void Remove(uint index)
        {
            lock (particleSystems)
            {
                particleSystems.Remove(index);
            }
        }

        public void Tick(GameTime gameTime)
        {
            int removalCount = 0;

            lock (particleSystems)
            {
                int particleSystemCount = particleSystems.Count;

                Parallel.For(0, particleSystemCount, i =>
                                                     {
                                                         ParticleSystemComponent particleSystem = particleSystems.Entries[i];

                                                         if (!particleSystem.Update(gameTime))
                                                         {
                                                             if (removalCount < particlesToRemove.Length)
                                                             {
                                                                 // Interlocked.Increment gives each finishing system
                                                                 // its own slot at one less than the returned count.
                                                                 // The last array slot is never filled, so at most
                                                                 // 2047 systems are recorded per tick, and any beyond
                                                                 // that are not recorded this tick.
                                                                 int myRemovalIndex = Interlocked.Increment(ref removalCount);

                                                                 if (myRemovalIndex < particlesToRemove.Length)
                                                                 {
                                                                     particlesToRemove[myRemovalIndex - 1] = particleSystem;
                                                                 }
                                                             }
                                                         }
                                                     });
            }

            // Destruction runs after the parallel pass and outside the lock, one system at a time
            // on the ticking thread. The bound matches the 2047 slots that can be filled.
            for (int j = 0; j < removalCount && j < particlesToRemove.Length - 1; j++)
            {
                particlesToRemove[j].Owner.Destroy();
                particlesToRemove[j] = null;
            }
        }

        /// <summary>
        /// The returned index identifies the entry when it is later passed to Remove.
        /// </summary>
        public uint Add(ParticleSystemComponent particleSystemComponent)
        {
            lock (particleSystems)
            {
                return particleSystems.Add(particleSystemComponent);
            }
        }
    }
}
