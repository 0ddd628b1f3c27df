/*
 * Animates a button's render scale toward a size chosen by its state, and raises the click once a
 * press animation has finished. A left press sets Pressing, and each update moves the scale toward
 * MinimizeScale, toward MaximizeScale while hovered, or toward 1 otherwise. When the pressed size
 * is within one step, the state falls back to hover or default and OnLeftClick fires.
 */
using System;
using QuaviBex.Game;
using QuaviBex.Input;
using Microsoft.Xna.Framework;
using QuaviBex.UI.Controls;

namespace Reus.View.UI
{
    public class ScaleButton : ButtonBase
    {
        public static readonly GamePropertyMetadata<float> MaximizeScalePropertyMeta = GamePropertyDatabase.CreateProperty<float>("MaximizeScale", "Behavior", "", 1.2f);

        public static readonly GamePropertyMetadata<float> MinimizeScalePropertyMeta = GamePropertyDatabase.CreateProperty<float>("MinimizeScale", "Behavior", "", 1f);

        public static readonly GamePropertyMetadata<float> MaximizeSpeedPropertyMeta = GamePropertyDatabase.CreateProperty<float>("MaximizeSpeed", "Behavior", "", 3.0f);

        public static readonly GamePropertyMetadata<float> MinimizeSpeedPropertyMeta = GamePropertyDatabase.CreateProperty<float>("MinimizeSpeed", "Behavior", "", 9.0f);

        public float MaximizeScale
        {
            get { return GetValue(MaximizeScalePropertyMeta); }
            set { SetValue(MaximizeScalePropertyMeta, value); }
        }

        public float MinimizeScale
        {
            get { return GetValue(MinimizeScalePropertyMeta); }
            set { SetValue(MinimizeScalePropertyMeta, value); }
        }

        public float MaximizeSpeed
        {
            get { return GetValue(MaximizeSpeedPropertyMeta); }
            set { SetValue(MaximizeSpeedPropertyMeta, value); }
        }

        public float MinimizationSpeed
        {
            get { return GetValue(MinimizeSpeedPropertyMeta); }
            set { SetValue(MinimizeSpeedPropertyMeta, value); }
        }

        public ScaleButton()
        {
            Style = "ScaleButton";
            // Centers the transform origin so the button grows and shrinks around its middle.
            OverrideDefaultValue(typeof(ScaleButton), RenderTransformOriginPropertyMeta, new Vector2(0.5f));
        }

        private State state;
        private enum State
        {
            Default,
            Pressing,
            MouseOver
        }

        protected override bool OnMousePressed(MouseButtons button, bool isDoubleClick)
        {
            // Ignored while already Pressing, so a repeated press cannot restart the animation;
            // other presses return false without calling the base handler.
            if (button == MouseButtons.Left && ActualIsVisible && ActualIsEnabled && state != State.Pressing)
            {
                state = State.Pressing;
                return true;
            }
            return false;
        }

        protected override void OnUpdate(GameTime gameTime)
        {
            // Hover is tracked only outside Pressing; a press is left alone until its animation
            // completes.
            if (state == State.MouseOver && !IsMouseOver)
                state = State.Default;

            else if (state == State.Default && IsMouseOver)
                state = State.MouseOver;

            float targetScale;
            // Only X is read because every change below adds the same amount to X and Y.
            float curScale = RenderScale.X;
            switch (state)
            {
                case State.Default:
                    targetScale = 1;
                    break;
                case State.Pressing:
                    targetScale = MinimizeScale;
                    break;
                case State.MouseOver:
                    targetScale = MaximizeScale;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            float diff = targetScale - curScale;
            // Shrinking, or no change, uses MinimizationSpeed; growing uses MaximizeSpeed.
            float speed = diff <= 0 ? MinimizationSpeed : MaximizeSpeed;
            float inc = (float)(speed * gameTime.ElapsedGameTime.TotalSeconds);

            // if the state is changing and the distance is less than covered in one update -> change the state
            if (state == State.Pressing && Math.Abs(diff) <= Math.Abs(inc))
            {
                // Example at 60 updates per second with defaults: a speed of 9 gives a step of
                // 0.15, so from 1.2 the scale goes to 1.05; the remaining 0.05 then fits in one
                // step, the click fires, and that update still lands on 1.0.
                state = IsMouseOver ? State.MouseOver : State.Default;
                OnLeftClick();
            }

            // Clamps the step to the remaining distance so the scale never overshoots; Math.Sign
            // gives 0 once the target is reached.
            inc = Math.Sign(diff) * Math.Min(inc, Math.Abs(diff));
            RenderScale += new Vector2(inc);
            base.OnUpdate(gameTime);
        }
    }
}
