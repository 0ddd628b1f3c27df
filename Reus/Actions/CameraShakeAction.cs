/*
 * Describes one camera shake as a float position, three TimeSpans for ramping in, holding and
 * ramping out, and an intensity; the setters are private, so only the constructor assigns them.
 */
using System;

namespace Reus.Actions
{
    public class CameraShakeAction : IUserAction
    {
        public CameraShakeAction(float position, TimeSpan fadeInTime, TimeSpan duration, TimeSpan fadeOutTime, float intensity)
        {
            this.Position = position;
            this.FadeInTime = fadeInTime;
            this.Duration = duration;
            this.FadeOutTime = fadeOutTime;
            this.Intensity = intensity;
        }

        public float Position { get; private set; }
        public TimeSpan FadeInTime { get; private set; }
        public TimeSpan Duration { get; private set; }
        public TimeSpan FadeOutTime { get; private set; }
        public float Intensity { get; private set; }
    }
}
