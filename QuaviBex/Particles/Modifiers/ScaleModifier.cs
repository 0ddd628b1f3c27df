/*
 * Sets each particle's size from its age by linear interpolation between InitialScale and
 * FinalScale. The result is multiplied by the system's world scale unless the effect keeps
 * particles local. The setters raise property change notifications by property name.
 */
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace QuaviBex.Particles.Modifiers
{
    [Category("Scale")]
    public class ScaleModifier : Modifier
    {
        private float initialScale = 64;
        private float finalScale = 32;

        [Category("Scale Modifier")]
        public float InitialScale
        {
            get { return initialScale; }
            set
            {
                initialScale = value;
                InvokePropertyChanged("InitialScale");
            }
        }

        [Category("Scale Modifier")]
        public float FinalScale
        {
            get { return finalScale; }
            set
            {
                finalScale = value;
                InvokePropertyChanged("FinalScale");
            }
        }

        public override unsafe void Process(EffectContext effect, float elapsedSeconds, Particle* particles, int count)
        {
            // KeepLocal uses a unit scale, which leaves particle sizes in the system's own space.
            var worldScale = effect.KeepLocal ? Vector2.One : effect.WorldTransform.Scale;

            // The pointer walks count contiguous particles, so the caller must supply at least
            // that many.
            Particle* p = particles;

            for (int i = 0; i < count; i++)
            {
                // With the defaults 64 and 32, age 0.25 gives 64 - 32 * 0.25 = 56; age is not
                // clamped here.
                float scale = initialScale + (finalScale - initialScale) * p->Age;

                p->Scale.X = scale * worldScale.X;
                p->Scale.Y = scale * worldScale.Y;
                p++;
            }
        }
    }
}
