/*
 * Holds render option flags that are off by default; the constructor sets the same false values
 * that the DefaultValue attributes declare.
 */
using System.ComponentModel;

namespace QuaviBex.XNA
{
    public class RenderSettings : Settings<RenderSettings>
    {
        [DefaultValue(false)]
        public bool DisableInstancing { get; set; }

        [DefaultValue(false)]
        public bool DisablePostProcessing { get; set; }

        public RenderSettings()
        {
            this.DisableInstancing = false;
            this.DisablePostProcessing = false;
        }
    }
}
