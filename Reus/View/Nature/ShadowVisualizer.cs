/*
 * Content-described shadow, added to a game object as a child that has its own transform and a
 * shadow component drawn from Path.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Reus.View.Components;
using QuaviBex;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Nature
{
    public class ShadowVisualizer : IVisualization, INamedObject
    {
        [ContentSerializer(Optional = true)]
        public string Name { get; set; }

        [ContentSerializer(Optional = true)]
        public float Chance { get; set; }

        [ContentSerializer(Optional = true)]
        public Vector2 Position { get; set; }

        [ContentSerializer(Optional = true)]
        public float Rotation { get; set; }

        [ContentSerializer(Optional = true)]
        public Vector2 Scale { get; set; }
        /// <summary>
        /// Names the shadow texture passed to ShadowComponent.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Defaults for optional elements: full chance, no offset or rotation, unit scale.
        /// </summary>
        public ShadowVisualizer()
        {
            this.Chance = 1.0f;
            this.Position = Vector2.Zero;
            this.Rotation = 0.0f;
            this.Scale = Vector2.One;
        }
        public void AddVisualization(GameObject gameObject)
        {
            // Falls back to the name "Shadow" when no Name was loaded.
            GameObject shadowObject = new GameObject(Name ?? "Shadow");
            shadowObject.Components.AddComponent(new Spatial2D(Position, Rotation, Scale));
            shadowObject.Components.AddComponent(new ShadowComponent(Path, 1));
            gameObject.Children.Add(shadowObject);
        }
    }
}
