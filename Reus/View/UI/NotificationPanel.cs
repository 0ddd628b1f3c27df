/*
 * Stacks notification messages upward from the bottom of the panel's padded area, with the newest
 * at the bottom. The constructor registers a sink on the action pump, so notifications can arrive
 * from construction on. The animation and audio services are only fetched in OnLoad, which
 * therefore must run before the first notification. Each message carries a logical TargetPosition
 * and an animated HeightOffset. Adding or disabling a message shifts the others' TargetPosition
 * and animates their HeightOffset toward it, and because layout reads HeightOffset, positions
 * glide rather than jump.
 */
using System;

using Microsoft.Xna.Framework;

using Reus.Actions;
using Reus.View.Common;
using Reus.Settings.View;

using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Audio;
using QuaviBex.Content;
using QuaviBex.Game;
using QuaviBex.UI;
using QuaviBex.UI.Controls;

namespace Reus.View.UI
{
    internal class NotificationPanel : UIControl
    {
        private readonly ICameraController camera;
        private readonly UserActionPump actionPump;
        private IAnimationService animationService;
        /// <summary>
        /// Where a message should end up, as a distance above the panel's bottom anchor; it changes
        /// immediately whenever the stack changes.
        /// </summary>
        private static readonly GamePropertyMetadata<float> TargetPositionPropertyMeta = GamePropertyDatabase.CreateProperty<float>("TargetPosition", "Behavior", null, 0);
        /// <summary>
        /// The animated distance that measure and arrange actually use; it trails TargetPosition
        /// over 0.3-second animations.
        /// </summary>
        private static readonly GamePropertyMetadata<float> HeightOffsetPropertyMeta = GamePropertyDatabase.CreateProperty<float>("HeightOffset", "Behavior", null, 0);

        private AssetHandle<NotificationPanelSettings> settings;
        private AudioManager audioManager;
        protected NotificationPanelSettings Settings
        {
            get { return this.settings.Asset; }
        }

        public NotificationPanel(ICameraController camera, UserActionPump actionPump)
        {
            this.Style = "NotificationPanel";
            this.camera = camera;

            this.actionPump = actionPump;
            actionPump.AddSink<Notification>(this.AddNotification, null);
            
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            this.settings = this.Environment.Services.GetService<ReferencedContentManager>().LoadSwapable<NotificationPanelSettings>("Settings/View/NotificationPanel");

            this.animationService = this.Environment.Services.GetService<IAnimationService>();

            this.audioManager = this.Environment.Services.GetService<AudioManager>();
        }

        private void AddNotification(Notification notification)
        {
            var message = new NotificationMessage(this.camera, notification, this.actionPump, this.settings);
            
            this.Children.Add(message);

            // The message starts at zero scale, anchored at its right middle, and springs to full
            // size with an elastic ease over a duration of 1.
            message.RenderScale = Vector2.Zero;
            message.RenderTransformOrigin = new Vector2(1, 0.5f);                       

            this.animationService.StartAnimation(
                new Vector2TargetAnimation(Vector2.One, 1, new ElasticEase(2, -3, EasingMode.EaseOut)),
                message.Properties.Get<Vector2>(RenderScalePropertyMeta),
                new SnapshotAndReplace());
            
            // Measured with unbounded space so that DesiredHeight is known before the other
            // messages are pushed up by it.
            message.Measure(new Vector2(float.PositiveInfinity, float.PositiveInfinity));

            // Every other child, enabled or not, moves up by the new message's height, while the
            // new message keeps offsets of 0 at the bottom. For example, targets 0 and 60 with a
            // new message 50 high become 50 and 110.
            foreach (UIControl control in this.Children)
            {
                if (control != message)
                {
                    var targPos = control.Properties.Get<float>(TargetPositionPropertyMeta);
                    targPos.Value += message.DesiredHeight;
                    this.animationService.StartAnimation(
                        new SingleTargetAnimation(targPos.Value, 0.3f, new HermiteEase(EasingMode.EaseIn)),
                        control.Properties.Get<float>(HeightOffsetPropertyMeta),
                        new SnapshotAndReplace());
                }
            }

            // Each offset change invalidates the message's measure, so layout is redone while the
            // offset animates.
            message.Properties.Get<float>(HeightOffsetPropertyMeta).Changed += (s, e) => message.InvalidateMeasure();
            // When a message becomes disabled, the messages above it close the gap it leaves.
            message.Properties.Get<bool>(IsEnabledPropertyMeta).Changed += this.OnMessageDisabling;

            PlaySound(notification);
            this.InvalidateMeasure();
        }

