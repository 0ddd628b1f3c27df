/*
 * Lays out a row of viewport-sized screens side by side and slides between them by animating a
 * fractional scroll position. Each screen is placed at (index − ScrollPosition) × viewport width,
 * so each change to ScrollPosition from the animation service re-arranges all screens. MoveTo
 * starts that animation and moves the "IsVirtual" flag from the old active screen to the target.
 * Show finds the screen holding a control, moves there if needed, and cross-fades that control
 * against the old screen's other children. Prepare sets the starting opacities, active screen and
 * scroll position, and OnLoad must have fetched the animation service before any move.
 */
using System;
using System.Linq;
using System.Windows;
using QuaviBex.UI;
using QuaviBex.UI.Controls;
using Microsoft.Xna.Framework;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;
using QuaviBex.Extensions;
using QuaviBex.Game;
using Vector2 = Microsoft.Xna.Framework.Vector2;

namespace Reus.MainMenu
{
    internal class VirtualScreenCollection : UIControl
    {
        /// <summary>
        /// Game property that MoveTo and Prepare set true on the active screen; MoveTo sets it
        /// false on the screen being left. Defaults to false.
        /// </summary>
        public static readonly GamePropertyMetadata<Boolean> IsVirtualActivePropertyMeta = GamePropertyDatabase.CreateProperty("IsVirtual", defaultValue: false);

        #region Properties

        public UIControl this[int index] { get { return screens[index]; } }

        public Int32 Count { get { return screens.Length; } }

        /// <summary>
        /// Every change, including each animation step, requests a new arrange of the screens.
        /// </summary>
        public Single ScrollPosition
        {
            get { return scrollPosition; }
            private set
            {
                scrollPosition = value;
                InvalidateArrange();
            }
        }

        #endregion

        #region Constructors

        public VirtualScreenCollection(Int32 count, Func<Int32, UIControl> screenCreator = null)
        {
            // Lets the animation service read and write ScrollPosition, so animated values go
            // through the setter and re-arrange the screens.
            scrollPositionAnimationProperty = new DelegateAnimationProperty<Single>(() => ScrollPosition, v => ScrollPosition = v);
            scrollPositionAnimationProperty.AnimationValue = ScrollPosition;

            // The default screens are VirtualScreen instances numbered 0 to count − 1.
            if (screenCreator == null) screenCreator = s => new VirtualScreen(s);
            screens = Enumerable.Range(0, count).Select(screenCreator).ToArray();
            screens.Foreach(Children.Add);
        }

        protected override void OnLoad()
        {
            animationService = Environment.Services.GetService<IAnimationService>();
            base.OnLoad();
        }

        #endregion

        #region Methods

        protected override void OnUpdate(GameTime gameTime)
        {
            base.OnUpdate(gameTime);

            var viewport = Screen.Renderer.GraphicsDevice.Viewport;
            // A viewport resize triggers a new measure, and the cached size is refreshed there.
            if (viewport.Width != screenWidth || viewport.Height != screenHeight)
            {
                InvalidateMeasure();
            }
        }

        protected override Vector2 OnMeasure(Vector2 availableSize)
        {
            var viewport = Screen.Renderer.GraphicsDevice.Viewport;
            if (viewport.Width != screenWidth || viewport.Height != screenHeight)
            {
                screenWidth = viewport.Width;
                screenHeight = viewport.Height;
            }

            foreach (UIControl screen in Children)
            {
                screen.Measure(availableSize);
            }

            // The desired size is all screens laid end to end: 3 screens on a 1280×720 viewport
            // give 3840×720.
            return new Vector2(screenWidth * Count, screenHeight);
        }

        protected override void OnArrange(Vector2 position, Vector2 size)
        {
            for (Int32 s = 0; s < screens.Length; s++)
            {
                var screen = screens[s];
                // At scroll position 1.5 and width 1280, screen 0 sits at −1920, screen 1 at −640
                // and screen 2 at 640.
                Arrange(screen,
                    new Vector2((s - scrollPosition) * screenWidth, 0),
                    new Vector2(screenWidth, screenHeight));
            }
        }

        public void MoveLeft(TimeSpan? duration = null)
        {
            Move(-1, duration);
        }

        public void MoveRight(TimeSpan? duration = null)
        {
            Move(1, duration);
        }

