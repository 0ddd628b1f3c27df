// Stand-in for the FMOD Ex event system (namespace FMOD): a sound engine and output device that
// can't be had here. Only the members the game calls. No sound is made and every call returns
// RESULT.OK, except a lookup of a project that is not loaded. Volumes, pause, speaker mode, reverb,
// the listener's 3D attributes and each event's play state, volume, speaker levels, position and
// parameter values are kept as set. Event project files (*.fev) are absent, so a loaded project
// is known by its file name, and events, categories, parameters and music cues are made on request
// by name; reverb presets come back as default properties.
using System;
using System.Collections.Generic;
using System.IO;

namespace FMOD
{
    public enum RESULT
    {
        OK,
        ERR_EVENT_NOTFOUND,
        ERR_FILE_BAD,
        ERR_OUTPUT_CREATEBUFFER,
    }

    [Flags]
    public enum CAPS { NONE = 0 }

    public enum SPEAKERMODE { RAW, STEREO }

    public enum SPEAKER { FRONT_LEFT, FRONT_RIGHT }

    [Flags]
    public enum INITFLAGS { _3D_RIGHTHANDED = 1 }

    [Flags]
    public enum EVENT_INITFLAGS { NORMAL = 0 }

    [Flags]
    public enum EVENT_STATE { NONE = 0, PLAYING = 1 }

    public enum EVENT_CALLBACKTYPE { EVENTFINISHED, STOLEN }

    public delegate RESULT EVENT_CALLBACK(Event evt, EVENT_CALLBACKTYPE type);

    public struct VECTOR
    {
        public float x, y, z;
    }

    public struct REVERB_PROPERTIES
    {
    }

    /// <summary>Reverb presets; the stand-in's reverb has no properties, so each is empty.</summary>
    public static class PRESET
    {
        public static REVERB_PROPERTIES OFF()
        {
            return new REVERB_PROPERTIES();
        }
    }

    /// <summary>Declared because the game names it; it has no members.</summary>
    public class NetEventSystem
    {
    }

    internal static class Named
    {
        public static T Get<T>(Dictionary<string, T> items, string name) where T : new()
        {
            T item;
            if (!items.TryGetValue(name, out item))
                items.Add(name, item = new T());
            return item;
        }
    }

    /// <summary>The low-level system: the output device.</summary>
    public class System
    {
        private SPEAKERMODE speakerMode = SPEAKERMODE.STEREO;
        private REVERB_PROPERTIES reverb;
        private uint dspBufferLength;
        private int dspBufferCount;
        private int hardwareChannels;

        /// <summary>
        /// The version is a fixed value written here, not read from an installed FMOD library as
        /// the real call does.
        /// </summary>
        public RESULT getVersion(ref uint version)
        {
            version = 0x00044307;
            return RESULT.OK;
        }

        public RESULT setDSPBufferSize(uint length, int count)
        {
            this.dspBufferLength = length;
            this.dspBufferCount = count;
            return RESULT.OK;
        }

        public RESULT setHardwareChannels(int count)
        {
            this.hardwareChannels = count;
            return RESULT.OK;
        }

        /// <summary>
        /// The real call describes the given driver's device. This one ignores the driver index,
        /// reports no capabilities and a zero minimum frequency, and returns the last mode passed
        /// to setSpeakerMode, which is stereo at first.
        /// </summary>
        public RESULT getDriverCaps(int driver, ref CAPS caps, ref int minFrequency, ref SPEAKERMODE mode)
        {
            caps = CAPS.NONE;
            minFrequency = 0;
            mode = this.speakerMode;
            return RESULT.OK;
        }

        public RESULT setSpeakerMode(SPEAKERMODE mode)
        {
            this.speakerMode = mode;
            return RESULT.OK;
        }

        public RESULT setReverbProperties(ref REVERB_PROPERTIES properties)
        {
            this.reverb = properties;
            return RESULT.OK;
        }
    }

