/*
 * Derives three layered underground outlines (humus, top soil and bed rock) from patch elevations.
 * Each is a ring with one edge per patch, laid out like the planet contour.
 * UpdateUndergroundContours first computes a depth per patch for every layer, then turns each
 * depth into control and anchor points at sea level plus depth along the cached directions. The
 * owning PlanetContours calls it after rebuilding its own outline. The depths are read straight
 * from the model patches, not from the planet's scaled elevation cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Settings.View;
using QuaviBex.MathHelpers;

namespace Reus.View.Contours
{
    public class UndergroundSurface
    {
        private PlanetContours contours;
        /// <summary>
        /// Per-patch depths relative to sea level, indexed like the patches; negative values lie
        /// below sea level.
        /// </summary>
        private float[] bedRockDepth;
        private float[] topSoilDepth;
        private float[] humusDepth;

        public SurfaceContour BedRock { get; private set; }

        public SurfaceContour TopSoil { get; private set; }

        public SurfaceContour Humus { get; private set; }

        protected PlanetContourSettings Settings
        {
            get { return contours.Settings; }
        }

        public UndergroundSurface(PlanetContours contours)
        {
            this.contours = contours;
            // Each layer gets the planet contour's edge count, which equals the patch count, so
            // the depth loops below can index every array by patch index.
            BedRock = new SurfaceContour(contours.Contour.Length);
            TopSoil = new SurfaceContour(contours.Contour.Length);
            Humus = new SurfaceContour(contours.Contour.Length);

            bedRockDepth = new float[BedRock.Length];
            topSoilDepth = new float[TopSoil.Length];
            humusDepth = new float[Humus.Length];
        }

        internal void UpdateUndergroundContours()
        {
            UpdateDepths();
            UpdateContours();
        }

        private void UpdateDepths()
        {
            for (int i = 0; i < contours.ModelSurface.Count; ++i) {
                var patch = contours.ModelSurface.GetPatchUnsafe(i);
                float elevation = patch.Elevation;
                // Slope term: the absolute height difference between the patch's two neighbours.
                float elevationDelta = Math.Abs(patch.Previous.Elevation - patch.Next.Elevation);

                // Example: elevation 20 with neighbours 18 and 24 gives (19 − 0.6)·6.5 − 32 =
                // 87.6.
                humusDepth[i] = (elevation * 0.95f - elevationDelta * 0.1f) * PlanetContours.ElevationFactor - 32f;
            }
            for (int i = 0; i < this.contours.ModelSurface.Count; ++i) {
                // Top soil follows humus 4 to 8 units lower, with a fixed sine wobble over the
                // patch index.
                topSoilDepth[i] = (float)(humusDepth[i] - 6f + Math.Sin(i * 3f) * 2f);
            }
            for (int i = 0; i < this.contours.ModelSurface.Count; ++i) {
                float max = 0;
                // Blends the humus depths of this patch and two neighbours on each side, wrapping
                // around the ring. Positive terms are damped by 0.8 and negative ones amplified by
                // 1.5.
                for (int j = -2; j <= 2; ++j)
                {
                    float it = (float) (humusDepth[(i + j + this.contours.ModelSurface.Count)%this.contours.ModelSurface.Count] - 40 + Math.Sin(i / 2f) * 6);
                    max += it > 0 ? it*.8f : it * 1.5f;
                }
                // Five terms of 10 each give 5·8 = 40, so the bed rock depth is 40/6 ≈ 6.67.
                bedRockDepth[i] = max / 6;
            }
        }

        private void UpdateHumusDepths(float[] upperElevations, float[] lowerElevations, ContourLayerSettings settings, SurfaceContour soil)
        {
            float bottomToSurfaceRatio = (float)upperElevations.Length / lowerElevations.Length;
            float deviation = settings.StandardDeviation;
            var kernelWeights = Enumerable.Range(0, (int) Math.Ceiling(bottomToSurfaceRatio*(settings.KernelWidth) * 2 + 1)).Select(i => Gaussian.Evaluate(i, deviation)).ToArray();
            Parallel.For(0, lowerElevations.Length, i =>
                                                    {
                                                        var corner = soil[i];
                                                        int startIndex = (int)Math.Floor(i * bottomToSurfaceRatio);
                                                        int endIndex = (int)Math.Ceiling((i + 1) * bottomToSurfaceRatio);

                                                        int indicesToAdd = (int) Math.Ceiling(settings.KernelWidth*bottomToSurfaceRatio);
                                                        startIndex -= indicesToAdd;
                                                        endIndex += indicesToAdd;

                                                        var middle = (int)Math.Floor((endIndex + startIndex)*.5f);


                                                        float totalDepth = 0;
                                                        float totalWeight = 0;

                                                        float maximum = float.MaxValue;
                                                        var currentIndex = startIndex;
                                                        foreach(var j in SurfaceIterator(startIndex, endIndex, upperElevations.Length)) {
                                                            var elevation = upperElevations[j];
                                                            if(elevation < maximum) {
                                                                maximum = elevation;
                                                            }
                                                            if(elevation > 0) {
                                                                elevation *= .5f;
                                                            }
                                                            var distance = Math.Abs(middle - currentIndex++);
                                                            elevation *= kernelWeights[distance];
                                                            totalWeight += kernelWeights[distance];
                                                            totalDepth += elevation;
                                                        }

                                                        totalDepth /= totalWeight;

                                                        if(maximum < 0) {
                                                            maximum = 0;
                                                        }
                                                        lowerElevations[i] = Math.Min(maximum - settings.MinDistance, totalDepth - (totalDepth < 0 ? settings.SeaDistance : settings.SurfaceDistance));
                                                    });
        }

        /// <summary>
        /// Yields start to end inclusive, wrapped into 0 to length − 1; start −2, end 2 and length
        /// 10 yield 8, 9, 0, 1, 2. start must be at least −length for the results to stay
        /// non-negative.
        /// </summary>
        public static IEnumerable<int> SurfaceIterator(int start, int end, int length)
        {
            for (int i = start; i <= end; ++i) {
                yield return (i + length) % length;
            }
        }

        private void UpdateContours()
        {
            // The three layers do not depend on each other, and each raises its own Changed event
            // once rebuilt.
            UpdateContour(Humus, humusDepth);
            UpdateContour(TopSoil, topSoilDepth);
            UpdateContour(BedRock, bedRockDepth);
        }

        private void UpdateContour(SurfaceContour contour, float[] depths)
        {
            for (int i = 0; i < contour.Length; ++i) {
                var edge = contour[i];
                float height = contours.ModelSurface.Planet.SeaLevel + depths[i];
                edge.Control = contour.CachedControlDirections[i] * height;
                // Same midpoint scheme as the planet contour: edge 0's anchor waits until the last
                // edge's control is set.
                if (i > 0) {
                edge.Start = (edge.Previous.Control + edge.Control) * 0.5f;
            }
            }
            contour[0].Start = (contour[0].Previous.Control + contour[0].Control) * 0.5f;
            contour.OnChanged(EventArgs.Empty);
        }
    }
}
