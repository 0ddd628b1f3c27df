/*
 * Fetches an event from a project by path, registers a callback and wraps the event's playback,
 * state, volume, front speaker volumes and 3D position. Every FMOD call goes through
 * AudioException.ThrowOnError, so a failing call throws instead of returning a code. The
 * registered callback is the only place where Stopped and Stolen are raised.
 */
using System;
using FMOD;
using Microsoft.Xna.Framework;

namespace QuaviBex.Audio
{
    /// <summary>
    /// One instance of an event of a loaded project. Stopped is raised whenever the event
    /// finishes, also when it was stopped from elsewhere (e.g. its project unloaded); Stolen
    /// when FMOD gives it to another instance.
    /// </summary>
    public class SoundEventInstance
    {
        private readonly Event fmodEvent;

        public SoundEventInstance(EventProject project, string eventPath)
        {
            // The fetch and the callback registration both happen in the constructor. If either
            // fails, the constructor throws and no instance is returned.
            AudioException.ThrowOnError(project.getEvent(eventPath, ref this.fmodEvent));
            AudioException.ThrowOnError(this.fmodEvent.setCallback(this.OnEventCallback));
            this.Parameters = new SoundEventParameterCollection(this.fmodEvent);
        }

        public event EventHandler Stopped;

        public event EventHandler Stolen;

        public SoundEventParameterCollection Parameters { get; private set; }

        public bool IsPlaying
        {
            get
            {
                EVENT_STATE state = EVENT_STATE.NONE;
                AudioException.ThrowOnError(this.fmodEvent.getState(ref state));
                // The state is a set of flags, so only the PLAYING bit is tested. Other bits set
                // alongside it do not change the answer.
                return (state & EVENT_STATE.PLAYING) != 0;
            }
        }

        public float Volume
        {
            get
            {
                float volume = 0f;
                AudioException.ThrowOnError(this.fmodEvent.getVolume(ref volume));
                return volume;
            }
            set
            {
                AudioException.ThrowOnError(this.fmodEvent.setVolume(value));
            }
        }

        public float SpeakerVolumeLeft
        {
            // Only the front left and front right speakers are exposed. No other speaker can be
            // reached through this class.
            get { return this.GetSpeakerVolume(SPEAKER.FRONT_LEFT); }
            set { AudioException.ThrowOnError(this.fmodEvent.setSpeakerVolume(SPEAKER.FRONT_LEFT, value)); }
        }

        public float SpeakerVolumeRight
        {
            get { return this.GetSpeakerVolume(SPEAKER.FRONT_RIGHT); }
            set { AudioException.ThrowOnError(this.fmodEvent.setSpeakerVolume(SPEAKER.FRONT_RIGHT, value)); }
        }

        public Vector3 Position
        {
            set
            {
                // Only the position is passed; velocity is not set here.
                VECTOR position = AudioListener.ToVector(value);
                AudioException.ThrowOnError(this.fmodEvent.set3DAttributes(ref position));
            }
        }

        public void Play()
        {
            AudioException.ThrowOnError(this.fmodEvent.start());
        }

        public void Stop()
        {
            AudioException.ThrowOnError(this.fmodEvent.stop());
        }

        private float GetSpeakerVolume(SPEAKER speaker)
        {
            float volume = 0f;
            AudioException.ThrowOnError(this.fmodEvent.getSpeakerVolume(speaker, ref volume));
            return volume;
        }

        private RESULT OnEventCallback(Event evt, EVENT_CALLBACKTYPE type)
        {
            // Every callback type other than STOLEN goes to Stopped, not only an actual stop.
            EventHandler handler = type == EVENT_CALLBACKTYPE.STOLEN ? this.Stolen : this.Stopped;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }

            // OK is returned whether or not a handler was attached.
            return RESULT.OK;
        }
    }
}
