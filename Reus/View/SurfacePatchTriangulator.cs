using System;
using System.Linq;
using Reus.View.Common.Palettes;
using Reus.Model;
using Reus.Settings;
using Reus.View.Contours;
using Microsoft.Xna.Framework;

namespace Reus.View
{
    /// <summary>
    /// Triangulates
    /// </summary>
    class SurfacePatchTriangulator : PatchTriangulator
    {
        public float Depth { get; set; }

        /// <summary>
        /// Amount of times the end of the surface should be scaled in order to look realistic.
        /// </summary>
        public const float ConnectingLengthScale = 0.95f;

        /// <summary>
        /// Constructs a new SurfacePatchTriangulator class with associated values.
        /// </summary>
        /// <param name="surface">The surface with all patches to triangulate.</param>
        public SurfacePatchTriangulator( Surface surface )
        {
            // Each patch covers an equal fraction of the contour parameter. For example, with 100
            // patches the step is 0.01 and each half step is 0.005.
            relativeIdxStep = 1f / surface.Count;
            halfRelativeIdxStep = relativeIdxStep * .5f;
        }

        private readonly float relativeIdxStep, halfRelativeIdxStep;

        /// <summary>
        /// The vertices that have been generated. 
        /// </summary>
        public PatchVertex[] Vertices
        {
            get { return vertices; }
            set { vertices = value; }
        }

        private PatchVertex[] vertices;

        /// <summary>
        /// The amount of vertices that have been generated
        /// </summary>
        public int VertexCount
        {
            get { return vertexCount; }
            set { vertexCount = value; }
        }

        private int vertexCount;

        /// <summary>
        /// The current gradient index that should be set while generating the current patch
        /// </summary>
        public GradientIndex CurrentPatchGradientIndex
        {
            get;
            set;
        }

        public override void AddTriangle( Vector3 a, Vector3 b, Vector3 c )
        {
            // The caller must size Vertices large enough and reset VertexCount. No bounds are
            // checked here, and each call uses three slots.
            this.vertices[vertexCount++] = new PatchVertex( a, CurrentPatchGradientIndex );
            this.vertices[vertexCount++] = new PatchVertex( b, CurrentPatchGradientIndex );
            this.vertices[vertexCount++] = new PatchVertex( c, CurrentPatchGradientIndex );
        }

        /// <summary>
        /// Generates the patch that the given patch represents, using the provided surface contour and the provided
        /// connecting contour.
        /// </summary>
        /// <param name="contour">The surface contour to generate the edge from.</param>
        /// <param name="connectingContour">The two dimensional container to use for generating the far end, connected
        /// contour.</param>
        /// <param name="patch">The patch to generate the triangle mesh for.</param>
        public void GeneratePatchTriangles( IPatchPalette palette, SurfaceContour contour, SurfaceContour connectingContour, Patch patch )
        {
            // This is the patch centre in contour parameter space. Its two bottom corners are half
            // a step to either side.
            float relativeIndex = ( patch.Index + .5f ) * relativeIdxStep;
            
            SurfaceContourEdge edge = contour[patch.Index];
            GradientIndex prevGradientIndex = palette.GetGradientIndex(patch.Previous),
                          currentGradientIndex = palette.GetGradientIndex(patch),
                          nextGradientIndex = palette.GetGradientIndex(patch.Next);

            Vector2
                topLeft = connectingContour.Evaluate( relativeIndex - halfRelativeIdxStep ) * ConnectingLengthScale,
                topRight = connectingContour.Evaluate( relativeIndex + halfRelativeIdxStep ) * ConnectingLengthScale;
            // Comparing gradient indices with the neighbours decides which sides need a stitched
            // border. Equal neighbours are blended as one group.
            if ( prevGradientIndex == currentGradientIndex && currentGradientIndex == nextGradientIndex )
            {
                AddGroupPatch( edge, topRight, topLeft );
            }
            else if ( prevGradientIndex != currentGradientIndex && currentGradientIndex == nextGradientIndex )
            {
                AddLeftSidedPatch( edge, topRight, topLeft );
            }
            else if ( prevGradientIndex == currentGradientIndex && currentGradientIndex != nextGradientIndex )
            {
                // AddRightSidedPatch takes (startBottom, endBottom), so the argument order is
                // reversed here on purpose.
                AddRightSidedPatch( edge, topLeft, topRight );
            }
            else
            {
                AddSinglePatch( edge, topRight, topLeft );
            }
        }

        /// <summary>
        /// Generates the single patch the given patch represents, using the provided surface contour and the provided
        /// connecting contour.
        /// </summary>
        public void GeneratePatchTrianglesSingle( SurfaceContour contour, SurfaceContour connectingContour, Patch patch )
        {
            float relativeIndex = ( patch.Index + .5f ) * relativeIdxStep;

            SurfaceContourEdge edge = contour[patch.Index];

            Vector2
                topLeft = connectingContour.Evaluate( relativeIndex - halfRelativeIdxStep ) * ConnectingLengthScale,
                topRight = connectingContour.Evaluate( relativeIndex + halfRelativeIdxStep ) * ConnectingLengthScale;

            AddSinglePatch( edge, topRight, topLeft );
        }

        public void GetStichVerticesAndAnchorPoints(
            SurfaceContour contour, SurfaceContour connectingContour, Patch startPatch, Patch endPatch,
            out Vector3[] leftStiches, out Vector3[] rightStiches )
        {
            float relativeStartIndex = ( startPatch.Index + .5f ) * relativeIdxStep,
                  relativeEndIndex = ( endPatch.Index + .5f ) * relativeIdxStep;

            SurfaceContourEdge startEdge = contour[startPatch.Index], endEdge = contour[endPatch.Index];

            Vector2
                topLeft = connectingContour.Evaluate( relativeStartIndex - halfRelativeIdxStep ) * ConnectingLengthScale,
                topRight = connectingContour.Evaluate( relativeEndIndex + halfRelativeIdxStep ) * ConnectingLengthScale;

            // Each array runs from the surface point (Z = 1) through the stitches to the bottom
            // point (Z = 0). The left array is anchored on the start edge's Start point and the
            // right array on the end edge's End point.
            leftStiches =
                Enumerable.Repeat( new Vector3( startEdge.Start, 1 ), 1 ).Concat( GetStichVertices( startEdge.Start, topLeft ) )
                                                 .Concat( Enumerable.Repeat( new Vector3( topLeft, 0 ), 1 ) ).ToArray();
            rightStiches =
                Enumerable.Repeat( new Vector3( endEdge.End, 1 ), 1 ).Concat( GetStichVertices( endEdge.End, topRight ) )
                                               .Concat( Enumerable.Repeat( new Vector3( topRight, 0 ), 1 ) ).ToArray();
        }
    }
}
