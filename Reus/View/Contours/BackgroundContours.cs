/*
 * Builds two decorative contours that sit behind the gameplay contour. Each follows it edge by
 * edge, plus a per-index sine-wave offset along the edge's radial direction. The gameplay contour
 * is only read here, so ValidateContour gives current results only after that contour has been
 * updated. Any patch elevation change or new settings marks the result stale, and ValidateContour
 * then rebuilds both contours in full and raises their Changed events; while nothing has changed
 * it returns at once. Edges next to ocean use sea level as their base radius instead of the
 * gameplay control point.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Model;
using Reus.Settings.Model;
using Reus.Settings.View;
using QuaviBex.Content;

namespace Reus.View.Contours
{
    public class BackgroundContours
    {
        private readonly SurfaceContour gameplayContour;
        private readonly Surface surface;
        /// <summary>
        /// False after any patch elevation change or settings assignment; only ValidateContour sets
        /// it back to true.
        /// </summary>
        private bool contourIsValid;
        private AssetHandle<BackgroundSettings> settingsHandle;
        private BackgroundSettings settings;

        public SurfaceContour BackBackgroundContour { get; private set; }

        public SurfaceContour BackDropContour { get; private set; }

        public SurfaceContour ContentBackgroundContourAssets { get; private set; }

        public Planet Planet
        {
            get { return surface.Planet; }
        }

        public BackgroundContours(SurfaceContour gameplayContour, ReferencedContentManager contentManager, Surface surface)
        {
            this.surface = surface;
            this.gameplayContour = gameplayContour;
            // Goes through the Settings setter, so the contours start out invalid and are first
            // built on the first ValidateContour call.
            Settings = contentManager.Load<BackgroundSettings>("Settings/View/Background");

            // Both contours get one edge per patch, so edge index, patch index and
            // gameplay-contour index all line up.
            BackBackgroundContour = new SurfaceContour(surface.Count);
            BackDropContour = new SurfaceContour(surface.Count);
            foreach (Patch patch in surface) {
                patch.PropertyChanged[PatchProperties.Elevation] += OnPatchChanged;
            }
        }

        private void OnPatchChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            contourIsValid = false;
        }

        protected BackgroundSettings Settings
        {
            get { return settings; }
            set
            {
                settings = value;
                contourIsValid = false;
            }
        }

        public void ValidateContour()
        {
            if (contourIsValid) {
                return;
            }
            foreach (var edge in BackBackgroundContour) {
                // A patch counts as ocean territory when it or either neighbour is ocean, so the
                // flattening below also covers the two adjoining edges.
                var nearOcean = surface.GetPatchUnsafe(edge.Index).Type == PatchType.Ocean ||
                           surface.GetPatchUnsafe(edge.Previous.Index).Type == PatchType.Ocean ||
                           surface.GetPatchUnsafe(edge.Next.Index).Type == PatchType.Ocean;
                if (nearOcean) {
                    var contr = gameplayContour[edge.Index].Control;
                    // Keeps only the direction, so around ocean patches the wave rides on sea level
                    // instead of the patch elevation.
                    contr.Normalize();
                    contr *= this.Planet.SeaLevel;
                    // The offset is BoostFactor × (sin(i·LargeSinFrequency +
                    // SmallAmplitude·sin(i·SmallSinFrequency)) + VerticalDisplacement) along the
                    // cached unit direction. For example, BoostFactor 10, an inner sine value of
                    // 0.5 and VerticalDisplacement 1 push the control 15 units outward.
                    edge.Control = contr + settings.BoostFactor * (float)(Math.Sin(edge.Index * settings.LargeSinFrequency + settings.SmallAmplitude * Math.Sin(edge.Index * settings.SmallSinFrequency)) + settings.VerticalDisplacement)
                                                * BackBackgroundContour.CachedControlDirections[edge.Index];
                } else {
                    edge.Control = gameplayContour[edge.Index].Control + settings.BoostFactor * (float)(Math.Sin(edge.Index * settings.LargeSinFrequency + settings.SmallAmplitude * Math.Sin(edge.Index * settings.SmallSinFrequency)) + settings.VerticalDisplacement)
                                                            * BackBackgroundContour.CachedControlDirections[edge.Index];
                }
            }
            // Anchors are set in a second pass because each Start is the midpoint of the previous
            // and current controls. In the first pass, the previous edge of edge 0 (the last edge)
            // would still hold its old control.
            foreach (var edge in BackBackgroundContour) {
                edge.Start = (edge.Previous.Control + edge.Control) * 0.5f;
            }
            // Listeners are told only after every control and anchor of this layer is in place.
            BackBackgroundContour.OnChanged(EventArgs.Empty);

            // Same construction using the Content-prefixed settings, giving a second wave layer
            // with its own frequencies, amplitude and offset.
            foreach (var edge in BackDropContour)
            {
                var nearOcean = surface.GetPatchUnsafe(edge.Index).Type == PatchType.Ocean ||
                           surface.GetPatchUnsafe(edge.Previous.Index).Type == PatchType.Ocean ||
                           surface.GetPatchUnsafe(edge.Next.Index).Type == PatchType.Ocean;
                if (nearOcean)
                {
                    var contr = gameplayContour[edge.Index].Control;
                    contr.Normalize();
                    contr *= this.Planet.SeaLevel;
                    edge.Control = contr + settings.ContentBoostFactor * (float) (Math.Sin(edge.Index* settings.ContentLargeSinFrequency + settings.ContentSmallAmplitude * Math.Sin(edge.Index * settings.ContentSmallSinFrequency)) + settings.ContentVerticalDisplacement)
                        * BackBackgroundContour.CachedControlDirections[edge.Index];
                }
                else
                {
                    edge.Control = gameplayContour[edge.Index].Control + settings.ContentBoostFactor * (float)
                                    (Math.Sin(edge.Index * settings.ContentLargeSinFrequency + settings.ContentSmallAmplitude * Math.Sin(edge.Index * settings.ContentSmallSinFrequency)) + settings.ContentVerticalDisplacement)
                                    * BackBackgroundContour.CachedControlDirections[edge.Index];
                }
            }
            foreach (var edge in BackDropContour)
            {
                edge.Start = (edge.Previous.Control + edge.Control) * 0.5f;
            }
            BackDropContour.OnChanged(EventArgs.Empty);

            // Set only at the very end, so a run that throws part-way leaves the flag false and
            // the next call rebuilds both layers again.
            contourIsValid = true;
        }
    }
}
