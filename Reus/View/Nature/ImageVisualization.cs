/*
 * Content-loaded description of one atlas image. AddVisualization attaches it to a game object as
 * a child with its own position, rotation, scale and horizontal flip.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using QuaviBex;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Nature
{
    public class ImageVisualization : IVisualization, INamedObject
    {
        [ContentSerializer(Optional = true)]
        public string Name { get; private set; }

        [ContentSerializer(Optional = true)]
        public float Chance { get; set; }

        [ContentSerializer]
        public string Path { get; private set; }

        [ContentSerializer(Optional = true)]
        public HorizontalFlip FlipX { get; private set; }

        [ContentSerializer(Optional = true)]
        public Vector2 Position { get; set; }

        [ContentSerializer(Optional = true)]
        public float Rotation { get; set; }

        [ContentSerializer(Optional = true)]
        public Vector2 Scale { get; set; }

        /// <summary>
        /// Defaults used when the optional content elements are missing: full chance, random flip,
        /// no offset or rotation, unit scale.
        /// </summary>
        public ImageVisualization()
        {
            this.Chance = 1.0f;
            this.FlipX = HorizontalFlip.Random;
            this.Position = Vector2.Zero;
            this.Rotation = 0.0f;
            this.Scale = Vector2.One;
        }

        public enum HorizontalFlip { Never, Always, Random }

        public void AddVisualization(GameObject gameObject)
        {
            GameObject image = new GameObject("Name");
            image.Components.AddComponent(new Spatial2D(this.Position, this.Rotation, this.Scale));

            TextureAtlasSpriteComponent texture;
            image.Components.AddComponent(texture = new TextureAtlasSpriteComponent("Textures/Assets/Assets",this.Path));
            // Random is resolved again on every call, so each object that receives this image gets
            // its own coin flip.
            var fliX = this.FlipX;
            if (fliX == HorizontalFlip.Random)
            {
                fliX = RandomHelper.NextBool() ? HorizontalFlip.Never : HorizontalFlip.Always;
            }

            texture.FlipHorizontally = fliX == HorizontalFlip.Always;

            // The image is positioned relative to the parent it is added to.
            gameObject.Children.Add(image);
        }

    }
}
