/*
 * A centered stacked dialog shows a wrapped message above an accept button and a reject button.
 * Clicking accept raises Confirmed, while clicking reject or pressing Escape raises Canceled.
 * ControlExtensions walks a control's parent chain up to the page that sits directly inside a
 * VirtualScreenCollection, then reads that page's active flag.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using QuaviBex;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using QuaviBex.UI.Rendering;

using L = Reus.Localization.L;
using LK = Reus.Localization.LK;

namespace Reus.MainMenu
{
    internal class ConfirmDialog : StackPanel
    {
        /// <summary>
        /// Kept until OnLoad, which builds the TextBlock from it.
        /// </summary>
        private readonly string text;

        public event EventHandler<EventArgs> Canceled;

        public event EventHandler<EventArgs> Confirmed;

        public ConfirmDialog(string text)
        {
            this.text = text;

            this.Style = "ButtonStack";

            this.HorizontalAlignment = HorizontalAlignment.Center;
            this.VerticalAlignment = VerticalAlignment.Center;
        }

        /// <summary>
        /// Children are added in stacking order (message, accept, reject) after base.OnLoad has
        /// run.
        /// </summary>
        protected override void OnLoad()
        {
            base.OnLoad();

            var textBlock = new TextBlock(this.text)
            {
                Font = "Button",
                HorizontalAlignment = HorizontalAlignment.Center,
                WrapText = true
            };
            this.VisualChildren.Add(textBlock);

            // Both button labels come from the quit-confirm localization keys whatever message
            // text was passed in.
            var yesBtn = new Button
            {
                Content = new TextBlock(L.Get(LK.QuitConfirmAccept)),               
                HorizontalAlignment = HorizontalAlignment.Center
            };
            yesBtn.Click += this.OnYesClicked;
            this.VisualChildren.Add(yesBtn);

            var noBtn = new Button
            {
                Content = new TextBlock(L.Get(LK.QuitConfirmReject)),               
                HorizontalAlignment = HorizontalAlignment.Center,
                PressedEvent = "UI/MainMenu_Return"
            };
            noBtn.Click += this.OnNoClicked;
            this.VisualChildren.Add(noBtn);
        }

        private void OnNoClicked(object sender, EventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var callback = this.Canceled;
            if (callback != null)
            {
                callback(this, EventArgs.Empty);
            }
        }

        private void OnYesClicked(object sender, EventArgs e)
        {
            var callback = this.Confirmed;
            if (callback != null)
            {
                callback(this, EventArgs.Empty);
            }
        }

        protected override bool OnKeyPressed(Keys key, bool repetition)
        {
            // Escape counts as handled and returns true even when no Canceled handler is attached,
            // so it never reaches base.
            if (key == Keys.Escape)
            {
                var callback = this.Canceled;
                if (callback != null)
                {
                    callback(this, EventArgs.Empty);
                }

                return true;
            }

            return base.OnKeyPressed(key, repetition);
        }
    }

    internal static class ControlExtensions
    {
        /// <summary>
        /// Returns true when the top control is not inside a VirtualScreenCollection. For example,
        /// a chain that ends at a parentless root gives that root, whose Parent is null, so the
        /// result is true. Otherwise the result is the page's IsVirtualActive property.
        /// </summary>
        public static bool IsVirtualActive(this UIControl control)
        {
            UIControl virtualScreen = control.GetVirtualScreen();
            return virtualScreen == null ||
                   !(virtualScreen.Parent is VirtualScreenCollection) ||
                   virtualScreen.Properties.Get<bool>(VirtualScreenCollection.IsVirtualActivePropertyMeta).Value;
        }

        public static UIControl GetVirtualScreen(this UIControl control)
        {
            UIControl parent = control;
            // Stops at the control directly under the collection, or at the root when no
            // collection is found, so the result is never null for a non-null control.
            while (parent.Parent != null && !(parent.Parent is VirtualScreenCollection))
            {
                parent = (UIControl) parent.Parent;
            }

            return parent;
        }
    }
}
