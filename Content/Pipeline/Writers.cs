// Content pipeline writers for the program's own content readers. Each writes exactly the fields
// its reader (named by GetRuntimeReader) reads, in the same order. The plain "...Content" classes
// are what the content's XML holds; the data types of the program itself are written as they are.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;
using QuaviBex;

namespace Game.Pipeline
{
    /// <summary>A texture atlas: its pages (textures beside the atlas), sprites and animations.</summary>
    public class AtlasContent
    {
        /// <summary>
        /// Page textures in order; a sprite's Page is an index into this list.
        /// </summary>
        public List<string> Pages = new List<string>();
        public List<AtlasSpriteContent> Sprites = new List<AtlasSpriteContent>();
        [ContentSerializer(Optional = true)] public List<AtlasAnimationContent> Animations = new List<AtlasAnimationContent>();
    }

    /// <summary>
    /// One sprite; its Origin is written as two separate floats after the four Int32 Source values.
    /// </summary>
    public class AtlasSpriteContent
    {
        public string Name;
        [ContentSerializer(Optional = true)] public int Page;
        [ContentSerializer(Optional = true)] public Rectangle Source = new Rectangle(0, 0, 32, 32);
        [ContentSerializer(Optional = true)] public Vector2 Origin;
    }

    public class AtlasAnimationContent
    {
        public string Name;
        [ContentSerializer(Optional = true)] public double FramesPerSecond = 10;
        [ContentSerializer(Optional = true)] public int[] Frames = new int[0];
        /// <summary>
        /// Sprites has no Optional attribute, so the XML must list it, while Frames may be left out
        /// and defaults to empty.
        /// </summary>
        public int[] Sprites = new int[0];
    }

    [ContentTypeWriter]
    public class AtlasWriter : ContentTypeWriter<AtlasContent>
    {
        /// <summary>
        /// Order: page count and names, then sprites, then animations, with each list starting with
        /// an Int32 count.
        /// </summary>
        protected override void Write(ContentWriter output, AtlasContent value)
        {
            output.Write(value.Pages.Count);
            foreach (var page in value.Pages)
                output.Write(page);
            output.Write(value.Sprites.Count);
            foreach (var sprite in value.Sprites)
            {
                output.Write(sprite.Name);
                output.Write(1);
                output.Write(sprite.Page);
                output.Write(sprite.Source.X); output.Write(sprite.Source.Y);
                output.Write(sprite.Source.Width); output.Write(sprite.Source.Height);
                output.Write(sprite.Origin.X); output.Write(sprite.Origin.Y);
            }
            output.Write(value.Animations.Count);
            foreach (var animation in value.Animations)
            {
                output.Write(animation.Name);
                // The atlas frame rate is a double, whereas AnimationDataContent uses a float.
                output.Write(animation.FramesPerSecond);
                // Both arrays are written by hand as an Int32 length followed by each Int32, with
                // no type header.
                output.Write(animation.Frames.Length);
                foreach (var frame in animation.Frames) output.Write(frame);
                output.Write(animation.Sprites.Length);
                foreach (var sprite in animation.Sprites) output.Write(sprite);
            }
        }

