/*
 * Gives one giant a skeletal view with its own idle choice, terrain-dependent footstep sounds,
 * camera shakes and a glow sound. It does this by overriding hooks that the base representation
 * calls while it plays animations and dispatches skeleton events. The sound and animation hooks
 * return true when they fully handle the event and false to let the base carry on. The
 * skeletal-event hook returns true to let the base keep dispatching, so a step event can both
 * shake the camera and still reach sound handling.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Reus.View.Giants;
using Reus.Settings.Model;
using QuaviBex;
using Reus.Model;
using Reus.Model.Giants;
using Reus.View.Components;
using Reus.View.Common;
using Reus.View.Components;
using QuaviBex.Collections;
using QuaviBex.Animation;
using QuaviBex.Game;
using QuaviBex.Game2D;
using QuaviBex.Graphics;

namespace Reus.View.Giants.Forest
{
    class ForestGiant : SkeletalGiantRepresentation
    {
        public ForestGiant(Reus.Model.Giants.Giant giant)
            : base(giant, "Skeletons/giant_forest!!", "Forest Giant")
        {
            // The base constructor sets the layer to GIANTS; this runs afterwards and overrides
            // it. The value is stored on the composite renderable.
            this.Layer = Layers.TREES;
        }


        protected override bool OnPlayAnimation(PlayAnimationEventArgs e)
        {
            if (e.Name == "Idle variation")
            {
                int idle;
                do
                {
                    // The value 2 is drawn again for as long as the giant has more than two
                    // ambassadors, so that variation is left out when the giant carries three or
                    // more.
                    idle = QuaviBex.RandomHelper.NextInt32(1, 4);
                } while (idle == 2 && this.Model.Ambassadors.Count > 2);
                e.Name = "Idle variation " + idle;
                // Returning false lets the base look up and play the renamed animation.
                return false; // Play the normal animation
            }

            return base.OnPlayAnimation(e);
        }

        protected override bool OnPlaySoundEvent(QuaviBex.SkeletalAnimation.Events.SoundEvent evt, QuaviBex.SrtTransform localTransform)
        {
            if (evt.Name.StartsWith("Lift"))
            {
                int sign = 0;
                if (evt.Name == "Lift1")
                    sign = 1;
                else if (evt.Name == "Lift2")
                    sign = -1;

                // Multiplying by the sign of the horizontal scale makes the chosen neighbour
                // follow the facing. For example, Lift1 with a negative Scale.X gives -1, which
                // means the patch before the current one.
                sign *= Math.Sign(this.Scale.X);

                string soundPath;
                // The surface type of the neighbouring patch picks the suffix of the lift-foot
                // sound event. Any type other than desert or ocean falls back to the forest
                // variant.
                switch (this.Model.Patch.Surface[this.Model.Patch.Index + sign].Type)
                {
                    case PatchType.Desert:    soundPath = "Desert"; break;
                    case PatchType.Ocean: soundPath = "Water"; break;
                    default:                soundPath = "Forest"; break;
                }

                this.AudioManager.PlayEventFireAndForget3D("GNT_Sounds", "Giants/ForestGiant/LiftFoot_" + soundPath,
                    new Vector3(localTransform.Translation, 0), Vector3.Zero, 1);

                return true;
            }
            else if (evt.Name.StartsWith("Step"))
            {
                int sign = 0;
                if (evt.Name == "Step1")
                    sign = 1;
                else if (evt.Name == "Step2")
                    sign = -1;

                sign *= Math.Sign(this.Scale.X);

                // This stays null for other surface types, so only the basic footstep plays.
                string modifierPath = null;

                switch (this.Model.Patch.Surface[this.Model.Patch.Index + sign].Type)
                {
                    case PatchType.Desert:
                        modifierPath = "FootCrunch";
                        break;
                    case PatchType.Ocean:
                        modifierPath = "Underwater"; 
                        break;
                }

                this.AudioManager.PlayEventFireAndForget3D("GNT_Sounds", "Giants/ForestGiant/Footstep_Basic",
                    new Vector3(localTransform.Translation, 0), Vector3.Zero, 1);

                // The modifier sound is layered on top of the basic footstep at the same position.
                if(!string.IsNullOrEmpty(modifierPath))
                    this.AudioManager.PlayEventFireAndForget3D("GNT_Sounds", "Giants/ForestGiant/FootStep_" + modifierPath,
                        new Vector3(localTransform.Translation, 0), Vector3.Zero, 1);

                return true;
            }

            return base.OnPlaySoundEvent(evt, localTransform);
        }

        protected override bool OnSkeletalEvent(QuaviBex.SkeletalAnimation.Events.IEvent evt)
        {
            // Checks run in order: Land, then Stomp, then names starting with Step, and the first
            // match wins. Land uses the longest middle duration and the largest final value, and
            // Step uses the shortest and smallest.
            if(evt.Name.Contains("Land"))
            {
                this.cameraController.CreateCameraShakeEvent(
                    this.Model.Patch.GetRelativeCoordinate(0.5f),
                    TimeSpan.FromSeconds(0.05), 
                    TimeSpan.FromSeconds(0.5), 
                    TimeSpan.FromSeconds(0.05),
                    0.8f);
                // Returning true lets the base go on dispatching the same event by type, such as a
                // sound event.
                return true;
            }
            if (evt.Name.Contains("Stomp"))
            {
                this.cameraController.CreateCameraShakeEvent(
                    this.Model.Patch.GetRelativeCoordinate(0.5f),
                    TimeSpan.FromSeconds(0.05),
                    TimeSpan.FromSeconds(0.2),
                    TimeSpan.FromSeconds(0.05),
                    0.5f);
                return true;
            }
            if (evt.Name.StartsWith("Step"))
            {
                this.cameraController.CreateCameraShakeEvent(
                    this.Model.Patch.GetRelativeCoordinate(0.5f),
                    TimeSpan.FromSeconds(0.05),
                    TimeSpan.FromSeconds(0.1),
                    TimeSpan.FromSeconds(0.05),
                    0.3f);
                return true;
            }

            return base.OnSkeletalEvent(evt);
        }

        /// <summary>
        /// The glow sound goes through PlaySoundEvent, so it is tracked and stopped if the view
        /// unloads. Every other trigger name falls through to the base.
        /// </summary>
        protected override void OnTriggered(string name)
        {
            if (name == "CreateForestGlow")
            {
                var instance = this.AudioManager.CreateEvent("GNT_Sounds", "Giants/ForestGiant/CreateForest_Glow");
                instance.Position = new Vector3(this.Skeleton.Transform.WorldPosition, 0);
                this.PlaySoundEvent(instance);
            }
            else
            {
                base.OnTriggered(name);
            }
        }
    }
}
