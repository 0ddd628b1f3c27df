/*
 * Swamp variant of the skeletal giant view, drawn 40 above the giant layer and lowered by 8 after
 * loading. It picks a numbered idle variation and plays foot-lift sounds, with a surface-specific
 * layer taken from the patch beside the lifting foot, in the same way as the ocean and rock
 * giants.
 */
namespace Reus.View.Giants.Swamp
{
    using Microsoft.Xna.Framework;

    using Reus.Model;
    using Reus.Model.Giants;
    using Reus.Settings.Model;
    using Reus.View.Components;

    using QuaviBex;
    using QuaviBex.SkeletalAnimation.Events;

    internal class SwampGiant : SkeletalGiantRepresentation
    {
        public SwampGiant(Giant model)
            : base(model, @"Skeletons/giant_swamp!!", "Swamp Giant")
        {
            this.Layer = Layers.Giant + 40;
        }

        protected override void OnLoad()
        {
            base.OnLoad();
            // Runs after base.OnLoad, so the -8 is added to the vertical displacement that the
            // base load leaves, instead of being set before it.
            this.surfacePosition.VerticalDisplacement += -8;
        }

        protected override bool OnPlayAnimation(PlayAnimationEventArgs e)
        {
            if (e.Name == "Idle variation")
            {
                e.Name = "Idle variation " + RandomHelper.NextInt32(1, 4);
                return false;
            }

            return base.OnPlayAnimation(e);
        }

        protected override bool OnPlaySoundEvent(SoundEvent evt, SrtTransform localTransform)
        {
            if (evt.Name.StartsWith("Lift"))
            {
                var offset = 0;
                if (evt.Name == "Lift1")
                {
                    offset = 1;
                }
                else if (evt.Name == "Lift2")
                {
                    offset = -1;
                }

                // With a negative Scale.X the offsets swap, so Lift1 then checks Index - 1 and
                // Lift2 checks Index + 1.
                offset *= System.Math.Sign(this.Scale.X);

                string bypatchstring = null;
                switch (this.Model.Patch.Surface[this.Model.Patch.Index + offset].Type)
                {
                    case PatchType.Desert:
                        bypatchstring = "Desert";
                        break;
                    case PatchType.Ocean:
                        bypatchstring = "Water";
                        break;
                    case PatchType.Forest:
                        bypatchstring = "Forest";
                        break;
                }

                AudioManager.PlayEventFireAndForget3D(
                    "GNT_Sounds",
                    "Giants/MountainGiant/LiftFoot",
                    new Vector3(localTransform.Translation, 0),
                    Vector3.Zero,
                    1f);
                // The surface layer plays only on desert, ocean or forest patches, while the
                // generic lift sound plays for every Lift event.
                if (!string.IsNullOrEmpty(bypatchstring))
                    AudioManager.PlayEventFireAndForget3D(
                        "GNT_Sounds",
                        "Giants/MountainGiant/LiftFoot_" + bypatchstring,
                        new Vector3(localTransform.Translation, 0),
                        Vector3.Zero,
                        1f);
                return true;
            }

            return base.OnPlaySoundEvent(evt, localTransform);
        }
    }
}
