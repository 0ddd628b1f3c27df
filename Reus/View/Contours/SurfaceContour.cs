/*
 * Holds a closed ring of quadratic edges with one precomputed unit direction per edge, and maps
 * wrapped indices and relative positions onto those edges. Adjacent edges share an anchor point,
 * so writing one edge's Start or End also changes its neighbour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Reus.Model;

namespace Reus.View.Contours
{
    public class SurfaceContour : IEnumerable<SurfaceContourEdge>
    {
        private readonly SurfaceContourEdge[] edges;
        /// <summary>
        /// Unit vectors at angle (i + 0.5)·2π/n; with n = 4 they point at 45°, 135°, 225° and 315°.
        /// </summary>
        private readonly Vector2[] controlDirections;


        public Vector2[] CachedControlDirections
        {
            get { return controlDirections; }
        }

        public SurfaceContour(int edgeCount)
        {
            edges = new SurfaceContourEdge[edgeCount];
            for (int i = 0; i < edges.Length; ++i) {
                edges[i] = new SurfaceContourEdge(i);
                if (i > 0) {
                    edges[i].Previous = edges[i - 1];
                    edges[i - 1].Next = edges[i];
                }
            }
            // Closes the ring. edgeCount must be at least 1, because with 0 the index edges.Length
            // − 1 is −1 and throws.
            edges[edges.Length - 1].Next = edges[0];
            edges[0].Previous = edges[edges.Length - 1];


            float angleDelta = MathHelper.TwoPi / edgeCount;
            float angle = angleDelta * 0.5f;
            controlDirections = new Vector2[edgeCount];
            for (int i = 0; i < controlDirections.Length; ++i) {
                controlDirections[i] = new Vector2((float)Math.Cos(angle), (float)Math.Sin(angle));
                angle += angleDelta;
            }
        }

        public IEnumerator<SurfaceContourEdge> GetEnumerator()
        {
            return ((IEnumerable<SurfaceContourEdge>)edges).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public SurfaceContourEdge this[int index]
        {
            get
            {
                int count = edges.Length;
                if (index < 0) {
                    // Maps negative indices into range; with 5 edges, −7 becomes (5 − 2) % 5 = 3,
                    // and the modulo below maps 12 to 2.
                    index = (count - ((-index) % count)) % count;
                }
                return this.edges[index % count];
            }
        }

        public int Length
        {
            get { return edges.Length; }
        }

        public event EventHandler<EventArgs> Changed;

        public void OnChanged(EventArgs e)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var evt = Changed;
            if (evt != null) {
                evt(this, e);
            }
        }

        public Vector2 Evaluate(float relativePosition)
        {
            // A relative position of 1 spans the whole ring, and the added 1 keeps inputs from −1
            // upward non-negative. With 8 edges, 0.3 gives position 10.4, edge 2 and t = 0.4.
            float position = (1 + relativePosition) * edges.Length;
            int index = (int)Math.Floor(position) % edges.Length;
            float t = (float)(position - Math.Truncate(position));
            return edges[index].Evaluate(t);
        }

        public Vector2 EvaluateTangent(float relativePosition)
        {
            float position = ((1 + relativePosition) * edges.Length) % edges.Length;
            int index = (int)Math.Floor(position);
            float t = position - index;
            return edges[index].EvaluateTangent(t);
        }
    }
}