    public class EventSystem
    {
        private readonly System system = new System();
        private readonly MusicSystem musicSystem = new MusicSystem();
        private readonly EventCategory categories = new EventCategory();
        private readonly VECTOR[] listenerAttributes = new VECTOR[4];
        internal readonly Dictionary<string, EventProject> projects = new Dictionary<string, EventProject>();
        private IntPtr raw;
        private int maxChannels;
        private string mediaPath;

        public void setRaw(IntPtr raw)
        {
            this.raw = raw;
        }

        public RESULT getSystemObject(ref System system)
        {
            system = this.system;
            return RESULT.OK;
        }

        /// <summary>
        /// Only maxChannels is kept. The init flags and extra driver data are ignored, and no
        /// output device is opened.
        /// </summary>
        public RESULT init(int maxChannels, INITFLAGS flags, IntPtr extraDriverData, EVENT_INITFLAGS eventFlags)
        {
            this.maxChannels = maxChannels;
            return RESULT.OK;
        }

        /// <summary>
        /// The path is stored, but nothing is ever read from it, whereas real FMOD loads its files
        /// relative to this path.
        /// </summary>
        public RESULT setMediaPath(string path)
        {
            this.mediaPath = path;
            return RESULT.OK;
        }

        public RESULT getCategory(string name, ref EventCategory category)
        {
            return this.categories.getCategory(name, ref category);
        }

        public RESULT getMusicSystem(ref MusicSystem musicSystem)
        {
            musicSystem = this.musicSystem;
            return RESULT.OK;
        }

        public RESULT load(string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            this.projects[name] = new EventProject(this, name);
            return RESULT.OK;
        }

        public RESULT getProject(string name, ref EventProject project)
        {
            return this.projects.TryGetValue(name, out project) ? RESULT.OK : RESULT.ERR_EVENT_NOTFOUND;
        }

        public RESULT getReverbPreset(string name, ref REVERB_PROPERTIES properties, ref int index)
        {
            properties = new REVERB_PROPERTIES();
            index = 0;
            return RESULT.OK;
        }

        /// <summary>There is one listener; its index is not used.</summary>
        public RESULT set3DListenerAttributes(int listener, ref VECTOR position, ref VECTOR velocity, ref VECTOR forward, ref VECTOR up)
        {
            this.listenerAttributes[0] = position;
            this.listenerAttributes[1] = velocity;
            this.listenerAttributes[2] = forward;
            this.listenerAttributes[3] = up;
            return RESULT.OK;
        }

        /// <summary>
        /// This does nothing, whereas the real update advances playback and fires callbacks. Here
        /// an event never ends by itself, so EVENTFINISHED comes only from stop.
        /// </summary>
        public RESULT update()
        {
            return RESULT.OK;
        }

        public RESULT release()
        {
            foreach (EventProject project in new List<EventProject>(this.projects.Values))
                project.release();
            return RESULT.OK;
        }
    }

    public class EventCategory
    {
        private readonly Dictionary<string, EventCategory> children = new Dictionary<string, EventCategory>();
        private float volume = 1f;
        private bool paused;

        public RESULT getCategory(string name, ref EventCategory category)
        {
            category = Named.Get(this.children, name);
            return RESULT.OK;
        }

        public RESULT getVolume(ref float volume)
        {
            volume = this.volume;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            this.volume = volume;
            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            this.paused = paused;
            return RESULT.OK;
        }
    }

    public class EventProject
    {
        private readonly EventSystem eventSystem;
        private readonly string name;
        internal readonly List<Event> playing = new List<Event>();

        internal EventProject(EventSystem eventSystem, string name)
        {
            this.eventSystem = eventSystem;
            this.name = name;
        }

        /// <summary>
        /// The event name is ignored and each call returns a new instance, whereas real FMOD
        /// reports an error for a name the project lacks.
        /// </summary>
        public RESULT getEvent(string name, ref Event evt)
        {
            evt = new Event(this);
            return RESULT.OK;
        }

