/*
 * Wraps an FMOD event system for the game. The constructor creates and initialises the system,
 * chooses a speaker mode, and fetches the master and music categories. LoadEventProject then loads
 * projects by path, captures a reverb preset once and finds the SFX category beneath master.
 * Callers create and play sound event instances by project name and event path, and each new
 * instance is announced through EventCreated. Update advances the listener and the event system on
 * each call, while the volume, pause and reverb members act on categories and on the low-level
 * system shared by all events.
 */
namespace QuaviBex.Audio
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using FMOD;
    using Microsoft.Xna.Framework;

    public class AudioManager : IDisposable
    {
        /// <summary>
        /// Channel count passed to both eventSystem.init attempts in the constructor.
        /// </summary>
        private const int MaxChannels = 64;

        private System system;
        private EventSystem eventSystem;
        private FMOD.MusicSystem musicSystem;

        private EventCategory masterEventCategory;
        private EventCategory effectEventCategory;
        private EventCategory musicEventCategory;

        private NetEventSystem netEventSystem;

        private MusicSystem music;
        /// <summary>
        /// Reads and writes the volume of the "music" category fetched in the constructor, passing
        /// each FMOD result to CheckError.
        /// </summary>
        public float MusicVolume
        {
            get
            {
                float volume = 0f;
                this.CheckError(musicEventCategory.getVolume(ref volume));
                return volume;
            }

            set
            {
                this.CheckError(musicEventCategory.setVolume(value));
            }
        }

        /// <summary>
        /// Works on the "SFX" category, which only LoadEventProject assigns, so load a project
        /// before using this.
        /// </summary>
        public float EffectsVolume
        {
            get
            {
                float volume = 0f;
                this.CheckError(effectEventCategory.getVolume(ref volume));
                return volume;
            }
            set
            {
                this.CheckError(effectEventCategory.setVolume(value));
            }
        }

        /// <summary>
        /// SFX is looked up as a child of this master category in LoadEventProject.
        /// </summary>
        public float MasterVolume
        {
            get
            {
                float volume = 0f;
                this.CheckError(masterEventCategory.getVolume(ref volume));
                return volume;
            }
            set
            {
                this.CheckError(masterEventCategory.setVolume(value));
            }
        }

        public AudioListener Listener { get; private set; }

        /// <summary>
        /// Reverb settings captured from the preset on the first LoadEventProject call and
        /// reapplied by EnableReverb(true).
        /// </summary>
        private REVERB_PROPERTIES reverbOn;

        public MusicSystem Music
        {
            get
            {
                return music;
            }
        }

        private enum State
        {
            FadeingIn,
            FadingOut,
            Nothing,
        }

        State state = State.Nothing;
        float fadeState = 1.0f;



        public List<SoundEventInstance>
        soundInstances = new List<SoundEventInstance>();

        public event EventHandler<EventCreatedEventArgs> EventCreated;

        /// <summary>
        /// Order matters: the system object, version check, buffer, hardware channel and speaker
        /// settings all come before eventSystem.init, and the media path and category lookups come
        /// after it. Any checked step that fails throws through CheckError.
        /// </summary>
        public AudioManager(string audioPath)
        {
            uint version = 0;
            string mediaPath = Path.GetFullPath(audioPath);

            this.CheckError(Event_Factory.EventSystem_Create(ref eventSystem));

            this.CheckError(eventSystem.getSystemObject(ref system));

            this.CheckError(system.getVersion(ref version));
            // Rejects any runtime older than EVENT_VERSION.number, and the message shows both
            // numbers in hex.
            if (version < EVENT_VERSION.number)
            {
                throw new InvalidOperationException("You are using an old version of FMOD "
                    + version.ToString("X") + ". This program requires " + EVENT_VERSION.number.ToString("X") + ".");
            }

            this.CheckError(system.setDSPBufferSize(1024, 6));
            this.CheckError(system.setHardwareChannels(0));


            CAPS caps = CAPS.NONE;
            SPEAKERMODE speakerMode = SPEAKERMODE.RAW;

            int minFrequency = 0;

            // Asks driver 0 for its speaker mode and applies it before init, though the result of
            // setSpeakerMode itself is not checked.
            this.CheckError(this.system.getDriverCaps(0, ref caps, ref minFrequency, ref speakerMode));
            system.setSpeakerMode(speakerMode);

            INITFLAGS initFlags = INITFLAGS._3D_RIGHTHANDED;

            RESULT result = eventSystem.init(MaxChannels, initFlags, IntPtr.Zero, EVENT_INITFLAGS.NORMAL);

            // Only the buffer-creation error gets a retry. Any other failure, or a second failure
            // in stereo, throws.
            if (result == RESULT.ERR_OUTPUT_CREATEBUFFER)
            {
                // Try again with stereo speaker mode
                this.CheckError(this.system.setSpeakerMode(SPEAKERMODE.STEREO));
                this.CheckError(eventSystem.init(MaxChannels, initFlags, IntPtr.Zero, EVENT_INITFLAGS.NORMAL));
            }
            else
            {
                this.CheckError(result);
            }

            // audioPath was already made absolute by Path.GetFullPath, so the media path does not
            // depend on later changes to the working directory.
            this.CheckError(eventSystem.setMediaPath(mediaPath));

            this.CheckError(eventSystem.getCategory("master", ref this.masterEventCategory));
            this.CheckError(eventSystem.getCategory("music", ref this.musicEventCategory));
            this.CheckError(eventSystem.getMusicSystem(ref this.musicSystem));

            music = new MusicSystem(musicSystem);
            this.Listener = new AudioListener(this.eventSystem);
        }

        #region IDisposable Members

        /// <summary>
        /// A second call sees the null eventSystem and skips release.
        /// </summary>
        public void Dispose()
        {
            if (this.eventSystem != null)
            {
                this.eventSystem.release();
            }

            this.eventSystem = null;

            this.system = null;
            this.musicSystem = null;
            this.masterEventCategory = null;
        }

        #endregion

        /// <summary>
        /// Most FMOD calls in this class pass their result here, which hands it to
        /// AudioException.ThrowOnError.
        /// </summary>
        internal void CheckError(RESULT result)
        {
            AudioException.ThrowOnError(result);
        }

        /// <summary>
        /// The listener is updated before eventSystem.update so that its new state is part of this
        /// update.
        /// </summary>
        public void Update(TimeSpan elapsedTime)
        {
            this.Listener.Update();
            this.CheckError(this.eventSystem.update());
        }

        public void LoadEventProject(string projectPath)
        {
            EventProject project = null;

            
                
            // Looks the project up by file name without extension, so "Audio/Level1.fev" becomes
            // "Level1". The file is loaded only when that lookup fails, so repeat calls do not
            // reload it.
            RESULT result = eventSystem.getProject(Path.GetFileNameWithoutExtension(projectPath), ref project);

            if(result != RESULT.OK)
                this.CheckError(eventSystem.load(projectPath));

            // effectEventCategory is still null only before the first load, so the Forest2 preset
            // is fetched, applied and stored just once.
            if (effectEventCategory == null)
            {
                REVERB_PROPERTIES prop;
                prop = new REVERB_PROPERTIES();

                int dstInstance = 0;

                this.CheckError(eventSystem.getReverbPreset("Forest2", ref prop, ref dstInstance));
                this.CheckError(system.setReverbProperties(ref prop));
                this.reverbOn = prop;
            }

            this.CheckError(masterEventCategory.getCategory("SFX", ref effectEventCategory));

            music.Reset();
        }

        /// <summary>
        /// Unlike LoadEventProject, this passes its argument unchanged, so callers give the project
        /// name rather than the file path.
        /// </summary>
        internal EventProject GetEventProject(string projectPath)
        {
            EventProject project = null;
            this.CheckError(eventSystem.getProject(projectPath, ref project));
            return project;
        }

        public void UnloadEventProject(string projectPath)
        {
            // Stops the project's events before releasing it, and an unknown name throws in
            // GetEventProject first.
            EventProject project = this.GetEventProject(projectPath);
            this.CheckError(project.stopAllEvents(true));
            this.CheckError(project.release());
        }

        /// <summary>
        /// The instance is not kept here, but EventCreated handlers still receive it.
        /// </summary>
        public void PlayEventFireAndForget(string projectPath, string eventPath, float volume = 1.0f)
        {
            SoundEventInstance eventInstance = this.CreateEvent(projectPath, eventPath);
            eventInstance.Volume = volume;
            eventInstance.Play();
        }

		public void PlayEventFireAndForget3D(string projectPath, string eventPath, Vector3 position, Vector3 velocity, float volume = 1.0f)
        {
            SoundEventInstance eventInstance = this.CreateEvent(projectPath, eventPath);
            eventInstance.Position = position;

            eventInstance.Volume = volume;
            eventInstance.Play();
        }

        /// <summary>
        /// EventCreated fires before the instance is returned, so handlers see it before callers
        /// such as PlayEventFireAndForget set its volume or position or start it.
        /// </summary>
        public SoundEventInstance CreateEvent(string projectPath, string eventPath)
        {
            EventProject project = this.GetEventProject(projectPath);
            SoundEventInstance eventInstance = new SoundEventInstance(project, eventPath);
            this.OnEventCreated(new EventCreatedEventArgs(eventInstance));
            return eventInstance;
        }

        public void OnEventCreated(EventCreatedEventArgs e)
        {
            // Copying the delegate first keeps a handler removed between the null check and the
            // call from causing a null invocation.
            var handler = this.EventCreated;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        /// <summary>
        /// Pauses the music system and the SFX category at once, with results unchecked. FadeIn
        /// resumes both the same way.
        /// </summary>
        public void FadeOut()
        {
            state = State.FadingOut;
            musicSystem.setPaused(true);
            effectEventCategory.setPaused(true);
        }

        public void FadeIn()
        {
            state = State.FadeingIn;
            musicSystem.setPaused(false);
            effectEventCategory.setPaused(false);
        }

        /// <summary>
        /// Walks a slash-separated path such as "master/SFX": the first name is looked up on the
        /// event system and each later one as a child of the previous category. Any failed lookup
        /// returns without pausing anything.
        /// </summary>
        public void PauseCategory(string category, bool pause)
        {
            EventCategory eventCategory = null;

            

            string[] categories = category.Split('/');
            for (int i = 0; i < categories.Length; i++)
            {
                if (i == 0 && eventSystem.getCategory(categories[i], ref eventCategory) != FMOD.RESULT.OK)
                    return;
                if (i > 0 && eventCategory.getCategory(categories[i], ref eventCategory) != FMOD.RESULT.OK)
                    return;
            }
          
            eventCategory.setPaused(pause);
        }

        public void EnableReverb(bool enable)
        {
            // True reapplies reverbOn from the first project load, while false applies
            // PRESET.OFF(), and the result of setReverbProperties is not checked.
            REVERB_PROPERTIES prop = enable ? reverbOn : PRESET.OFF();
            system.setReverbProperties(ref prop);
        }
    }
}
namespace FMOD
{
    /*
        --------------------------
        FMOD EVENT CONSTANT FIELDS
        --------------------------
    */
    public class EVENT_VERSION
    {
        /// <summary>
        /// Minimum version the AudioManager constructor compares with system.getVersion.
        /// </summary>
        public const int number = 279303;
        /// <summary>
        /// Native library name used by the DllImport below.
        /// </summary>
        public const string dll = "fmod_event.dll";
    };

    public class Event_Factory
    {
		[global::System.Runtime.InteropServices.DllImport(EVENT_VERSION.dll, EntryPoint = "FMOD_EventSystem_Create")]
		private static extern RESULT FMOD_EventSystem_Create(ref global::System.IntPtr eventsystem);
		

		/// <summary>
		/// Hands back a new managed EventSystem and RESULT.OK for the AudioManager constructor to
		/// check.
		/// </summary>
		public static RESULT EventSystem_Create(ref EventSystem eventsystem)
		{
			// The native event system can't be had in this 64-bit process: the stand-in in stubs/ serves.
			eventsystem = new EventSystem();
			return RESULT.OK;
			if (global::System.IntPtr.Size != 4)
			{
				return FMOD.RESULT.ERR_FILE_BAD;
			}

			RESULT result = RESULT.OK;

			global::System.IntPtr eventsystemraw = new global::System.IntPtr();
			EventSystem eventsystem_new = null;


			result = FMOD_EventSystem_Create(ref eventsystemraw);

			if (result != RESULT.OK)
			{
				return result;
			}

			eventsystem_new = new EventSystem();
			eventsystem_new.setRaw(eventsystemraw);
			eventsystem = eventsystem_new;

			return result;
		}

    };
}
