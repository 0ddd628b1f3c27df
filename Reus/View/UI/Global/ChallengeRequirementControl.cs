/*
 * Shows one challenge requirement as rich text, with a check mark visible while the proxy's handle
 * is active. OnLoad builds the text holder and the check image from the proxy, and OnUpdate
 * re-reads both every frame instead of listening for events. OnUpdate therefore depends on OnLoad
 * having created those controls. OnUnload disposes the proxy passed to the constructor, so this
 * control ends that proxy's life.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using QuaviBex.UI.Controls;

namespace Reus.View.UI.Global
{
    class ChallengeRequirementControl : QuaviBex.UI.Controls.UIControl
    {
        readonly IChallengeInfoProxy proxy;
        RichTextBlock textBlock;
        UIControl image;

        public ChallengeRequirementControl(IChallengeInfoProxy proxy)
        {
            this.Style = "ChallengeRequirementControl";
            this.Width = 275f;
            this.proxy = proxy;
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            var content = this.Environment.Services.GetService<ContentManager>();

            var holder = new ContentControl();
            holder.Style = "ChallengeRequirementControl.Text.Holder";
            holder.Content = textBlock = new RichTextBlock(proxy.Text);
            this.Children.Add(holder);

            image = new UIControl();
            image.Style = "ChallengeRequirementControl.Check";
            image.IsVisible = proxy.Handle.IsActive;
            this.Children.Add(image);
        }

        protected override void OnUnload()
        {
            base.OnUnload();

            proxy.Dispose();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // Polled every frame, so the check mark and text follow the proxy with at most one
            // frame of delay.
            image.IsVisible = proxy.Handle.IsActive;
            textBlock.Text = proxy.Text;
            base.OnUpdate(gameTime);
        }
    }
}