        /// <summary>
        /// These strings must match the reader and atlas type in the game assembly.
        /// </summary>
        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "QuaviBex.Content.TextureAtlasReader, Game"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "QuaviBex.Graphics.TextureAtlas, Game"; }
    }

    /// <summary>A frame-sheet animation whose sheet is a texture beside it.</summary>
    public class AnimationDataContent
    {
        public string Texture;
        public int FrameWidth;
        public int FrameHeight;
        /// <summary>
        /// Origin is a Point, written as two Int32 values.
        /// </summary>
        [ContentSerializer(Optional = true)] public Point Origin;
        /// <summary>
        /// Columns and Rows default to 1, a sheet holding a single frame of FrameWidth by
        /// FrameHeight.
        /// </summary>
        [ContentSerializer(Optional = true)] public int Columns = 1;
        [ContentSerializer(Optional = true)] public int Rows = 1;
        [ContentSerializer(Optional = true)] public float FramesPerSecond = 10;
        /// <summary>
        /// With no Frames element the list holds just frame index 0.
        /// </summary>
        [ContentSerializer(Optional = true)] public int[] Frames = new[] { 0 };
    }

    [ContentTypeWriter]
    public class AnimationDataWriter : ContentTypeWriter<AnimationDataContent>
    {
        protected override void Write(ContentWriter output, AnimationDataContent value)
        {
            output.Write(value.Texture);
            output.Write(value.FrameWidth);
            output.Write(value.FrameHeight);
            output.Write(value.Origin.X);
            output.Write(value.Origin.Y);
            output.Write(value.Columns);
            output.Write(value.Rows);
            output.Write(value.FramesPerSecond);
            // Unlike the atlas arrays, Frames goes through WriteObject, so the stream carries the
            // array's type reader index before its length and items; a null array writes the null
            // marker.
            output.WriteObject(value.Frames);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "QuaviBex.Content.AnimationDataReader, Game"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "QuaviBex.Graphics.AnimationData, Game"; }
    }

    [ContentTypeWriter]
    public class TextureNameWriter : ContentTypeWriter<TextureName>
    {
        /// <summary>
        /// Name, then a bool flag, then Atlas only when it is non-null, so a null Atlas takes a
        /// single byte.
        /// </summary>
        protected override void Write(ContentWriter output, TextureName value)
        {
            output.Write(value.Name);
            output.Write(value.Atlas != null);
            if (value.Atlas != null)
                output.Write(value.Atlas);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "QuaviBex.Content.TextureNameTypeReader, Game"; }
    }

    [ContentTypeWriter]
    public class ObservableCollectionWriter<T> : ContentTypeWriter<ObservableCollection<T>>
    {
        /// <summary>
        /// Items are written as shared resources: each slot holds an index into the asset's
        /// shared-resource section, so an object listed twice is stored once and both slots refer
        /// to it.
        /// </summary>
        protected override void Write(ContentWriter output, ObservableCollection<T> value)
        {
            output.Write(value.Count);
            foreach (var item in value)
                output.WriteSharedResource(item);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            // The reader name comes from typeof, so it stays correct for each T and names the
            // generic argument with its assembly.
            return typeof(QuaviBex.Content.ObservableCollectionTypeReader<T>).AssemblyQualifiedName;
        }
    }

    [ContentTypeWriter]
    public class CategorizableCollectionWriter<T> : ContentTypeWriter<CategorizableCollection<T>>
    {
        /// <summary>
        /// Items are written inline by WriteObject, each with its own type index, so a repeated
        /// object is written again each time, unlike the shared resources of
        /// ObservableCollectionWriter.
        /// </summary>
        protected override void Write(ContentWriter output, CategorizableCollection<T> value)
        {
            output.Write(value.Count);
            foreach (var item in value)
                output.WriteObject(item);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform)
        {
            return typeof(QuaviBex.Content.CategorizableCollectionContentReader<T>).AssemblyQualifiedName;
        }
    }

    /// <summary>A video for the video playback stand-in (stubs/Video.cs): its length and frame size.</summary>
    public class VideoContent
    {
        /// <summary>
        /// Length in seconds as a double, followed by width and height as Int32 values.
        /// </summary>
        public double Seconds;
        public int Width;
        public int Height;
    }

    [ContentTypeWriter]
    public class VideoWriter : ContentTypeWriter<VideoContent>
    {
        protected override void Write(ContentWriter output, VideoContent value)
        {
            output.Write(value.Seconds);
            output.Write(value.Width);
            output.Write(value.Height);
        }

        /// <summary>
        /// The video reader and type live in a separate assembly named Stubs, not in the game
        /// assembly.
        /// </summary>
        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "StandIns.Media.VideoReader, Stubs"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "StandIns.Media.Video, Stubs"; }
    }
}
