/*
 * A particle modifier that moves each particle's alpha toward FinalOpacity every update by a
 * fraction of the remaining gap.
 */
using System;
using System.ComponentModel;

namespace QuaviBex.Particles.Modifiers
{
    [Category("Opacity")]
    public class OpacityFastModifier : Modifier
    {
        #region Fields
        private float finalOpacity;
        #endregion

        #region Constructor
        public OpacityFastModifier()
        {
            this.FinalOpacity = 0f;
        }
        #endregion

        #region Properties
        [Category("Modifier")]
        [DefaultValue(0.0f)]
        public float FinalOpacity
        {
            get { return this.finalOpacity; }
            set
            {
                this.finalOpacity = value;
                this.InvokePropertyChanged("FinalOpacity");
            }
        }
        #endregion

        #region Overrides
        public override unsafe void Process(EffectContext effect, float elapsedSeconds, Particle* particles, int count)
        {
            var finalOpacity = this.FinalOpacity;

            for (int i = 0; i < count; ++i)
            {
                // The pointer itself is advanced after each particle, so index 0 always refers to
                // the current one.
                var current = particles[0].Color.W;

                // The step fraction is elapsedSeconds divided by the particle's TTL, capped at 1.
                // With 0.1 s elapsed, a TTL of 2 and alpha moving from 1 toward 0, alpha becomes
                // 0.95. The gap shrinks by a share each time, so the target is reached only when
                // the fraction hits 1.
                particles[0].Color.W = current + (finalOpacity - current) * Math.Min((elapsedSeconds / particles[0].TTL), 1f);

                ++particles;
            }
        }
        #endregion
    }
}
