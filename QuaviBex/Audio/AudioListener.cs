/*
 * Converts the listener's XNA vectors to FMOD vectors and hands them to the event system as
 * listener 0 when Update is called. Setting the properties changes nothing in FMOD until the next
 * Update, so a caller sets all four and then calls Update once per frame.
 */
using FMOD;
using Microsoft.Xna.Framework;

namespace QuaviBex.Audio
{
    /// <summary>
    /// Holds the listener's 3D attributes as set; Update passes them to the event system.
    /// </summary>
    public class AudioListener
    {
        private readonly EventSystem eventSystem;

        public AudioListener(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public Vector3 Position { get; set; }

        public Vector3 Velocity { get; set; }

        public Vector3 Forward { get; set; }

        public Vector3 Up { get; set; }

        public void Update()
        {
            VECTOR position = ToVector(this.Position);
            VECTOR velocity = ToVector(this.Velocity);
            VECTOR forward = ToVector(this.Forward);
            VECTOR up = ToVector(this.Up);
            // A result other than OK throws AudioException.
            AudioException.ThrowOnError(this.eventSystem.set3DListenerAttributes(0, ref position, ref velocity, ref forward, ref up));
        }

        /// <summary>
        /// Copies the components one for one, with no change of axes. SoundEventInstance also uses
        /// it to convert event positions.
        /// </summary>
        internal static VECTOR ToVector(Vector3 v)
        {
            return new VECTOR { x = v.X, y = v.Y, z = v.Z };
        }
    }
}
