/*
 * Represents one segment of a closed quadratic contour. It stores its own control and end points
 * and takes its start point from the previous edge's end, so neighbouring segments always meet.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Reus.Model;

namespace Reus.View.Contours
{
    public class SurfaceContourEdge
    {
        private readonly int index;
        private bool isConvex;
        private bool convexityValid;
        private Vector2 control;
        private Vector2 end;
        private List<Patch> patches;

        public void AddPatch(Patch patch)
        {
            patches.Add(patch);
        }

        public void RemovePatch(Patch patch)
        {
            patches.Remove(patch);
        }

        public void ClearPatchList()
        {
            patches.Clear();
        }

        public bool Dirty { get; set; }

        /// <summary>
        /// Set by SurfaceContour when it links the ring; Start, End and IsConvex go through these
        /// links, so an unlinked edge throws on use.
        /// </summary>
        public SurfaceContourEdge Next { get; internal set; }

        public SurfaceContourEdge Previous { get; internal set; }

        public Vector2 Control
        {
            get { return control; }
            set
            {
                control = value;
                convexityValid = false;
                this.Dirty = true;
            }
        }
        public Vector2 End
        {
            get { return end; }
            set
            {
                end = value;
                convexityValid = false;
                // This edge's End is the next edge's Start, so the neighbour's convexity has to be
                // recomputed as well.
                this.Next.convexityValid = false;
                this.Dirty = true;
            }
        }

        public Vector2 Start
        {
            get { return Previous.End; }
            set
            {
                // Writes the previous edge's End, which also marks that edge dirty and invalidates
                // this edge's convexity.
                Previous.End = value;
                this.Dirty = true;
            }
        }

        public bool IsConvex
        {
            get
            {
                if (!convexityValid) {
                    Vector2 v1 = this.Control - this.Start;
                    Vector2 v2 = this.End - this.Control;

                    // 2D cross product of the two control legs; a non-negative result means a left
                    // turn or a straight line. For example, Start (0,0), Control (1,0) and End
                    // (1,1) give 1 and count as convex.
                    isConvex = (v1.X * v2.Y - v1.Y * v2.X) >= 0f;
                }
                return isConvex;
            }
        }

        public int Index
        {
            get { return index; }
        }

        public SurfaceContourEdge(int index)
        {
            this.index = index;
            patches = new List<Patch>();
        }

        public Vector2 Evaluate(float position)
        {
            return QuadraticCurve.Evaluate(this.Start, this.Control, this.End, position);
        }

        public Vector2 EvaluateTangent(float position)
        {
            return QuadraticCurve.EvaluateTangent(this.Start, this.Control, this.End, position);
        }
    }
}
