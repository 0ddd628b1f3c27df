/*
 * Shows one notification as a clickable button with a portrait chosen by notification type and
 * wrapping rich text, and runs its lifetime from per-frame timers. After the mouse leaves, the
 * text stays for three seconds and then fades out. Only once that countdown reaches zero does a
 * 50-second removal countdown run, after which the message fades slowly and destroys itself.
 * Hovering resets both countdowns and brings back any text or opacity that has already faded. A
 * left-click selects the notification's origin patch and moves the camera to it through the action
 * pump, a middle-click dismisses the message quickly, and disabling the message is what the
 * containing panel reacts to when it closes the gap.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using Reus.Actions;
using Reus.Model;
using Reus.Settings.View;

using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Content;
using QuaviBex.Game;
using QuaviBex.Graphics;
using QuaviBex.Input;
using QuaviBex.UI.Controls;

namespace Reus.View.UI
{
    using Reus.View.Common;

    internal class NotificationMessage : Button
    {
        private readonly ICameraController cameraController;

        private readonly Notification notification;
        private readonly UserActionPump actionPump;
        private readonly AssetHandle<NotificationPanelSettings> settings;

        private IAnimationService animationService;

        private RichTextBlock textBlock;
            
        private static readonly TimeSpan TextDissapearDuration = TimeSpan.FromSeconds(3);
        /// <summary>
        /// Counts down toward hiding the text; exactly zero means the text has been hidden and the
        /// removal countdown may now run.
        /// </summary>
        private TimeSpan textDisappearDuration;

        private static readonly TimeSpan DissapearDuration = TimeSpan.FromSeconds(50);
        /// <summary>
        /// Counts down toward the slow fade, and keeps decreasing below zero after the fade starts,
        /// which is what a later hover detects.
        /// </summary>
        private TimeSpan removeDuration;

        public Notification Notification
        {
            get { return this.notification; }
        }

        protected NotificationPanelSettings Settings
        {
            get { return this.settings; }
        }

        public NotificationMessage(
            ICameraController cameraController, 
            Notification notification, 
            UserActionPump actionPump,
            AssetHandle<NotificationPanelSettings> settings)
        {
            this.cameraController = cameraController;

            this.notification = notification;
            this.actionPump = actionPump;
            this.settings = settings;

            this.Style = "Notification";
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            this.animationService = this.Environment.Services.GetService<IAnimationService>();

            var icons = this.Environment.Services.GetService<ContentManager>().Load<TextureAtlas>("Textures/Icons/Notifications/Notification_Icons");

            this.textBlock = new RichTextBlock(this.Notification.Text);
            this.textBlock.Style = "Notification.Text";
            this.textBlock.WrapText = true;

            // Hides the text block whenever its animated opacity is 0, and shows it again as soon
            // as the value becomes positive.
            this.textBlock.Properties.Get<float>(OpacityPropertyMeta).Changed += (s, e) => {
                this.textBlock.IsVisible = e.CoercedValue > 0;
            };

            this.Children.Add(this.textBlock);


            // GetSpriteName throws for a type with no mapped sprite, so every NotificationType
            // shown here needs a case there.
            var sprite = icons.Sprites[GetSpriteName(this.Notification.NotificationType)];

            var portrait = new QuaviBex.UI.Controls.Image
            {
                Style = "Notification.Portrait",
                Texture = sprite.Texture,
                SourceRectangle = sprite.SourceRectangle
            };
            
            this.Children.Add(portrait);

            this.textDisappearDuration = TextDissapearDuration;
            this.removeDuration = DissapearDuration;
        }

        /// <summary>
        /// Maps each notification type to its sprite name in the notification icon atlas; any type
        /// that is not listed throws.
        /// </summary>
        private string GetSpriteName(NotificationType notificationType)
        {
            switch (notificationType)
            {
                case NotificationType.NewCity:
                    return "notif_icon_newcity";
                case NotificationType.CityChallengeFailed:
                    return "notif_icon_citychallengefailed";
                case NotificationType.CityChallenge:
                    return "notif_icon_citychallenge";
                case NotificationType.CityChallengeCompleted:
                    return "notif_icon_citychallengecomplete";
                case NotificationType.GiantHurt:
                    return "notif_icon_gianthurt";
                case NotificationType.GiantHurtFatally:
                    return "notif_icon_gianthurtfatally";
                case NotificationType.CityPanic:
                    return "notif_icon_citypanic";
                case NotificationType.WarStarted:
                    return "notif_icon_warstarted";
                case NotificationType.CityPunished:
                    return "notif_icon_citypunished";
                case NotificationType.VillageDestroyed:
                    return "notif_icon_citydestroyed";
                default:
                    throw new Exception("CANNOT FIND NOTIFICATION IMAGE");
            }
        }

        protected override bool OnMousePressed(MouseButtons button, bool isDoubleClick)
        {
            // Double-clicks, and clicks on a disabled message such as one fading out after a
            // middle-click, are swallowed. Every press is reported as handled.
            if (isDoubleClick || !this.ActualIsEnabled)
            {
                return true;
            }

            if (button == MouseButtons.Left)
            {
                Patch patch = this.Notification.Origin();
                // When the origin is null, a left-click does nothing. Otherwise the patch is
                // selected first, and then the camera moves to it at city zoom over one second.
                if (patch != null)
                {
                    this.actionPump.PumpSingle(new SelectPatchAction(patch));
                    this.actionPump.PumpSingle(new SetCameraTargetAction(patch, SetCameraTargetZoom.City, false, TimeSpan.FromSeconds(1), null, true));
                    
                }                
            }
            if (button == MouseButtons.Middle)
            {
                this.FadeOut();
            }
            
            return true;
        }

        private void FadeOut()
        {
            // Disabling comes first because it raises the IsEnabled change the panel listens to,
            // so the stack closes up at once while this message is still fading. It also stops
            // further clicks and timer updates.
            this.IsEnabled = false;

            AnimationController controller = this.animationService.StartAnimation(
                new SingleTargetAnimation(0, 0.2f, new QuadraticEase()),
                this.Properties.Get<float>(OpacityPropertyMeta), 
                new SnapshotAndReplace());

            // The control is destroyed only when the 0.2-second opacity fade ends.
            controller.AnimationFinished += (s, e) => { this.Destroy(); };
            controller.UpdateAndApply();
        }

        /// <summary>
        /// Unlike FadeOut, the message stays enabled during this ten-second fade, so OnUpdate keeps
        /// running and a hover can call KillFade. The message is disabled and destroyed only when
        /// the fade finishes.
        /// </summary>
        private void FadeOutSlow()
        {
            AnimationController controller = this.animationService.StartAnimation(
                new SingleTargetAnimation(0, 10, new HermiteEase(EasingMode.EaseIn)),
                this.Properties.Get<float>(OpacityPropertyMeta),
                new SnapshotAndReplace());

            controller.AnimationFinished += (s, e) => { this.IsEnabled = false; this.Destroy(); };
            controller.UpdateAndApply();
        }

        /// <summary>
        /// Animates the message opacity back to 1 over 0.2 seconds, starting from wherever the slow
        /// fade has brought it.
        /// </summary>
        private void KillFade()
        {
            AnimationController controller = this.animationService.StartAnimation(
                new SingleTargetAnimation(1, 0.2f, new HermiteEase(EasingMode.EaseIn)),
                this.Properties.Get<float>(OpacityPropertyMeta),
                new SnapshotAndReplace());

            controller.UpdateAndApply();
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            if (this.ActualIsEnabled)
            {
                // A text counter at or below zero means the text was hidden, so a hover fades it
                // back in.
                if (this.IsMouseOver && this.textDisappearDuration <= TimeSpan.Zero)
                {
                    this.ShowText();
                }

                // A removal counter at or below zero means the slow fade has started, so a hover
                // restores full opacity.
                if (this.IsMouseOver && this.removeDuration <= TimeSpan.Zero)
                {
                    this.KillFade();
                }
                

                // The branches below are exclusive: hovering resets both counters, and otherwise
                // the text countdown must reach zero before the removal countdown advances. At 60
                // fps (about 16.7 ms per frame), the text hides after roughly 180 frames, and the
                // slow fade begins about 3000 frames after that.
                if (this.IsMouseOver)
                {
                    this.textDisappearDuration = TextDissapearDuration;
                    this.removeDuration = DissapearDuration;
                }
                else if (this.textDisappearDuration <= gameTime.ElapsedGameTime && this.textDisappearDuration != TimeSpan.Zero)
                {
                    // This branch fires on the frame whose elapsed time would take the counter to
                    // zero or below. Pinning the counter to exactly zero then stops both this
                    // branch and the text decrement.
                    this.HideText();
                    this.textDisappearDuration = TimeSpan.Zero;
                }
                else if (this.textDisappearDuration != TimeSpan.Zero)
                {
                    this.textDisappearDuration -= gameTime.ElapsedGameTime;
                }
                else if (this.removeDuration <= gameTime.ElapsedGameTime && this.removeDuration > TimeSpan.Zero)
                {
                    // Starts the slow fade only once, then zeroes the counter; on later frames the
                    // final branch drives it negative.
                    this.FadeOutSlow();
                    this.removeDuration = TimeSpan.Zero;
                }
                else
                {
                    this.removeDuration -= gameTime.ElapsedGameTime;
                }
            }

            base.OnUpdate(gameTime);
        }

        private void ShowText()
        {
            // Fades the text in over half a second from its current opacity.
            this.animationService.StartAnimation(
                new SingleTargetAnimation(1, 0.5f, new HermiteEase(EasingMode.EaseIn)),
                this.textBlock.Properties.Get<float>(OpacityPropertyMeta),
                new SnapshotAndReplace()).UpdateAndApply();
        }

        private void HideText()
        {
            // Fades the text out over three seconds; once it reaches 0, the opacity handler hides
            // the block.
            this.animationService.StartAnimation(
                new SingleTargetAnimation(0, 3, new HermiteEase(EasingMode.EaseIn)),
                this.textBlock.Properties.Get<float>(OpacityPropertyMeta),
                new SnapshotAndReplace()).UpdateAndApply();
        }
    }
}
