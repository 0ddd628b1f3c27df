/*
 * Collects outlined quadrilaterals for debug display and draws them as line strips through a
 * BasicEffect set from a 2D camera's view and projection. Callers queue rectangles with AddRect
 * during a frame. DrawDebug then renders them and clears the queue, so each rectangle appears in a
 * single draw.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Graphics;
using QuaviBex.Content;

namespace QuaviBex.Game2D
{
    public struct DebugRect
    {
        public Vector2[] Corners
        {
            get { return corners; }
            set { corners = value; }
        }
        public VertexPositionColor[] Vertices
        {
            get { return vertices; }
            set { vertices = value; }
        }
        Vector2[] corners;
        VertexPositionColor[] vertices;

        public DebugRect(Vector2[] c, Microsoft.Xna.Framework.Color col)
        {
            vertices = new VertexPositionColor[5];
            if (c.Length != 4)
                throw new Exception("Debug rect should have 4 corners");
            corners = c;
            vertices[0] = new VertexPositionColor(new Vector3(corners[0].X, corners[0].Y, 0), col);
            vertices[1] = new VertexPositionColor(new Vector3(corners[1].X, corners[1].Y, 0), col);
            // The vertices run through corners 0, 1, 3 and 2, so the corners are expected with 2
            // and 3 swapped relative to walking the outline. For example, top-left, top-right,
            // bottom-left, bottom-right gives a closed loop.
            vertices[2] = new VertexPositionColor(new Vector3(corners[3].X, corners[3].Y, 0), col);
            vertices[3] = new VertexPositionColor(new Vector3(corners[2].X, corners[2].Y, 0), col);
            // Repeating the first vertex closes the outline: five vertices make the four line
            // segments drawn in DrawDebug.
            vertices[4] = vertices[0];

        }
    }

    public class DebugDrawer2D
    {
        List<DebugRect> debugObjects = new List<DebugRect>();
        BasicEffect effect;

        GraphicsDevice device;
        ReferencedContentManager content;

        public DebugDrawer2D(GraphicsDevice device)
        {
            this.device = device;
            effect = new BasicEffect(device);
        }

        public void AddRect(Vector2[] corners, Color color = default(Color))
        {
            // default(Color) is transparent black, so an explicit request for that colour is also
            // turned into white.
            if (color == default(Color))
                color = Color.White;
            debugObjects.Add(new DebugRect(corners, color));
        }

        public void DrawDebug(ISceneCamera2D camera)
        {
            
            var world = Matrix.Identity;
            var view = camera.View;
            var projection = camera.Projection;
            
            this.effect.World = world;
            this.effect.View = view;
            this.effect.Projection = projection;
            this.effect.VertexColorEnabled = true;
            
            foreach (EffectPass pass in effect.CurrentTechnique.Passes)
            {
                pass.Apply();
                foreach (var item in debugObjects)
                {
                    // The primitive count of 4 matches the five-vertex strip that DebugRect
                    // builds.
                    device.DrawUserPrimitives(PrimitiveType.LineStrip, item.Vertices, 0, 4);
                }
            }

            this.debugObjects.Clear();
        }
    }
}
