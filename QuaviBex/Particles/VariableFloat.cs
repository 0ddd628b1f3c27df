using System.ComponentModel;
using Microsoft.Xna.Framework.Content;

namespace QuaviBex.Particles
{
	/// <summary>
	/// A <see cref="VariableFloat"/> structure encodes a float value that may also contain variation.
	/// <see cref="VariableFloat"/>s are at the heart of <see cref="ParticleEffect"/> creation, and
	/// are found as properties on <see cref="Emitters.Emitter"/> implementations,
	/// <see cref="Emitters.EmitterSettings"/> objects, and <see cref="Particle"/>s themselves:
	/// 
	/// - See <see cref="Emitters.Emitter"/> sub-implementations for details on how to set values like
	/// EmissionRate, Duration, RepeatDelay, StartDelay
	/// - See <see cref="Emitters.EmitterSettings"/> sub-implementations for details on how to set values like
	/// Emmision Rate or TimeOffset
	/// - See <see cref="Particle"/> for a breakdown on structure values like Lifetime and
	/// how particles use VariableFloats.
	/// </summary>
	[TypeConverter("BelreTra.Design.VariableFloatTypeConverter, BelreTra.Design")]
	public class VariableFloat
	{
		/// <summary>
		/// Gets or sets the Value to use.
		/// </summary>
		public float Value { get; set; }

		/// <summary>
		/// Gets or sets the "variation" to use when sampling values based for this structure.
		/// Variation is represented as a +/- percentage value applied on top
		/// of the <see cref="Value"/>.
		/// For example, if <see cref="Value"/> is 100 and <see cref="Variation"/>
		/// is 0.5, then samples will be between 150 and 50.
		/// </summary>
		public float Variation { get; set; }


		/// <summary>
		/// True only when both parts are exactly 0. EmitterTrigger reads this as "no limit" for
		/// duration and "no delay" for the delays.
		/// </summary>
		[Browsable(false)]
		public bool Zero { get { return Value == 0 && Variation == 0; } }

		/// <summary>
		/// Take a random sample using the bounds defined by this instance
		/// </summary>
		/// <returns>A value computed by <see cref="RandomHelper.Variation(float,float)"/> </returns>
		public float Sample()
		{
			// Each call draws a new random value, so repeated samples differ when Variation is
			// non-zero.
			return RandomHelper.Variation(Value, Variation);
		}

		/// <summary>
		/// Create an instance
		/// </summary>
		/// <param name="value">Value</param>
		/// <param name="variation">Variation</param>
		public VariableFloat(float value, float variation)
		{
			this.Value = value;
			this.Variation = variation;
		}

		public VariableFloat() : this(0, 0) { }

		public override string ToString()
		{
			// Formats as "value; variation" in the current culture.
			return Value + "; " + Variation;
		}
	}
}
