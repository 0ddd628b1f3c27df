/*
 * Keeps the audio manager's single listener in step with the owner's world transform, so a 2D
 * object drives positional audio. OnLoad fetches the listener. AfterLoad then finds the transform
 * provider, subscribes to its changes and writes the first values, relying on OnLoad having set
 * the listener. OnUnload unsubscribes.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;

using QuaviBex.Audio;
using QuaviBex.Game;
using GameComponent = QuaviBex.Game.GameComponent;

namespace QuaviBex.Game2D
{
    public class AudioListenerComponent : GameComponent
    {
        /// <summary>
        /// The height is kept in the owner's property store, so it is read and written through
        /// Owner rather than a field.
        /// </summary>
        public static readonly GamePropertyMetadata<float> AudioHeightPropertyMeta =
                        GamePropertyDatabase.CreateProperty("AudioHeight",
                                                            "Audio",
                                                            "The height of the listener",
                                                            0.0f);

        private ITransformProvider provider;
        private AudioListener listener;

        public float AudioHeight
        {
            get
            {
                return Owner.GetValue(AudioHeightPropertyMeta);
            }
            set
            {
                Owner.SetValue(AudioHeightPropertyMeta, value);
            }
        }

        protected internal override void AfterLoad()
        {
            base.AfterLoad();
            provider = Owner.Components.FindComponent<ITransformProvider>();
            provider.WorldTransformChanged += OnWorldTransformChanged;
            UpdateFromTransform();
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            listener = Owner.Environment.Services.GetService<QuaviBex.Audio.AudioManager>().Listener;
        }

        protected override void OnUnload()
        {
            base.OnUnload();
            provider.WorldTransformChanged -= OnWorldTransformChanged;
        }

        private void OnWorldTransformChanged(object sender, EventArgs e)
        {
            UpdateFromTransform();
        }

        private void UpdateFromTransform()
        {
            // The 2D world position sits in the X-Y plane at a fixed Z of 50. Up is the local Y
            // axis carried through the world transform, so it turns with the object. The listener
            // always faces -Z with zero velocity.
            listener.Position = new Vector3(provider.WorldPosition, 50f);
            listener.Up = new Vector3(ITransformProviderEx.TransformVector(provider, Vector2.UnitY), 0);
            listener.Forward = -Vector3.UnitZ;
            listener.Velocity = Vector3.Zero;
        }
    }
}
