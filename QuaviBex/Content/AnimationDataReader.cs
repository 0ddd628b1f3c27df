/*
 * Builds an AnimationData from a compiled content stream. It reads a texture path relative to the
 * asset and loads that texture through a ReferencedContentManager. It then reads the frame grid
 * and cuts one source rectangle for each listed frame index. Each read follows the stream's fixed
 * field order, so moving any read shifts every later value.
 */
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using QuaviBex.Graphics;

namespace QuaviBex.Content
{
    public class AnimationDataReader : ContentTypeReader<AnimationData>
    {
        protected override AnimationData Read(ContentReader input, AnimationData existingInstance)
        {
            // The stored name is joined to the asset's own directory, so asset "Sprites/Hero" with
            // stored name "sheet" loads "Sprites" + separator + "sheet".
            string texturePath = Path.GetDirectoryName(input.AssetName) + Path.DirectorySeparatorChar + input.ReadString();
            var refManager = input.ContentManager as ReferencedContentManager;
            if (refManager == null)
            {
                throw new System.Exception("An AnimationData object can only be loaded with a ReferencedContentManager.");
            }
            var spriteSource = refManager.LoadSwapable<Texture2D>(texturePath);
            int frameWidth = input.ReadInt32();
            int frameHeight = input.ReadInt32();
            var origin = new Vector2(input.ReadInt32(), input.ReadInt32());
            var columns = input.ReadInt32();
            // This integer is read and dropped so that the later reads stay aligned.
            input.ReadInt32();
            float fps = input.ReadSingle();

            var frameIndices = input.ReadObject<int[]>();
            var frames = new AnimationFrame[frameIndices.Length];

            for (int i = 0; i < frameIndices.Length; i++)
            {
                int frameIndex = frameIndices[i];
                // Frame indices count row by row: index 7 with 3 columns gives column 1, row 2, so
                // the rectangle starts at (frameWidth, 2 * frameHeight). A column count of zero
                // makes this modulo throw.
                int column = frameIndex % columns;
                int row = (frameIndex - column) / columns;

                var sourceRectangle = new Rectangle(column * frameWidth, row * frameHeight, frameWidth, frameHeight);
                frames[i] = new AnimationFrame(i, sourceRectangle, origin, spriteSource);
            }

            return new AnimationData(frames, fps);
        }
    }
}
