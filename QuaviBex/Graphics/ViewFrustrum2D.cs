/*
 * Keeps four planes (left, right, top and bottom) taken from a view-projection matrix and tests 2D
 * points and corner sets against them. SetViewProjectionMatrix must run before any test, because
 * every other method reads the planes it fills. Each plane has a zero Z normal, so it acts as a
 * line in the XY plane. PlaneIntersections turns pairs of those lines into the four corner points
 * of the visible area.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;

namespace QuaviBex.Graphics
{
    public class ViewFrustrum2D
    {
        Plane top;
        Plane bottom;
        Plane left;
        Plane right;

        /// <summary>
        /// Filled in the order left, right, top, bottom by SetViewProjectionMatrix. Until then all
        /// four entries are zero planes, so InFrustrum(point) returns true for every point.
        /// </summary>
        private readonly Plane[] planes = new Plane[4];

        private Vector2 topLeft;
        private Vector2 topRight;
        private Vector2 botLeft;
        private Vector2 botRight;


        /// <summary>
        /// Leaves the planes unset; call SetViewProjectionMatrix before testing.
        /// </summary>
        public ViewFrustrum2D()
        {

        }

        public ViewFrustrum2D(Matrix viewProjectionMatrix)
        {
            this.SetViewProjectionMatrix(viewProjectionMatrix);
          
        }


 

        /// <summary>
        /// Multiplies view by projection in that order before extracting planes.
        /// </summary>
        public void SetViewProjectionMatrix(Matrix viewMatrix, Matrix projectionMatrix)
        {
            this.SetViewProjectionMatrix(viewMatrix * projectionMatrix);
        }

        /// <summary>
        /// Each plane takes the matrix's fourth column plus or minus its first column (X) or second
        /// column (Y), keeping only the X, Y and W rows. With the identity matrix this gives left
        /// x+1, right -x+1, top -y+1 and bottom y+1. All four normals point inward, so a point
        /// inside the [-1,1] square gives a non-negative DotCoordinate.
        /// </summary>
        public void SetViewProjectionMatrix(Matrix viewProjectionMatrix)
        {

            float a = viewProjectionMatrix.M14 + viewProjectionMatrix.M11;
            float b = viewProjectionMatrix.M24 + viewProjectionMatrix.M21;
            float c = viewProjectionMatrix.M44 + viewProjectionMatrix.M41;

#pragma warning disable 612, 618
            this.left = new Plane(a,b,0,c);
#pragma warning restore 612, 618
            // Normalizing scales (a, b, c) by the length of the (a, b) normal, so DotCoordinate
            // returns a true distance in XY units.
            this.left.Normalize();


            // Right plane: fourth column minus first column.
            a = viewProjectionMatrix.M14 - viewProjectionMatrix.M11;
            b = viewProjectionMatrix.M24 - viewProjectionMatrix.M21;
            c = viewProjectionMatrix.M44 - viewProjectionMatrix.M41;

#pragma warning disable 612, 618
            this.right = new Plane(a,b,0,c);
#pragma warning restore 612, 618
            this.right.Normalize();


            // Top plane: fourth column minus second column.
            a = viewProjectionMatrix.M14 - viewProjectionMatrix.M12;
            b = viewProjectionMatrix.M24 - viewProjectionMatrix.M22;
            c = viewProjectionMatrix.M44 - viewProjectionMatrix.M42;

#pragma warning disable 612, 618
            this.top = new Plane(a,b,0,c);
#pragma warning restore 612, 618
            this.top.Normalize();


            // Bottom plane: fourth column plus second column.
            a = viewProjectionMatrix.M14 + viewProjectionMatrix.M12;
            b = viewProjectionMatrix.M24 + viewProjectionMatrix.M22;
            c = viewProjectionMatrix.M44 + viewProjectionMatrix.M42;

#pragma warning disable 612, 618
            this.bottom = new Plane(a,b,0,c);
#pragma warning restore 612, 618
            this.bottom.Normalize();

            // InFrustrum and InFrustrum2 walk this array, so all four entries must be refreshed
            // together.
            this.planes[0] = this.left;
            this.planes[1] = this.right;
            this.planes[2] = this.top;
            this.planes[3] = this.bottom;
        }

        /// <summary>
        /// Each corner solves two plane lines n·p + D = 0 by Cramer's rule. Example: left normal
        /// (1,0) with D 1 and top normal (0,-1) with D 1 give x = 1/-1 = -1 and y = -1/-1 = 1, so
        /// corner (-1,1). Parallel planes make the denominator zero, and the float division then
        /// yields infinity or NaN.
        /// </summary>
        public Vector2[] PlaneIntersections()
        {
            var corners = new Vector2[4];

            // The order is left-top, right-top, left-bottom, right-bottom.
            corners[0] = new Vector2(
                (-this.left.D * this.top.Normal.Y - this.left.Normal.Y * -this.top.D) / (this.left.Normal.X * this.top.Normal.Y - this.left.Normal.Y * this.top.Normal.X),
                (this.left.Normal.X * -this.top.D - -this.left.D * this.top.Normal.X) / (this.left.Normal.X * this.top.Normal.Y - this.left.Normal.Y * this.top.Normal.X));
            corners[1] = new Vector2(
                (-this.right.D * this.top.Normal.Y - this.right.Normal.Y * -this.top.D) / (this.right.Normal.X * this.top.Normal.Y - this.right.Normal.Y * this.top.Normal.X),
                (this.right.Normal.X * -this.top.D - -this.right.D * this.top.Normal.X) / (this.right.Normal.X * this.top.Normal.Y - this.right.Normal.Y * this.top.Normal.X));
            corners[2] = new Vector2(
                 (-this.left.D * this.bottom.Normal.Y - this.left.Normal.Y * -this.bottom.D) / (this.left.Normal.X * this.bottom.Normal.Y - this.left.Normal.Y * this.bottom.Normal.X),
                 (this.left.Normal.X * -this.bottom.D - -this.left.D * this.bottom.Normal.X) / (this.left.Normal.X * this.bottom.Normal.Y - this.left.Normal.Y * this.bottom.Normal.X));
            corners[3] = new Vector2(
                (-this.right.D * this.bottom.Normal.Y - this.right.Normal.Y * -this.bottom.D) / (this.right.Normal.X * this.bottom.Normal.Y - this.right.Normal.Y * this.bottom.Normal.X),
                (this.right.Normal.X * -this.bottom.D - -this.right.D * this.bottom.Normal.X) / (this.right.Normal.X * this.bottom.Normal.Y - this.right.Normal.Y * this.bottom.Normal.X));

            return corners;
        }

        public bool InFrustrum(Vector2[] corners)
        {
            foreach (var plane in this.planes)
            {
                var inCount = 0;
                var outCount = 0;

                // The scan for a plane stops as soon as it has seen corners on both sides.
                for (int i = 0; i < corners.Length && (inCount == 0 || outCount == 0); i++)
                {
                    if (plane.DotCoordinate(new Vector3(corners[i].X, corners[i].Y, 0f)) < 0)
                        inCount++;
                    else
                        outCount++;
                }
                // A negative DotCoordinate counts as in. A plane with no corner at zero or above
                // returns false, and otherwise the next plane is checked. An empty array returns false.
                if (outCount == 0)
                    return false;
                else if (outCount > 0 && inCount != 0)
                    continue;
            }
            // Reached only after every plane has seen at least one corner at zero or above.
            return true;
        }

        public bool InFrustrum2(Vector2[] corners)
        {
            // Needs at least four corners, since corners[0] and corners[3] become the box's two
            // extreme points at Z 0.
            BoundingBox box = new BoundingBox(new Vector3(corners[0].X, corners[0].Y, 0), new Vector3(corners[3].X, corners[3].Y, 0));
            // Returns true unless some plane has the whole box behind it.
            return this.planes.Select((plane) => plane.Intersects(box)).All((intersect) => intersect != PlaneIntersectionType.Back);
        }

        /// <summary>
        /// Points exactly on a plane count as inside.
        /// </summary>
        public bool InFrustrum(Vector2 point)
        {
            // Returns true when the point is on the non-negative side of every plane.
            return this.planes.All((plane) => plane.DotCoordinate(new Vector3(point.X, point.Y, 0)) >= 0);
        }
    }
}
