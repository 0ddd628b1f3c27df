/*
 * Holds one instance of each settings group and stores them as XML in Config.xml in the user data
 * folder. Load deserializes that file and calls MakeGlobal, which hands each group to its static
 * Global and records the instance in Instance. If anything fails, Load builds defaults, makes them
 * global and writes them back through Save. FromGlobal goes the other way: it wraps the current
 * globals in a new instance so they can be saved.
 */
using System.Linq;
using System.IO;
using Reus.Settings.View;
using Reus.Settings.Controller;
using QuaviBex.XNA;
using System.Xml.Serialization;

namespace Reus
{
    public class GlobalSettings
    {
        public const bool showLocalizationMenu = true;

        public VideoSettings Video
        {
            get;
            set;
        }
        public AudioSettings Audio
        {
            get;
            set;
        }
        public GameplaySettings Gameplay
        {
            get;
            set;
        }
        public RenderSettings Rendering
        {
            get;
            set;
        }
        public HintsSettings Hints
        {
            get;
            set;
        }
        public LanguageSettings Language
        {
            get;
            set;
        }


        /// <summary>
        /// XmlSerializer creates instances through this constructor, so every group starts with
        /// defaults and only groups present in the file are replaced.
        /// </summary>
        public GlobalSettings()
        {
            Video = new VideoSettings();
            Audio = new AudioSettings();
            Gameplay = new GameplaySettings();
            Rendering = new RenderSettings();
            Hints = new HintsSettings();
            Language = new LanguageSettings();
        }

        /// <summary>
        /// Sets all the values from this instance as the Global values for all settings classes.
        /// </summary>
        public void MakeGlobal()
        {
            Video.MakeGlobal();
            Audio.MakeGlobal();
            Gameplay.MakeGlobal();
            Rendering.MakeGlobal();

            Instance = this;
        }

        /// <summary>
        /// Populates a new GlobalSettings instance with the global settings instances.
        /// </summary>
        /// <returns></returns>
        static public GlobalSettings FromGlobal()
        {
            // Hints and Language are not taken from any global here, so they keep the defaults
            // this constructor made.
            return new GlobalSettings()
            {
                Video = VideoSettings.Global,
                Audio = AudioSettings.Global,
                Gameplay = GameplaySettings.Global,
                Rendering = RenderSettings.Global,
            };
        }


        /// <summary>
        /// Static, so XmlSerializer does not write it into Config.xml.
        /// </summary>
        static public GlobalSettings Instance
        {
            get; private set;
        }


        public static void Load()
        {
            GlobalSettings settings;
            // Any exception lands in the catch, whether from a missing file, malformed XML or a
            // failing MakeGlobal, and the defaults are used instead.
            try
            {
                using(var fileStream = File.OpenRead(Path.Combine(Application.Instance.UserDataFolder, "Config.xml")))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(GlobalSettings));
                    settings = (GlobalSettings)xmlSerializer.Deserialize(fileStream);
                    settings.MakeGlobal();
                }
            }
            catch
            {
                settings = new GlobalSettings();
                settings.MakeGlobal();
                // Writes the defaults so the next Load finds a readable file; a failing write is
                // swallowed inside Save.
                settings.Save();
            }
        }

        public void Save()
        {
            try
            {
                // FileMode.Create replaces any existing Config.xml, so the file holds only this
                // instance.
                using(var fileStream = File.Open(Path.Combine(Application.Instance.UserDataFolder, "Config.xml"), FileMode.Create, FileAccess.Write))
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(GlobalSettings));
                    xmlSerializer.Serialize(fileStream, this);
                }
            }
            catch
            {
                // Write errors are dropped, and the caller gets no signal that nothing was saved.
                return;
            }
        }
    }
}
