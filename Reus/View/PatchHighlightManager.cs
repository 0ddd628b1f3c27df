/*
 * Tracks a highlight color for every patch of a planet surface and animates it as highlight flags
 * are switched on and off. Each patch keeps a bit mask of active flags, and the highest set bit
 * picks the color. SetPatchFlag starts a fade through the animation service only when that
 * dominant flag changes or the mask empties. Animations write back through the indexer, which
 * stores the color and raises HighlightChanged with the patch index whenever the stored value
 * actually changes.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.Model;
using QuaviBex.Animation;
using QuaviBex.Animation.Easing;
using QuaviBex.Animation.Transitions;

namespace Reus.View
{
    internal class PatchHighlightManager
    {
        /// <summary>
        /// Multiplying the whole vector scales alpha along with RGB, giving premultiplied colors;
        /// here alpha is 0.45.
        /// </summary>
        public static readonly Color HoverHighlight = new Color(new Vector4(239.0f / 255.0f, 247.0f / 255.0f, 153.0f / 255.0f, 1f) * .45f);        
        public static readonly Color DefaultHighlight = new Color(new Vector4(239.0f / 255.0f, 247.0f / 255.0f, 153.0f / 255.0f, 1f) * .55f);
        public static readonly Color CityHighlight = new Color(new Vector4(0.2f, 0.2f, 1.0f, 1f) * 0.45f);
        
        readonly IAnimationService animationService;

        Color[] patchHighlights;
        int[] patchStates;
        readonly DelegateAnimationProperty<Color>[] patchAnimations;

        public PatchHighlightManager(Model.Planet model, IAnimationService animationService)
        {
            this.animationService = animationService;
            
            patchHighlights = new Color[model.Surface.Count];
            // All three arrays are indexed by patch index and sized to the surface at
            // construction.
            patchAnimations = new DelegateAnimationProperty<Color>[model.Surface.Count];
            patchStates = new int[model.Surface.Count];

            for (int i = 0; i < patchAnimations.Length; i++)
            {
                // Copied so each closure keeps its own index, since the for loop variable is
                // shared across iterations.
                int idx = i;
                patchAnimations[i] = new DelegateAnimationProperty<Color>(() => this[idx], val => this[idx] = val);
                patchStates[i] = 0;
            }
        }

        public event EventHandler<HighlightChangedEventArgs> HighlightChanged;

        public Color this[int idx]
        {
            get { return patchHighlights[idx]; }
            private set
            {
                if (patchHighlights[idx] != value)
                {
                    patchHighlights[idx] = value;
                    OnHighlightChanged(new HighlightChangedEventArgs(idx));
                }
            }
        }

        public void SetPatchFlag(Patch patch, PatchHighlightFlag state, bool enable = true)
        {
            int currentState = patchStates[patch.Index];
            // Sets or clears the given flag bits; a call that leaves the mask unchanged returns
            // without animating.
            int newState = enable ? (currentState | (int)state) : (currentState & ~(int)state);

            if (newState == currentState)
                return;
            patchStates[patch.Index] = newState;

            // Clearing the last flag fades out over 0.5 seconds, instead of the 0.1 seconds used
            // when fading to a new color.
            if (newState == 0)
            {
                FadeTo(patch.Index, Color.Transparent, 0.5f, new QuarticEase(EasingMode.EaseOut));
                return;
            }

            // HiBit(0) would return 1, so an empty old mask is mapped to 0 here, which makes any
            // newly set flag count as a change.
            int oldHigher = currentState == 0 ? 0 : HiBit(currentState);
            int newHigher = HiBit(newState);
            // Setting or clearing a lower flag while a higher one stays set keeps the current
            // color.
            if (oldHigher == newHigher)
                return;

            Color newHighlight = GetHighlightColor(patch, (PatchHighlightFlag)newHigher);

            FadeTo(patch.Index, newHighlight, 0.1f, new QuarticEase(EasingMode.EaseIn));
        }

        static Color GetHighlightColor(Patch patch, PatchHighlightFlag flag)
        {
            switch (flag)
            {
                case PatchHighlightFlag.Hover:
                    return HoverHighlight;
                case PatchHighlightFlag.CityHighlight:
                    return CityHighlight;
                case PatchHighlightFlag.Selected:
                    return DefaultHighlight;
                default:
                    // Any flag other than the three handled here, including combined values,
                    // throws.
                    throw new ArgumentOutOfRangeException();
            }
        }


        public IAnimatableProperty<Color> GetAnimatableHighlight(int index)
        {
            return patchAnimations[index];
        }

        public IAnimatableProperty<Color> GetAnimatableHighlight(Patch patch)
        {
            return GetAnimatableHighlight(patch.Index);
        }

        protected void FadeTo(int idx, Color color, float time = 0.1f, IEasingFunction ease = null)
        {
            animationService.StartAnimation(new ColorTargetAnimation(color, time, ease), GetAnimatableHighlight(idx), new SnapshotAndReplace());
        }

        protected void FadeTo(Patch patch, Color color, float time = 0.1f)
        {
            FadeTo(patch.Index, color, time, null);
        }

        void OnHighlightChanged(HighlightChangedEventArgs e)
        {
            EventHandler<HighlightChangedEventArgs> handler = HighlightChanged;
            if (handler != null) handler(this, e);
        }

        /// <summary>
        /// Returns the value of the highest set bit: 6 (binary 110) shifts to 3, then 1, then 0, so
        /// n = 2 and the result is 4.
        /// </summary>
        int HiBit(int x)
        {
            int n = 0;
            while ((x >>= 1) != 0) n++;
            return 1 << n;
        }
    }

    class HighlightChangedEventArgs : EventArgs
    {
        public HighlightChangedEventArgs(int patchIndex)
        {
            PatchIndex = patchIndex;
        }

        public int PatchIndex { get; private set; }
    }
}
