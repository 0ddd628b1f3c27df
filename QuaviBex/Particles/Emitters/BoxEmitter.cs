using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;

namespace QuaviBex.Particles.Emitters
{
	/// <summary>
	/// A subclass of a <see cref="PointEmitter"/> that emits Particles across a box area.
	/// </summary>
	public class BoxEmitter : PointEmitter
	{
		private Vector2 extends = new Vector2(100, 100);
		/// <summary>
		/// Gets or sets the size of the box area in which particles are emitted.
		/// </summary>
		[Category("Point Emitter")]
		public Vector2 Extends
		{
			get { return extends; }
			set
			{
				extends = value;

				InvokePropertyChanged("Extends");
			}
		}

		/// <summary>
		/// Returns the offset and force of a new particle, given a moment in time (the time delay from the beginning of the layer timeline)
		/// </summary>
		/// <param name="time">The time delay from the beginning of the layer timeline when the particle should be generate</param>
		/// <param name="offset">An offset from the emitter position [0; 0] to the new particle starting position</param>
		/// <param name="force">A starting force of the new particle</param>
		public override void GenerateOffsetAndForce(TimeSpan time, out Vector2 offset, out Vector2 force)
		{
			offset = position;

			// The offset is uniform inside a box centred on position. Extends of 100x100 give ±50
			// on each axis.
			offset += new Vector2(RandomHelper.NextFloat(-0.5f, 0.5f), RandomHelper.NextFloat(-0.5f, 0.5f)) * extends;

			var theta = angle.Sample();

			// The angle is sampled in degrees. The force is a unit vector with magnitude 1.
			var angleRad = MathHelper.ToRadians(theta);

			// now determine force direction
			force = new Vector2((float)Math.Cos(angleRad), (float)Math.Sin(angleRad));
		}
	}
}
