using Microsoft.Xna.Framework;

namespace QuaviBex.Particles
{
    using System.ComponentModel;

    /// <summary>
    /// Type for storing RGB color values with per-channel variation
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class VariableColor
    {
        /// <summary>
        /// The RGB color represented as a <see cref="Vector3"/> where X, Y and Z represent the
        /// red, green and blue color channels respectively.
        /// </summary>
        public Vector3 Value { get; set; }
        
        /// <summary>
        /// The per-channel variation represented as a <see cref="Vector3"/> where X, Y and Z
        /// represent the red, green and blue color channels respectively.
        /// </summary>
        public Vector3 Variation { get; set; }

        /// <summary>
        /// Creates a new <see cref="VariableColor"/> with default values
        /// </summary>
        public VariableColor()
        {
            // set the deafaults
            Value = Vector3.One;
            // The default is white with no variation.
            Variation = Vector3.Zero;
        }

        /// <summary>
        /// Sample the color values from this <see cref="VariableColor"/>
        /// </summary>
        /// <returns>The random sampled color</returns>
        public Vector3 Sample()
        {
            // Each channel is sampled independently, so a sampled color can shift in hue as well
            // as in brightness.
            return new Vector3
            {
                X = RandomHelper.Variation(Value.X, Variation.X),
                Y = RandomHelper.Variation(Value.Y, Variation.Y),
                Z = RandomHelper.Variation(Value.Z, Variation.Z)
            };
        }

        /// <summary>
        /// Gets a human-readable string representation of this <see cref="VariableColor"/>
        /// </summary>
        /// <returns>The human-readable string representation</returns>
        public override string ToString()
        {
            // Only Value is shown; Variation is left out of the text.
            return Value.X + "; " + Value.Y + "; " + Value.Z;
        }
    }
}
