using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace QuaviBex.Particles.Modifiers
{
	/// <summary>
	/// The "heart" of particle effects.  Whereas an <see cref="Emitters.Emitter"/> creates particles on
	/// an EffectLayer, and <see cref="Emitters.EmitterSettings"/> dictate /how/ each emitter emits particles,
	/// modifiers change the properties of particles *after* they have been emitted.  
	/// All properties in the <see cref="Particle"/> structure, except <see cref="Particle.Position"/> can be
	/// modified by an existing particle modifier, though most are actually built to control 
	/// between 1-3 particle variables. Through the adjustment of modifier parameters, you can change
	/// concepts such as the <see cref="Particle"/>'s Position, Color, and even things like:
	/// 
	/// - <see cref="HueFlowModifier"/>AugmentedModifier to adjust color over time with animated transitions.
	/// - <see cref="LinearGravityModifier"/> to adjust position based on a uniform gravity force
	/// - <see cref="VortexModifier"/> to adjust position with simulated vortex-like pull
	/// - <see cref="DragModifier"/> to minimize position velocity over time
	/// - <see cref="OpacityFlickerModifier"/> to create next affects by flickering a Particle's opacity.
	/// - etc.
	/// 
	/// Most modifiers (such as <see cref="ColorModifier"/>) contain a <see cref="ColorGradient"/> structure,
	/// which contains a number of "gradient steps", which allow you to create complex animation transitions
	/// over a particle's lifecycle (the Age of the Initial Color through the Age of the Final Color).
	/// </summary>
	[Category("Color")]
	[TypeConverter("BelreTra.Design.Modifiers.ColorModifierTypeConverter, BelreTra.Design")]
	public class ColorModifier : Modifier
	{
		private ColorGradient gradient = new ColorGradient();
		/// <summary>
		/// Gets or sets the ColorGradient to use
		/// </summary>
		/// <value>The ColorGradient structure.</value>
		[Category("Color Modifier")]
		public ColorGradient Gradient
		{
			get { return gradient; }
			set
			{
				// A gradient without a linear lookup gets one built with 100 steps, since Process
				// samples it by particle age.
				gradient = value;

				if (!gradient.HasLinearGradient)
				{
					gradient.CreateLinearGradient(100);
				}

				// The change is announced under the name InitialColor.
				InvokePropertyChanged("InitialColor");
			}
		}

		private bool useColor = true;
		[ContentSerializer(Optional = true)]
		public bool UseColor
		{
			get { return useColor; }
			set { useColor = value; InvokePropertyChanged("UseColor"); }
		}

		private bool useAlpha = true;
		[ContentSerializer(Optional = true)]
		public bool UseAlpha
		{
			get { return useAlpha; }
			set { useAlpha = value; InvokePropertyChanged("UseAlpha"); }
		}

		public unsafe override void Process(EffectContext effect, float elapsedSeconds, Particle* particles, int count)
		{
			// With both channels disabled there is nothing to write, so the loop is skipped.
			if (!UseColor && !UseAlpha)
				return;

			Particle* p = particles;
			for (int i = 0; i < count; i++)
			{
				var color = gradient[p->Age].ToVector4();

				// Alpha only: the gradient's alpha replaces the particle's, and RGB is kept.
				if (!UseColor)
					p->Color.W = color.W;
				else if (!UseAlpha)
					p->Color = new Vector4(color.X, color.Y, color.Z, p->Color.W);
				else
					p->Color = color;

				// count must not exceed the particles buffer; the pointer is not bounds-checked.
				p++;
			}
		}
	}
}
