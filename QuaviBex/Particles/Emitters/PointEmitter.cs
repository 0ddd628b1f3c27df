/*
 * Emits every particle from one fixed point, aiming each along a randomly sampled angle. The point
 * and the angle range are settable properties that raise change notifications.
 */
using System;
using System.ComponentModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace QuaviBex.Particles.Emitters
{
    public class PointEmitter : Emitter
    {
        public PointEmitter()
        {
            
        }

        #region Fields
        protected Vector2 position;
        /// <summary>
        /// Holds angles in degrees; GenerateOffsetAndForce samples it once for each particle.
        /// </summary>
        protected VariableFloat angle = new VariableFloat(0,360);

     
        #endregion
        #region Properties

        [Category("Point Emitter")]
        [ContentSerializer (Optional = true)]
        public Vector2 Position
        {
            get {
                return this.position;
            }
            set {
                this.position = value;
                this.InvokePropertyChanged("Position");
            }
        }

        [ContentSerializer (Optional = true)]
        [Description("The angle, in degrees, to release particles in.")]
        [Category("Point Emitter")]
        public VariableFloat Angle 
        {
            get {
                return this.angle;
            }

            set {
                this.angle = value;
                this.InvokePropertyChanged("Angle");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The offset is always Position. The force is the unit vector for the sampled angle, for
        /// example 90 degrees gives about (0,1) and 180 gives about (-1,0). InitializeParticles
        /// later scales that vector by the release speed.
        /// </summary>
        public override void GenerateOffsetAndForce(TimeSpan time, out Vector2 offset, out Vector2 force)
        {
            offset = this.position;

            var angle = this.angle.Sample();
            var angleRad = MathHelper.ToRadians(angle);
            force = new Vector2((float)Math.Cos(angleRad), (float)Math.Sin(angleRad));
        }

        #endregion
    }
}
