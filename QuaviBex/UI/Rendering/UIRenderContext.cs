/*
 * Bundles per-draw state for a control: time step, opacity, color, theme state and transform. It
 * also carries a Data dictionary that the constructor creates empty.
 */
using QuaviBex.UI.Controls;
using System.Collections.Generic;

namespace QuaviBex.UI.Rendering
{
    public class UIRenderContext
     {
         public UIControl Control;
        public float DeltaTime;
        public float Opacity;
        public Microsoft.Xna.Framework.Color ForeColor;
        public ThemeState State;
        public RenderTransform RenderTransform;
        /// <summary>
        /// Values are stored as untyped objects, so readers must cast them.
        /// </summary>
        public IDictionary<string, object> Data { get; private set; }
        public RenderContext ControlContext;

        public UIRenderContext() 
         {
             Data = new Dictionary<string, object>();
         }
     }
 }
