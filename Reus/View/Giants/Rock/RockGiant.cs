/*
 * Rock variant of the skeletal giant view, drawn at scale 0.125 and placed 20 below the giant
 * layer. It picks numbered idle variations and plays lift and footstep sounds, each with a
 * surface-specific layer taken from a nearby patch. It also turns skeletal events into camera
 * shakes that grow stronger from foot events to Impact1 to Impact2.
 */
namespace Reus.View.Giants.Rock
{
    using Microsoft.Xna.Framework;

    using Model.Giants;

    using Reus.Model;
    using Reus.Settings.Model;

    using QuaviBex;
    using QuaviBex.SkeletalAnimation.Events;

    internal class RockGiant : SkeletalGiantRepresentation
    {
        public RockGiant(Giant model)
            : base(model, @"Skeletons/giant_rock!!", "Rock Giant")
        {
            // 1/6 times 0.75 gives 0.125 on both axes; the positive X sign is what the sound
            // handlers multiply their patch offsets by.
            this.Scale = new Vector2(1f / 6f) * 0.75f;
            this.Layer = Layers.Giant - 20;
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

                offset *= System.Math.Sign(this.Scale.X);

                string bypatchstring = null;
                // Same patch choice as for lifts on the other giants: Lift1 is one patch ahead and
                // Lift2 one behind, mirrored by the sign of Scale.X.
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

                AudioManager.PlayEventFireAndForget3D("GNT_Sounds", "Giants/MountainGiant/LiftFoot", new Vector3(localTransform.Translation, 0), Vector3.Zero, 1f);
                if(!string.IsNullOrEmpty(bypatchstring))
                    AudioManager.PlayEventFireAndForget3D("GNT_Sounds", "Giants/MountainGiant/LiftFoot_" + bypatchstring, new Vector3(localTransform.Translation, 0), Vector3.Zero, 1f);

                return true;
            }

            if (evt.Name.StartsWith("Step"))
            {
                // Steps look further ahead than lifts: Step1 uses the next patch and Step2 the one
                // after it, so with the positive scale set in the constructor Step2 reads Index +
                // 2; any other Step name uses the own patch.
                var offset = 0;
                if (evt.Name == "Step1")
                {
                    offset = 1;
                }
                else if (evt.Name == "Step2")
                {
                    offset = 2;
                }

                offset *= System.Math.Sign(this.Scale.X);

                string bypatchstring = null;
                // Only forest and ocean patches add a second footstep layer; a desert patch gets
                // just the generic footstep here, unlike the lift sounds.
                switch (this.Model.Patch.Surface[this.Model.Patch.Index + offset].Type)
                {
                    case PatchType.Forest:
                        bypatchstring = "FootCrunch";
                        break;
                    case PatchType.Ocean:
                        bypatchstring = "Underwater";
                        break;
                }

                AudioManager.PlayEventFireAndForget3D("GNT_Sounds", "Giants/MountainGiant/Footstep", new Vector3(localTransform.Translation, 0), Vector3.Zero, 1f);
                if (!string.IsNullOrEmpty(bypatchstring))
                    AudioManager.PlayEventFireAndForget3D("GNT_Sounds", "Giants/MountainGiant/Footstep_" + bypatchstring, new Vector3(localTransform.Translation, 0), Vector3.Zero, 1f);
                return true;
            }

            return base.OnPlaySoundEvent(evt, localTransform);
        }

        protected override bool OnSkeletalEvent(IEvent evt)
        {
            // Names are checked in order and matched by substring, so a name that contains both
            // Foot and an impact word gets only the light foot shake.
            if (evt.Name.Contains("Foot"))
            {
                this.cameraController.CreateCameraShakeEvent(this.Model.Patch.GetRelativeCoordinate(0.5f), System.TimeSpan.FromSeconds(0.05), System.TimeSpan.FromSeconds(0.1), System.TimeSpan.FromSeconds(0.05), 0.4f);
                return true;
            }
            if(evt.Name.Contains("Impact1"))
            {
                // Impact shakes use longer time spans and a larger final argument than the foot
                // shake, 1.6 against 0.4; Impact2 doubles it again to 3.2.
                this.cameraController.CreateCameraShakeEvent(this.Model.Patch.GetRelativeCoordinate(0.5f), System.TimeSpan.FromSeconds(0.01), System.TimeSpan.FromSeconds(0.2), System.TimeSpan.FromSeconds(2), 1.6f);
                return true;
            }
            if(evt.Name.Contains("Impact2"))
            {
                this.cameraController.CreateCameraShakeEvent(this.Model.Patch.GetRelativeCoordinate(0.5f), System.TimeSpan.FromSeconds(0.01), System.TimeSpan.FromSeconds(0.4), System.TimeSpan.FromSeconds(2.5), 3.2f);
                return true;
            }

            return base.OnSkeletalEvent(evt);
        }
    }
}
