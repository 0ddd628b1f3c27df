/*
 * Carries per-frame render inputs: elapsed time, a render transform and an opacity value.
 */
using Microsoft.Xna.Framework;
using System;

namespace QuaviBex.UI.Controls
{
    public class RenderContext
    {
        public TimeSpan DeltaTime { get; set; }
        public RenderTransform RenderTransform { get; set; }
        public float Opacity { get; set; }
    }
}
