namespace QuaviBex.SkeletalAnimation.Content
{
    using System;
    using System.Collections.Generic;
    using Animation.Easing;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Particles;
    using SkeletalAnimation.Events;
    using QuaviBex.Content;

    // READ THIS!
    //
    // DANGER: THIS READER IS MANUALLY UPDATED, IT SHOULD BE THE EXACT REVERSE OF THE SkeletonWriter CLASS!!!
    //

    /// <summary>
    /// Knows how to read a skeleton from a content file.
    /// </summary>
    internal class SkeletonReader : ContentTypeReader<Skeleton>
    {
        /// <summary>
        /// Reads a skeleton from the specified <see cref="ContentReader"/>.
        /// </summary>
        /// <param name="input">The input.</param>
        /// <param name="existingInstance">The existing instance.</param>
        /// <returns>The skeleton</returns>
        protected override Skeleton Read(ContentReader input, Skeleton existingInstance)
        {
            // existingInstance is ignored; every read builds a new Skeleton.
            var skeleton = new Skeleton();

            // [String] Name
            skeleton.Name = input.ReadString();

            // [Int32] Number of joints, followed by the joint data.
            skeleton.Joints.joints = new SkeletonJoints.InternalJoint[input.ReadInt32()];
            // The map is sized to the joint count, so it never grows during the loop.
            skeleton.Joints.name2Index = new Dictionary<string, int>(skeleton.Joints.joints.Length);
            // Joints are stored at their file position, so the parent, child and sprite joint
            // indices refer to this order. Dictionary.Add throws ArgumentException on a duplicate
            // joint name, so names must be unique within a skeleton.
            for (var j = 0; j < skeleton.Joints.joints.Length; ++j)
            {
                var joint = new SkeletonJoints.InternalJoint();

                // [Vector2] Bind Position
                // [Vector2] Bind Scale
                // [Single] Bind Rotation
                joint.BindPoseLocal = new JointTransform(input.ReadVector2(), input.ReadVector2(), input.ReadSingle());

                // [Int32] First child index
                joint.FirstChild = input.ReadInt32();

                // [String] Name
                joint.Name = input.ReadString();

                // [Int32] Number of chidren
                joint.NumChildren = input.ReadInt32();

                // [Int32] Parent index
                joint.Parent = input.ReadInt32();

                // Add the joint
                skeleton.Joints.joints[j] = joint;

                // Add name->index lookup
                skeleton.Joints.name2Index.Add(joint.Name, j);
            }

            // [Int32] Number of sprites, followed by the sprite data.
            skeleton.Sprites.sprites = new SkeletonSprites.Sprite[input.ReadInt32()];
            // Sprite joint indices refer to the joint order read above.
            for (var s = 0; s < skeleton.Sprites.sprites.Length; ++s)
            {
                var sprite = new SkeletonSprites.Sprite();

                // [Boolean] Is visible
                sprite.isVisible = input.ReadBoolean();

                // [Int32] Joint
                sprite.joint = input.ReadInt32();

                // [Int32] Source Rectangle Left
                // [Int32] Source Rectangle Top
                // [Int32] Source Rectangle Width
                // [Int32] Source Rectangle Height
                sprite.sourceRect = new Microsoft.Xna.Framework.Rectangle(
                    input.ReadInt32(), input.ReadInt32(), input.ReadInt32(), input.ReadInt32());

                // [Vector2] Origin
                sprite.origin = input.ReadVector2();

                // [Int32] Render order
                sprite.renderOrder = input.ReadInt32();

                // [Texture2D] Image
                sprite.image = input.ReadExternalReference<Texture2D>();

                // Add the sprite
                skeleton.Sprites.sprites[s] = sprite;
            }

            // [Int32] Number of effects, followed by the effect data.
            skeleton.Effects.effects = new SkeletonEffects.Effect[input.ReadInt32()];
            // Particle effects are external references, loaded by the content manager as separate
            // assets.
            for (var e = 0; e < skeleton.Effects.effects.Length; ++e)
            {
                var effect = new SkeletonEffects.Effect();

                // [Boolean] Is visible
                effect.isVisible = input.ReadBoolean();

                // [Int32] Joint
                effect.joint = input.ReadInt32();

                // [Int32] Render order
                effect.renderOrder = input.ReadInt32();

                // [ParticleEffect] Effect
                effect.effect = input.ReadExternalReference<ParticleEffect>();

                // Add the effect
                skeleton.Effects.effects[e] = effect;
            }

            // [Int32] Number of animations, followed by the animation data.
            for (int animations = input.ReadInt32(), a = 0; a < animations; ++a)
            {
                var animation = new SkeletonAnimation();

                // [String] Name
                animation.Name = input.ReadString();

                // [Single] Duration
                // NOTE! The duration is an internal value only! The actual duration will depend on the key frames.
                animation.totalDuration = TimeSpan.FromSeconds(input.ReadSingle());

                // [Boolean] Loop
                animation.Loop = input.ReadBoolean();

                // [Byte] Loop behavior (LoopBehavior)
                animation.LoopBehavior = (Animation.LoopBehavior)input.ReadByte();

                // [Vector2] The movement vector.
                animation.MovementVector = input.ReadVector2();

                // [Int32] Number of (animated) joints, followed by the joint animation for each joint.
                animation.jointFrames = new KeyFrame<JointTransform>[skeleton.Joints.Count][];
                // jointFrames is sized to the full joint count, but only animatedJoints entries
                // are listed, so joints without keys keep a null entry. A joint index outside that
                // range throws IndexOutOfRangeException.
                for (int animatedJoints = input.ReadInt32(), j = 0; j < animatedJoints; ++j)
                {
                    // [Int32] Joint index
                    // [Int32] Number of keys, followed by the key data.
                    var jointIndex = input.ReadInt32();
                    var keys = input.ReadInt32();
                    animation.jointFrames[jointIndex] = new KeyFrame<JointTransform>[keys];
                    for (var k = 0; k < keys; ++k)
                    {
                        var keyFrame = new KeyFrame<JointTransform>();

                        // [Single] Time
                        // [IEasingFunction] Easing function
                        // [Vector2] Position
                        // [Vector2] Scale
                        // [Single] Rotation
                        keyFrame.Time = TimeSpan.FromSeconds(input.ReadSingle());
                        // The easing function is written as an object, so its own content reader
                        // handles its type and data.
                        keyFrame.EasingFunction = input.ReadObject<IEasingFunction>();
                        // The field order is position, scale, rotation, the same as the bind pose
                        // read above.
                        keyFrame.Value = new JointTransform(input.ReadVector2(), input.ReadVector2(), input.ReadSingle());

                        // Add the key
                        animation.jointFrames[jointIndex][k] = keyFrame;
                    }
                }

                // [Int32] Number of events (+ EventType.None), followed by the event data
                var events = new List<IEvent>();
                // The stored count is N, and counting down from N − 1 to 0 runs N times. Example:
                // a stored 3 gives iterations at 2, 1 and 0.
                for (int count = input.ReadInt32() - 1; count >= 0; --count)
                {
                    // [Byte] Type
                    var type = (BelreTra.SkeletalAnimation.Content.Pipeline.EventType)input.ReadByte();
                    // Each event type reads its own field layout, so the type byte must be
                    // followed by exactly that layout.
                    if (type == BelreTra.SkeletalAnimation.Content.Pipeline.EventType.SpawnEffect)
                    {
                        this.ReadSpawnEffectEvent(input, events);
                    }
                    else if (type == BelreTra.SkeletalAnimation.Content.Pipeline.EventType.Sound)
                    {
                        this.ReadSoundEvent(input, events);
                    }
                    else if (type == BelreTra.SkeletalAnimation.Content.Pipeline.EventType.Named)
                    {
                        // EventType.None marks a plain named event that carries only a name and a
                        // time.
                        this.ReadNamedEvent(input, events);
                    }
                }

                // Events keep the order in which they appear in the file.
                animation.Events = events.ToArray();

                // Add the animation
                skeleton.Animations.Add(animation);
            }

            return skeleton;
        }

