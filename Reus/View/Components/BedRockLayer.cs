/*
 * Fills the planet's bedrock contour with one flat soil color. It builds a triangle strip that
 * alternates each contour point with the same point scaled almost to the origin, which covers the
 * interior like a fan. The vertices are rebuilt lazily in ValidateTriangleCaches. This happens
 * after the contour changes or after a graphics device reset. The class is its own palette, and
 * that palette always returns a single gradient at index 0.
 */
using System;
using Reus.View.Common.Palettes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Reus.Model;
using Reus.View.Contours;
using Reus.View;
using Reus.View.Common;
using QuaviBex;
using QuaviBex.Game;

namespace Reus.View.Components
{
    public class BedRockLayer : CurvedSoilLayer, IPatchPalette
    {
        private Color color;
        private DynamicVertexBuffer vertexBuffer;
        private DynamicIndexBuffer indexBuffer;
        private bool verticesValid;
        private int numPrimitives;
        private int numVertices;

        public BedRockLayer(PlanetContours contours)
            : base(contours.Underground.BedRock, 3400)
        {
            // Any contour change marks the cached strip stale; it is regenerated on the next
            // ValidateTriangleCaches.
            Contour.Changed += (s, e) => verticesValid = false;
            Palette = this;
            Depth = -10f;
        }

        protected override void LoadContent()
        {
            base.LoadContent();
            // Each edge adds at most 4 vertices (2 for a non-convex control point, 2 for the end).
            // Two more slots hold the closing vertices.
            vertexBuffer = new DynamicVertexBuffer(GraphicsDevice, typeof(PatchVertex), Contour.Length * 4 + 2,
                                                             BufferUsage.WriteOnly);
            // Dynamic buffer contents can be lost on a device reset, so the strip is flagged for
            // regeneration.
            vertexBuffer.GraphicsDevice.DeviceReset += (s, e) => verticesValid = false;
            indexBuffer = new DynamicIndexBuffer(GraphicsDevice, IndexElementSize.SixteenBits, Contour.Length * 6,
                                                           BufferUsage.WriteOnly);
            indexBuffer.GraphicsDevice.DeviceReset += (s, e) => verticesValid = false;

            // Soil shade 2 becomes the single gradient returned by Gradients.
            color = GameColor.Get(ColorIndex.Soil, 2);
        }

        protected override void OnUnload()
        {
            base.OnUnload();
        }

        private void SetInteriorColorFromPalette(object sender, EventArgs eventArgs)
        {
            color = GameColor.Get(ColorIndex.Soil, 2);
            verticesValid = false;
        }

        protected override void ValidateTriangleCaches()
        {
            base.ValidateTriangleCaches();
            // Triangles are generated at most once per invalidation, after the base class has
            // validated its own caches.
            if (!verticesValid)
            {
                GenerateTriangles(0f);
                verticesValid = true;
            }
        }

        #region Triangle Generation

        protected override void OnRenderInterior()
        {
            GraphicsDevice device = GraphicsDevice;
            device.SetVertexBuffer(vertexBuffer);
            device.Indices = indexBuffer;
            // A strip of N vertices forms N - 2 triangles; only the vertices written by
            // GenerateTriangles are drawn, not the whole buffer.
            device.DrawPrimitives(PrimitiveType.TriangleStrip, 0, numVertices - 2);
            device.Indices = null;
            device.SetVertexBuffer(null);
        }

        private void GenerateTriangles(float depth)
        {
            var vertices = new PatchVertex[vertexBuffer.VertexCount];
            int vertexCount = 0;
            var gradientIndex = new GradientIndex(0);

            for (int i = 0; i < Contour.Length; ++i)
            {
                var edge = Contour[i];

                // A non-convex edge also adds its control point, so the fill follows the curve
                // instead of cutting straight across it.
                if (!edge.IsConvex)
                {
                    vertices[vertexCount++] = new PatchVertex(new Vector3(edge.Control, 0f), gradientIndex);
                    // Scaling by 0.0001 pulls the point almost onto the origin, so each strip
                    // triangle spans from the contour to the center.
                    vertices[vertexCount++] = new PatchVertex(new Vector3(edge.Control * 0.0001f, 0f), gradientIndex);
                }

                vertices[vertexCount++] = new PatchVertex(new Vector3(edge.End, 0f), gradientIndex);
                vertices[vertexCount++] = new PatchVertex(new Vector3(edge.End * 0.0001f, 0f), gradientIndex);
            }

            // Closing
            vertices[vertexCount++] = vertices[0];
            // Repeating the first two vertices closes the strip back onto its start. With 3 convex
            // edges that makes 6 + 2 = 8 vertices and 6 triangles.
            vertices[vertexCount++] = vertices[1];

            vertexBuffer.SetData(vertices);
            numVertices = vertexCount;
        }

        #endregion

        #region IPatchPalette Members

        /// <summary>
        /// A new one-element array is built on every read, from the color set in LoadContent.
        /// </summary>
        public ColorGradient[] Gradients
        {
            get
            {
                return new[]
                {
                    new ColorGradient(color),
                };
            }
        }

        public GradientIndex GetGradientIndex(Patch patch)
        {
            return new GradientIndex(0);
        }

        /// <summary>
        /// Empty, because no patch property changes this layer's color.
        /// </summary>
        public PatchProperties[] ColorChangingProperties
        {
            get { return new PatchProperties[]
            {
            };
            }
        }

        public float GetGradientOffset(Planet planet)
        {
            return 0f;
        }

        public float GradientHeight
        {
            get { return 0f; }
        }

        #endregion
    }
}