        public void Move(Int32 direction, TimeSpan? duration = null)
        {
            // The current position may be mid-animation, so it is rounded before stepping: at 1.4,
            // MoveRight targets 2.
            MoveTo((Int32)Math.Round(scrollPosition + direction), duration);
        }

        public void MoveTo(Int32 position, TimeSpan? duration = null)
        {
            // A request for the current target is ignored, so an animation already in progress is
            // not restarted.
            if (currentAnimationTarget == position) return;

            var actualDuration = duration ?? TimeSpan.FromSeconds(0.5);
            // Animates ScrollPosition to the target with a quadratic ease-out, over the given
            // duration or half a second by default.
            animationService.StartAnimation(new SingleTargetAnimation(position, (Single)actualDuration.TotalSeconds, new QuadraticEase(EasingMode.EaseOut)), scrollPositionAnimationProperty, new SnapshotAndReplace());
            // The active flag moves from the previous screen to the target before both indexes are
            // updated.
            screens[currentActiveScreen].Properties.Get<Boolean>(IsVirtualActivePropertyMeta).Value = false;
            screens[position].Properties.Get<Boolean>(IsVirtualActivePropertyMeta).Value = true;
            currentAnimationTarget = position;
            currentActiveScreen = position;
        }

        public void Show(UIControl control, TimeSpan? duration = null)
        {
            // Picks the first screen whose own tree contains the control, and throws if none does.
            var screen = screens.FirstOrDefault(s => s.GetSelfAndDescendants().Contains(control));
            if (screen == null) throw new ArgumentException("None of the screens contain the specified control.");

            var actualDuration = TimeSpan.FromSeconds(0.5);
            var oldScreenIndex = currentActiveScreen;
            int screenIndex = Array.IndexOf(screens, screen);

            // A move to another screen uses the given duration, or half a second, for both the
            // slide and the fades. If that screen is already the target, only the fades run,
            // defaulting to 0.2 seconds.
            if (currentAnimationTarget != screenIndex)
            {
                actualDuration = duration ?? TimeSpan.FromSeconds(0.5);
                MoveTo(screenIndex, actualDuration);
            }
            else
            {
                actualDuration = duration ?? TimeSpan.FromSeconds(0.2f);
            }

            control.FadeIn((Single)actualDuration.TotalSeconds, new QuadraticEase(EasingMode.EaseIn)).UpdateAndApply();
            // oldScreenIndex was captured before MoveTo, so the children of the screen being left
            // fade out. When staying on the same screen, its other children fade out instead.
            var oldScreen = screens[oldScreenIndex];
            foreach (UIControl child in oldScreen.Children)
            {
                if(child != control)
                   child.FadeOut((Single)actualDuration.TotalSeconds, new QuadraticEase(EasingMode.EaseOut));
            }
            

            control.Screen.FocusManager.Focus(control);
        }

        /// <summary>
        /// Makes only initialVisibleControl opaque across all screens and marks its screen active.
        /// The scroll position snaps there through the field, without animation or an arrange
        /// request. If no child matches, the active index keeps its prior value.
        /// </summary>
        public void Prepare(UIControl initialVisibleControl)
        {
            foreach (var screen in screens)
            {
                foreach (UIControl child in screen.Children)
                {
                    child.Opacity = (child == initialVisibleControl)? 1.0f : 0.0f;
                    if (child == initialVisibleControl)
                    {
                        screen.Properties.Get<Boolean>(IsVirtualActivePropertyMeta).Value = true;
                        currentActiveScreen = Array.IndexOf(screens, screen);
                    }
                }
                
            }
            scrollPosition = currentAnimationTarget = currentActiveScreen;
        }

        #endregion

        #region Fields

        private readonly UIControl[] screens;

        private Int32 screenWidth;
        private Int32 screenHeight;
        private Single scrollPosition;

        private IAnimationService animationService;
        private readonly DelegateAnimationProperty<Single> scrollPositionAnimationProperty;

        /// <summary>
        /// MinValue means no target yet, so the first MoveTo goes ahead for any index.
        /// </summary>
        private Int32 currentAnimationTarget = Int32.MinValue;
        /// <summary>
        /// Screen 1 is active until Prepare or MoveTo changes it.
        /// </summary>
        private Int32 currentActiveScreen = 1;

        #endregion
    }
}
