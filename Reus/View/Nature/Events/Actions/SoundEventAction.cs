/*
 * Plays a one-shot 3D sound event at the world position of the asset's representation, and returns
 * early for placeholder flora assets so they make no sound.
 */
using Reus.Model;
using Microsoft.Xna.Framework;
using QuaviBex.Audio;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Nature.Events.Actions
{
    class SoundEventAction : IEventAction
    {
        public string SoundEvent { get; set; }

        public void Fire(Asset asset, GameObject assetRep)
        {
            if (asset is PlaceholderAsset<FloraAsset>) { return; }
            
            var audio = assetRep.Environment.Services.GetService<AudioManager>();
            var tf = assetRep.Components.FindComponent<TransformComponent>();
            // The 2D world position is lifted to 3D with zero depth and zero velocity.
            audio.PlayEventFireAndForget3D("GNT_Sounds", SoundEvent, new Vector3(tf.WorldPosition, 0), Vector3.Zero, 1);
        }
    }
}
