/*
 * Declares a named, change-notifying modifier that processes count particles through a pointer for
 * an elapsed time.
 */
using System.ComponentModel;
using QuaviBex.Particles.Emitters;

namespace QuaviBex.Particles.Modifiers
{
    public unsafe interface IModifier : INamedObject, INotifyPropertyChanged
    {
        void Process(EffectContext effect, float elapsedSeconds, Particle* particles, int count);
    }
}