        private void PlaySound(Notification notification)
        {
            string eventPath = null;

            switch (notification.NotificationType)
            {
                case NotificationType.NewCity:
                    eventPath = "Alerts/Civ Established";
                    break;
                case NotificationType.CityChallengeCompleted:
                    eventPath = "Alerts/ChallengeCompleted";
                    break;
                case NotificationType.CityChallenge:
                    eventPath = "Alerts/ChallengeStarted";
                    break;
                case NotificationType.CityChallengeFailed:
                    eventPath = "Alerts/ChallengeFailed";
                    break;
                case NotificationType.GiantHurt:
                    eventPath = "Alerts/BattleAlert";
                    break;
                case NotificationType.GiantHurtFatally:
                    eventPath = "Alerts/BattleAlert";
                    break;
                case NotificationType.VillageDestroyed:
                    eventPath = "Alerts/VillageDestroyed";
                    break;
            }

            // Types without a case, such as CityPanic or WarStarted, leave the path null and play
            // nothing; both giant-hurt types share one event.
            if (eventPath != null)
            {
                this.audioManager.PlayEventFireAndForget("GNT_Sounds", eventPath, 1f);
            }
        }

        private void OnMessageDisabling(object sender, GamePropertyEventArgs<bool> e)
        {
            UIControl message = (UIControl)((IGameProperty)sender).Owner;

            // Only a change to disabled matters; re-enabling does nothing here.
            if (e.CoercedValue)
            {
                return;
            }

            float targetPosition = message.GetValue<float>(TargetPositionPropertyMeta);

            foreach (UIControl control in this.Children)
            {
                // Skips the message itself and any message already disabled, whose slot was closed
                // earlier.
                if (control == message || !control.IsEnabled)
                {
                    continue;
                }

                var targPos = control.Properties.Get<float>(TargetPositionPropertyMeta);
                // Only messages at or above the removed one move down by its height, and lower
                // ones stay put. With targets 0, 50 (removed, 50 high) and 110, the first stays at
                // 0 and the last moves to 60.
                if (targPos.Value < targetPosition)
                {
                    continue;
                }

                targPos.Value -= message.DesiredHeight;

                this.animationService.StartAnimation(
                    new SingleTargetAnimation(targPos.Value, 0.3f, new HermiteEase(EasingMode.EaseIn)),
                    control.Properties.Get<float>(HeightOffsetPropertyMeta),
                    new SnapshotAndReplace());
            }
        }

        protected override void OnArrange(Vector2 position, Vector2 size)
        {
            Vector4 padding = this.Padding;

            // Padding is read as left, top, right and bottom in X, Y, Z and W, and the anchor is
            // the bottom-left corner of the padded area.
            position += new Vector2(padding.X, padding.Y);
            size -= new Vector2(padding.X + padding.Z, padding.Y + padding.W);
            var anchor = new Vector2(position.X, position.Y + size.Y);

            foreach (UIControl control in this.Children)
            {
                // Each child spans the full width, with its bottom edge HeightOffset above the
                // anchor; an anchor at y 500 with offset 50 and height 60 places the child's top
                // at 390.
                UIControl.Arrange(control, anchor - new Vector2(0, control.GetValue<float>(HeightOffsetPropertyMeta) + control.DesiredHeight), new Vector2(size.X, control.DesiredHeight));
            }
        }

        protected override Vector2 OnMeasure(Vector2 availableSize)
        {
            Vector2 size = new Vector2(0, 0);

            foreach (UIControl control in this.Children)
            {
                control.Measure(new Vector2(availableSize.X, availableSize.Y));
                // Height is the highest top edge in the stack (offset plus height), so an
                // animating offset changes the panel size; width is that of the widest child.
                size = new Vector2(Math.Max(size.X, control.DesiredWidth), Math.Max(size.Y, control.GetValue<float>(HeightOffsetPropertyMeta) + control.DesiredHeight));
            }

            return size;
        }

        public override bool HitTest(UIControl control, Vector2 position)
        {
            bool test = base.HitTest(control, position);
            if (test)
            {
                return true;
            }
            return false;
        }
    }
}
