/*
 * Turns patch elevations into the main planet outline: a closed ring of quadratic edges, one per
 * patch, whose control points sit at sea level plus scaled elevation along fixed radial
 * directions. ValidateContour is the entry point. When an elevation or the settings have changed,
 * it rebuilds the elevation cache, the outline and the underground layers in that order. It then
 * always lets the background contours check themselves. The background and underground objects
 * read this outline, so they are created after it and refreshed after it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.Model;
using Reus.Settings.Model;
using Reus.Settings.View;
using QuaviBex.Content;

namespace Reus.View.Contours
{
    public class PlanetContours
    {
        private readonly Surface surface;
        private PlanetContourSettings settings;
        private readonly float[] elevations;
        /// <summary>
        /// Set by elevation changes and by settings assignment; cleared only after a full rebuild
        /// in ValidateContour.
        /// </summary>
        private bool contourChanged;

        #region Constants
        /// <summary>
        /// Converts model elevation into contour units, so elevation 10 becomes 65 units above sea
        /// level; the underground depth formulas use the same factor.
        /// </summary>
        public static float ElevationFactor = 6.5f;
        #endregion

        public SurfaceContour Contour { get; private set; }

        public Surface ModelSurface
        {
            get { return surface; }
        }

        public PlanetContourSettings Settings
        {
            get { return settings; }
            set
            {
                settings = value;
                contourChanged = true;
            }
        }

        public BackgroundContours Background { get; private set; }

        internal float[] Elevations
        {
            get { return elevations; }
        }

        public UndergroundSurface Underground { get; private set; }

        public float[] VisualElevations
        {
            get { return elevations; }
        }

        public PlanetContours(Surface surface, ReferencedContentManager contentManager)
        {
            this.surface = surface;
            elevations = new float[surface.Count];

            this.Settings = settings;
            contourChanged = true;
            Settings = contentManager.Load<PlanetContourSettings>("Settings/View/Contour");
            // Created before Background and Underground, which take this contour or read its
            // length in their constructors.
            Contour = new SurfaceContour(surface.Count);
            Background = new BackgroundContours(Contour, contentManager, surface);
            Underground = new UndergroundSurface(this);
            foreach (Patch patch in surface) {
                patch.PropertyChanged[PatchProperties.Elevation] += OnPatchChanged;
            }
        }

        private void OnPatchChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
        {
            this.contourChanged = true;
        }

        public void ValidateContour()
        {
            if (contourChanged) {
                UpdateElevations();
                UpdateContour();
                Underground.UpdateUndergroundContours();
                contourChanged = false;
            }
            Background.ValidateContour();
        }

        private void UpdateElevations()
        {
            // Each iteration writes only its own slot, so the patches can be converted in
            // parallel.
            Parallel.For(0, surface.Count, i =>
                                               {
                                                   var patch = surface.GetPatchUnsafe(i);
                                                   var elevation = patch.Elevation;

                                                   elevations[i] = (elevation) * ElevationFactor;
                                               });
        }

        private void UpdateContour()
        {
            for (int i = 0; i < Contour.Length; ++i) {
                SurfaceContourEdge edge = Contour[i];
                float height = surface.Planet.SeaLevel + elevations[i];
                edge.Control = Contour.CachedControlDirections[i] * height;
                // Edge 0 is skipped here because its previous edge is the last one, whose control
                // is not yet set in this pass; it is handled after the loop.
                if (i > 0) {
                edge.Start = (edge.Previous.Control + edge.Control) * 0.5f;
            }
            }
            Contour[0].Start = (Contour[0].Previous.Control + Contour[0].Control) * 0.5f;

            var oceans = surface.Planet.GetAllOceans();
            // Ocean shore anchors are adjusted unless there is exactly one ocean whose start and
            // end index are the same.
            if (oceans.Count != 1 || oceans[0].Start.Index != oceans[0].End.Index)
            {

            foreach (var ocean in oceans) {
                // Rescales the anchor at each ocean's first and last edge onto the sea-level
                // circle; for example, an anchor of length 110 with SeaLevel 100 is multiplied by
                // 100/110.
                Contour[ocean.Start.Index].Start *= surface.Planet.SeaLevel / Contour[ocean.Start.Index].Start.Length();
                Contour[ocean.End.Index].End *= surface.Planet.SeaLevel / Contour[ocean.End.Index].End.Length();
            }            
            }

            Parallel.For(0, Contour.Length, i =>
                                            {
                                                var patch = surface[i];
                                                SurfaceContourEdge edge = Contour[i];
                                                // On land-to-land joints the shared end anchor is
                                                // nudged 0.1% outward when the edge is convex and
                                                // 0.1% inward otherwise, so an anchor at radius 200
                                                // moves to 200.2 or 199.8.
                                                if (patch.Type != PatchType.Ocean && patch.Next.Type != PatchType.Ocean) {
                                                    edge.End *= !edge.IsConvex ? .999f : 1.001f;
                                                }
                                            });
            Contour.OnChanged(EventArgs.Empty);
        }
    }
}