        /// <summary>
        /// Reads a sound event from the specified input.
        /// </summary>
        /// <param name="input">The <see cref="ContentReader"/>.</param>
        /// <param name="events">The collection of events.</param>
        private void ReadSoundEvent(ContentReader input, List<IEvent> events)
        {
            // Event times are read as Double, while keyframe times are Single; the writer must use
            // the same widths.
            var e = new SoundEvent();

            // [String] Name
            e.Name = input.ReadString();

            // [Double] Time
            e.Time = TimeSpan.FromSeconds(input.ReadDouble());

            // [Int32] Transformation Index
            e.TransformationIndex = input.ReadInt32();

            // [Vector2] Position
            e.Position = input.ReadVector2();

            // [Single] Rotation
            e.Rotation = input.ReadSingle();

            // [Vector2] Scale
            e.Scale = input.ReadVector2();

            // [String] Event
            e.EventName = input.ReadString();

            // Add the event
            events.Add(e);
        }

        /// <summary>
        /// Reads a named event from the specified input.
        /// </summary>
        /// <param name="input">The <see cref="ContentReader"/>.</param>
        /// <param name="events">The collection of events.</param>
        private void ReadNamedEvent(ContentReader input, List<IEvent> events)
        {
            var e = new NamedEvent();

            // [String] Name
            e.Name = input.ReadString();

            // [Double] Time
            e.Time = TimeSpan.FromSeconds(input.ReadDouble());

            // Add the event
            events.Add(e);
        }

        /// <summary>
        /// Reads a spawn effect event from the specified input.
        /// </summary>
        /// <param name="input">The <see cref="ContentReader"/>.</param>
        /// <param name="events">The collection of events.</param>
        private void ReadSpawnEffectEvent(ContentReader input, List<IEvent> events)
        {
            // After the shared fields, a sound event ends with an event name. A spawn effect event
            // continues with tag, tracking flag, effect, layer, and DisableTime kept as raw double
            // seconds.
            var e = new SpawnEffectEvent();

            // [String] Name
            e.Name = input.ReadString();

            // [Double] Time
            e.Time = TimeSpan.FromSeconds(input.ReadDouble());

            // [Int32] Transformation Index
            e.TransformationIndex = input.ReadInt32();

            // [Vector2] Position
            e.Position = input.ReadVector2();

            // [Single] Rotation
            e.Rotation = input.ReadSingle();

            // [Vector2] Scale
            e.Scale = input.ReadVector2();

            // [String] Tag
            e.Tag = input.ReadString();

            // [Boolean] TrackJoint
            e.TrackJoint = input.ReadBoolean();

            // [ParticleEffect] Effect
            e.Effect = input.ReadExternalReference<ParticleEffect>();

            // [Int32] Layer
            e.Layer = input.ReadInt32();

            // [Double] DisableTime
            e.DisableTime = input.ReadDouble();

            // Add the event
            events.Add(e);
        }
    }
}
