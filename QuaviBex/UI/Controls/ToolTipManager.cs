using System;

namespace QuaviBex.UI.Controls
{
    /// <summary>
    /// Shows the ToolTip of the control under the mouse, or of its nearest ancestor that has one,
    /// once the mouse has stayed on that control for the screen's ToolTipDelay. The text is drawn
    /// in a "ToolTip" styled RichTextBlock beside the mouse, kept inside the screen.
    /// </summary>
    public class ToolTipManager
    {
        private readonly UIScreen screen;
        private readonly RichTextBlock toolTip = new RichTextBlock { Style = "ToolTip", WrapText = true, IsVisible = false };
        private UIControl owner;
        private TimeSpan ownerSince;

        public ToolTipManager(UIScreen screen)
        {
            this.screen = screen;
        }

        public void Update()
        {
            var control = screen.ControlUnderMouse;
            while (control != null && control.ToolTip == null)
                control = control.VisualParent;

            if (control != owner)
            {
                owner = control;
                ownerSince = screen.GameTime;
            }

            var show = owner != null && screen.GameTime - ownerSince >= screen.ToolTipDelay;
            if (show)
            {
                // The tip is the last child, so it is drawn over everything else.
                if (toolTip.Parent == null)
                    screen.Children.Add(toolTip);
                else if (screen.Children[screen.Children.Count - 1] != toolTip)
                    screen.BringToFront(toolTip);

                var mouse = screen.InputService.GetMouse().GetState();
                toolTip.Text = owner.ToolTip.ToString();
                toolTip.X = Math.Min(mouse.X + screen.ToolTipOffset, screen.ActualWidth - toolTip.DesiredWidth);
                toolTip.Y = Math.Min(mouse.Y + screen.ToolTipOffset, screen.ActualHeight - toolTip.DesiredHeight);
            }

            toolTip.IsVisible = show;
        }
    }
}
