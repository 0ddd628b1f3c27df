using System.ComponentModel;

namespace Reus.Settings.View
{
    public class VideoSettings : QuaviBex.Settings<VideoSettings>
    {
        [DefaultValue(false)]
        public bool Fullscreen { get; set; }
        [DefaultValue(false)]
        public bool PreferMultisampling { get; set; }
        [DefaultValue(true)]
        public bool SynchronizeWithVerticalRetrace { get; set; }
        [DefaultValue(false)]
        public bool DisableFancyMouse { get; set; }

        /// <summary>
        /// 0 by 0, the options menu's "automatic" entry, means the desktop resolution.
        /// </summary>
        [DefaultValue(0)]
        public int DesiredBackbufferWidth { get; set; }
        [DefaultValue(0)]
        public int DesiredBackbufferHeight { get; set; }

        /// <summary>
        /// 0 or less means the screen's own aspect ratio.
        /// </summary>
        [DefaultValue(0f)]
        public float DesiredAspectRatio { get; set; }

        public bool UseAutomaticBackBufferSize
        {
            get { return DesiredBackbufferWidth <= 0 || DesiredBackbufferHeight <= 0; }
        }

        public VideoSettings()
        {
            SynchronizeWithVerticalRetrace = true;
        }
    }
}