        /// <summary>There are no fades, so immediate or not, events stop at once.</summary>
        public RESULT stopAllEvents(bool immediate)
        {
            foreach (Event evt in this.playing.ToArray())
                evt.stop();
            return RESULT.OK;
        }

        public RESULT release()
        {
            this.stopAllEvents(true);
            this.eventSystem.projects.Remove(this.name);
            return RESULT.OK;
        }
    }

    public class EventParameter
    {
        private float value;

        public RESULT setValue(float value)
        {
            this.value = value;
            return RESULT.OK;
        }
    }

    /// <summary>An event instance. It plays from start until stop; stopping calls the callback with EVENTFINISHED.</summary>
    public class Event
    {
        private readonly EventProject project;
        private readonly Dictionary<string, EventParameter> parameters = new Dictionary<string, EventParameter>();
        private readonly float[] speakerVolumes = { 1f, 1f };
        private EVENT_STATE state;
        private float volume = 1f;
        private VECTOR position;
        private EVENT_CALLBACK callback;

        internal Event(EventProject project)
        {
            this.project = project;
        }

        public RESULT start()
        {
            if (this.state == EVENT_STATE.NONE)
                this.project.playing.Add(this);
            this.state = EVENT_STATE.PLAYING;
            return RESULT.OK;
        }

        public RESULT stop()
        {
            if (this.state == EVENT_STATE.PLAYING)
            {
                this.state = EVENT_STATE.NONE;
                this.project.playing.Remove(this);
                if (this.callback != null)
                    this.callback(this, EVENT_CALLBACKTYPE.EVENTFINISHED);
            }
            return RESULT.OK;
        }

        public RESULT getState(ref EVENT_STATE state)
        {
            state = this.state;
            return RESULT.OK;
        }

        public RESULT getVolume(ref float volume)
        {
            volume = this.volume;
            return RESULT.OK;
        }

        public RESULT setVolume(float volume)
        {
            this.volume = volume;
            return RESULT.OK;
        }

        public RESULT getSpeakerVolume(SPEAKER speaker, ref float volume)
        {
            volume = this.speakerVolumes[(int)speaker];
            return RESULT.OK;
        }

        public RESULT setSpeakerVolume(SPEAKER speaker, float volume)
        {
            this.speakerVolumes[(int)speaker] = volume;
            return RESULT.OK;
        }

        public RESULT set3DAttributes(ref VECTOR position)
        {
            this.position = position;
            return RESULT.OK;
        }

        public RESULT getParameter(string name, ref EventParameter parameter)
        {
            parameter = Named.Get(this.parameters, name);
            return RESULT.OK;
        }

        public RESULT setCallback(EVENT_CALLBACK callback)
        {
            this.callback = callback;
            return RESULT.OK;
        }
    }

    /// <summary>The interactive music: cues are prompted by name and steered by parameters.</summary>
    public class MusicSystem
    {
        private readonly Dictionary<string, MusicPrompt> prompts = new Dictionary<string, MusicPrompt>();
        private readonly Dictionary<string, EventParameter> parameters = new Dictionary<string, EventParameter>();
        private bool paused;

        public RESULT getPrompt(string cue, ref MusicPrompt prompt)
        {
            prompt = Named.Get(this.prompts, cue);
            return RESULT.OK;
        }

        public RESULT getParameter(string name, ref EventParameter parameter)
        {
            parameter = Named.Get(this.parameters, name);
            return RESULT.OK;
        }

        public RESULT setPaused(bool paused)
        {
            this.paused = paused;
            return RESULT.OK;
        }
    }

    /// <summary>A music cue: active from begin to end.</summary>
    public class MusicPrompt
    {
        private bool active;

        public RESULT begin()
        {
            this.active = true;
            return RESULT.OK;
        }

        public RESULT end()
        {
            this.active = false;
            return RESULT.OK;
        }
    }
}
