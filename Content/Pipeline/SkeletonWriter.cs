// Skeletons as their XML holds them, and the writers for the program's SkeletonReader and
// SkeletonCollectionReader: the exact reverse of what they read.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace Game.Pipeline
{
    /// <summary>
    /// Root of a skeleton-collection file; SkeletonCollectionWriter writes its skeletons in list
    /// order after an Int32 count.
    /// </summary>
    public class SkeletonCollectionContent
    {
        public List<SkeletonContent> Skeletons = new List<SkeletonContent>();
    }

    /// <summary>
    /// One skeleton; the position of each joint in Joints is the joint index that Parent, sprite
    /// and effect Joint, and joint-key Joint all refer to.
    /// </summary>
    public class SkeletonContent
    {
        public string Name;
        public List<SkeletonJointContent> Joints = new List<SkeletonJointContent>();
        /// <summary>
        /// Optional lists stay empty when the XML leaves them out, so the writer then writes a
        /// count of 0 for them.
        /// </summary>
        [ContentSerializer(Optional = true)] public List<SkeletonSpriteContent> Sprites = new List<SkeletonSpriteContent>();
        [ContentSerializer(Optional = true)] public List<SkeletonEffectContent> Effects = new List<SkeletonEffectContent>();
        [ContentSerializer(Optional = true)] public List<SkeletonAnimationContent> Animations = new List<SkeletonAnimationContent>();
    }

    public class SkeletonJointContent
    {
        public string Name;
        /// <summary>Index of the parent joint; -1 for the root.</summary>
        [ContentSerializer(Optional = true)] public int Parent = -1;
        [ContentSerializer(Optional = true)] public Vector2 Position;
        /// <summary>
        /// Scale defaults to one on both axes so a joint without a Scale element keeps its size,
        /// while Position and Rotation default to zero.
        /// </summary>
        [ContentSerializer(Optional = true)] public Vector2 Scale = Vector2.One;
        [ContentSerializer(Optional = true)] public float Rotation;
    }

    public class SkeletonSpriteContent
    {
        /// <summary>
        /// Index into the skeleton's Joints; no range check is made here, and the number is written
        /// as given.
        /// </summary>
        public int Joint;
        /// <summary>The sprite's texture, relative to the skeleton.</summary>
        public string Image;
        [ContentSerializer(Optional = true)] public bool IsVisible = true;
        /// <summary>
        /// Without a Source element a sprite covers the 32 by 32 square at the texture's top left
        /// corner; it is written as four Int32 values: X, Y, Width, Height.
        /// </summary>
        [ContentSerializer(Optional = true)] public Rectangle Source = new Rectangle(0, 0, 32, 32);
        [ContentSerializer(Optional = true)] public Vector2 Origin;
        [ContentSerializer(Optional = true)] public int RenderOrder;
    }

    public class SkeletonEffectContent
    {
        public int Joint;
        /// <summary>The particle effect, relative to the skeleton.</summary>
        public string Effect;
        [ContentSerializer(Optional = true)] public bool IsVisible = true;
        [ContentSerializer(Optional = true)] public int RenderOrder;
    }

    public class SkeletonAnimationContent
    {
        public string Name;
        /// <summary>
        /// Duration defaults to 1 when absent and is written as a float.
        /// </summary>
        [ContentSerializer(Optional = true)] public float Duration = 1;
        [ContentSerializer(Optional = true)] public bool Loop;
        /// <summary>
        /// LoopBehavior is written through as a single byte, with no check of its value.
        /// </summary>
        [ContentSerializer(Optional = true)] public byte LoopBehavior;
        [ContentSerializer(Optional = true)] public Vector2 MovementVector;
        [ContentSerializer(Optional = true)] public List<SkeletonJointKeysContent> JointKeys = new List<SkeletonJointKeysContent>();
        [ContentSerializer(Optional = true)] public List<SkeletonEventContent> Events = new List<SkeletonEventContent>();
    }

    public class SkeletonJointKeysContent
    {
        public int Joint;
        /// <summary>
        /// Keys are written in list order; nothing here sorts them by Time.
        /// </summary>
        public List<SkeletonKeyContent> Keys = new List<SkeletonKeyContent>();
    }

    public class SkeletonKeyContent
    {
        public float Time;
        [ContentSerializer(Optional = true)] public Vector2 Position;
        [ContentSerializer(Optional = true)] public Vector2 Scale = Vector2.One;
        [ContentSerializer(Optional = true)] public float Rotation;
    }

    /// <summary>An animation event: Named (0), SpawnEffect (1) or Sound (2).</summary>
    public class SkeletonEventContent
    {
        public string Name;
        /// <summary>
        /// Type picks how much of the event is written after Name and Time: 0 stops there, 2 adds
        /// the transform and Event, and any other value adds the transform and Tag through
        /// DisableTime.
        /// </summary>
        [ContentSerializer(Optional = true)] public byte Type;
        /// <summary>
        /// Event Time is a double, while key Time is a float.
        /// </summary>
        [ContentSerializer(Optional = true)] public double Time;
        [ContentSerializer(Optional = true)] public int TransformationIndex;
        [ContentSerializer(Optional = true)] public Vector2 Position;
        [ContentSerializer(Optional = true)] public float Rotation;
        [ContentSerializer(Optional = true)] public Vector2 Scale = Vector2.One;
        /// <summary>The sound event's FMOD event name.</summary>
        [ContentSerializer(Optional = true)] public string Event = "";
        [ContentSerializer(Optional = true)] public string Tag = "";
        [ContentSerializer(Optional = true)] public bool TrackJoint;
        /// <summary>The spawned particle effect, relative to the skeleton.</summary>
        [ContentSerializer(Optional = true)] public string Effect = "";
        [ContentSerializer(Optional = true)] public int Layer;
        [ContentSerializer(Optional = true)] public double DisableTime;
    }

    [ContentTypeWriter]
    public class SkeletonWriter : ContentTypeWriter<SkeletonContent>
    {
        /// <summary>
        /// Stream order: name, joints, sprites, effects, animations, with each list preceded by its
        /// Int32 count.
        /// </summary>
        protected override void Write(ContentWriter output, SkeletonContent value)
        {
            output.Write(value.Name);
            output.Write(value.Joints.Count);
            // Parent links are turned into first-child and child-count fields; e.g. joints root
            // (Parent -1), A (Parent 0), B (Parent 0) give root first child 1 and 2 children,
            // while A and B each get -1 and 0.
            for (var j = 0; j < value.Joints.Count; j++)
            {
                var joint = value.Joints[j];
                // Each joint scans the whole joint list, so this loop takes time quadratic in the
                // joint count; children come back in index order.
                var children = value.Joints.FindAll(c => c.Parent == j);
                output.Write(joint.Position);
                output.Write(joint.Scale);
                output.Write(joint.Rotation);
                // The first child is the lowest-indexed joint whose Parent is j; IndexOf finds it
                // by reference because the content class does not override Equals, and -1 marks a
                // joint with no children.
                output.Write(children.Count > 0 ? value.Joints.IndexOf(children[0]) : -1);
                output.Write(joint.Name);
                output.Write(children.Count);
                // The joint's own Parent comes last in its record and is -1 for the root.
                output.Write(joint.Parent);
            }
            output.Write(value.Sprites.Count);
            foreach (var sprite in value.Sprites)
            {
                output.Write(sprite.IsVisible);
                output.Write(sprite.Joint);
                output.Write(sprite.Source.X); output.Write(sprite.Source.Y);
                output.Write(sprite.Source.Width); output.Write(sprite.Source.Height);
                output.Write(sprite.Origin);
                output.Write(sprite.RenderOrder);
                output.Write(sprite.Image);
            }
            output.Write(value.Effects.Count);
            foreach (var effect in value.Effects)
            {
                output.Write(effect.IsVisible);
                output.Write(effect.Joint);
                output.Write(effect.RenderOrder);
                output.Write(effect.Effect);
            }
            output.Write(value.Animations.Count);
            foreach (var animation in value.Animations)
            {
                output.Write(animation.Name);
                output.Write(animation.Duration);
                output.Write(animation.Loop);
                output.Write(animation.LoopBehavior);
                output.Write(animation.MovementVector);
                output.Write(animation.JointKeys.Count);
                foreach (var joint in animation.JointKeys)
                {
                    output.Write(joint.Joint);
                    output.Write(joint.Keys.Count);
                    foreach (var key in joint.Keys)
                    {
                        output.Write(key.Time);
                        // Each key gets the writer's null-object marker between Time and Position,
                        // so the reader meets an empty object slot there.
                        output.WriteObject<object>(null);
                        output.Write(key.Position);
                        output.Write(key.Scale);
                        output.Write(key.Rotation);
                    }
                }
                output.Write(animation.Events.Count);
                foreach (var e in animation.Events)
                {
                    // Type is written first, ahead of Name and Time, because the fields written
                    // after Time depend on it.
                    output.Write(e.Type);
                    output.Write(e.Name);
                    output.Write(e.Time);
                    // Named events (type 0) end after Time; their transform, Tag and other fields
                    // are not written.
                    if (e.Type == 0)
                        continue;
                    output.Write(e.TransformationIndex);
                    output.Write(e.Position);
                    output.Write(e.Rotation);
                    output.Write(e.Scale);
                    // Sound events (type 2) end with the Event string; Tag, TrackJoint, Effect,
                    // Layer and DisableTime are left out.
                    if (e.Type == 2)
                    {
                        output.Write(e.Event);
                        continue;
                    }
                    // This tail is written for every Type other than 0 and 2.
                    output.Write(e.Tag);
                    output.Write(e.TrackJoint);
                    output.Write(e.Effect);
                    output.Write(e.Layer);
                    output.Write(e.DisableTime);
                }
            }
        }

        /// <summary>
        /// These strings must match the runtime reader and type names in the game assembly; with a
        /// mismatch the content manager cannot load the asset.
        /// </summary>
        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "QuaviBex.SkeletalAnimation.Content.SkeletonReader, Game"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "QuaviBex.SkeletalAnimation.Skeleton, Game"; }
    }

    [ContentTypeWriter]
    public class SkeletonCollectionWriter : ContentTypeWriter<SkeletonCollectionContent>
    {
        /// <summary>
        /// Each skeleton goes through WriteObject, which prefixes it with its type index and hands
        /// it to SkeletonWriter.
        /// </summary>
        protected override void Write(ContentWriter output, SkeletonCollectionContent value)
        {
            output.Write(value.Skeletons.Count);
            foreach (var skeleton in value.Skeletons)
                output.WriteObject(skeleton);
        }

        public override string GetRuntimeReader(TargetPlatform targetPlatform) { return "QuaviBex.SkeletalAnimation.Content.SkeletonCollectionReader, Game"; }
        public override string GetRuntimeType(TargetPlatform targetPlatform) { return "QuaviBex.SkeletalAnimation.SkeletonCollection, Game"; }
    }
}
