namespace QuaviBex.Particles.Modifiers
{
    using System.ComponentModel;

    /// <summary>
    /// Interpolates the opacity of a particle based on the particle age.
    /// </summary>
    [Category("Opacity")]
    public class OpacityInterpolatorModifier : Modifier
    {
        /// <summary>
        /// The opacity value for age = 0.0
        /// </summary>
        private float initialOpacity;

        /// <summary>
        /// The opacity value for age = midPosition
        /// </summary>
        private float middleOpacity = 1;

        /// <summary>
        /// The opacity value for age = 1.0
        /// </summary>
        private float finalOpacity;

        /// <summary>
        /// The middle position (0 = initial, 1 = final)
        /// </summary>
        private float middlePosition = 0.5f;

        /// <summary>
        /// Gets or sets the initial opacity
        /// </summary>
        [Category("Opacity Modifier")]
        public float InitialOpacity
        {
            get
            {
                return this.initialOpacity;
            }

            set
            {
                this.initialOpacity = value;

                this.InvokePropertyChanged("InitialOpacity");
            }
        }

        /// <summary>
        /// Gets or sets the middle opacity, this opacity applies at the <see cref="MiddlePosition"/>.
        /// </summary>
        [Category("Opacity Modifier")]
        public float MiddleOpacity
        {
            get
            {
                return this.middleOpacity;
            }

            set
            {
                this.middleOpacity = value;

                this.InvokePropertyChanged("MiddleOpacity");
            }
        }

        /// <summary>
        /// Gets or sets the final opacity
        /// </summary>
        [Category("Opacity Modifier")]
        public float FinalOpacity
        {
            get
            {
                return this.finalOpacity;
            }

            set
            {
                this.finalOpacity = value;

                this.InvokePropertyChanged("FinalOpacity");
            }
        }

        /// <summary>
        /// Gets or sets the middle position (0 = initial, 1 = final)
        /// </summary>
        [Category("Opacity Modifier")]
        [DefaultValue(0.5f)]
        public float MiddlePosition
        {
            get
            {
                return this.middlePosition;
            }

            set
            {
                this.middlePosition = value;

                this.InvokePropertyChanged("MiddlePosition");
            }
        }

        /// <inheritdoc />
        public override unsafe void Process(EffectContext effect, float elapsedSeconds, Particle* particles, int count)
        {
            // Walks count consecutive particles from the pointer, so the caller must supply at
            // least that many. Age is compared against positions on the 0 to 1 scale.
            var p = particles;
            for (var i = 0; i < count; i++)
            {
                var t = p->Age;

                // Calculate the opacity
                float opacity;
                // The opacity is piecewise linear through three points. Example: with initial 0,
                // middle 1 at 0.5 and final 0, age 0.25 gives 0.5 and age 0.75 gives 0.5.
                if (t < this.middlePosition)
                {
                    opacity = this.initialOpacity + (this.middleOpacity - this.initialOpacity) * (t / this.middlePosition);
                }
                else
                {
                    // Ages past 1 extrapolate beyond FinalOpacity, since nothing is clamped. With
                    // MiddlePosition 0, non-negative ages always take this branch, so the division
                    // above never runs. Only alpha (W) is written, and RGB is left unchanged.
                    opacity = this.middleOpacity + (this.finalOpacity - this.middleOpacity) * ((t - this.middlePosition) / (1f - this.middlePosition));
                }

                // Set the particle opacity
                p->Color.W = opacity;

                // move to next particle
                ++p;
            }
        }
    }
}
