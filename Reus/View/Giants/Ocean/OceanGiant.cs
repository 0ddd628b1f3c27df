/*
 * Ocean variant of the skeletal giant view: it uses the ocean skeleton, does not flip, and sits on
 * the giant layer. Its animation hook picks a numbered idle variation and switches to a left walk
 * when the model's velocity is positive. Its sound hook plays foot-lift sounds, with a second
 * layer chosen by the patch beside the lifting foot.
 */
namespace Reus.View.Giants.Ocean
{
    using Model.Giants;

    using Reus.Model;
    using Reus.Settings.Model;

    using QuaviBex;
    using QuaviBex.SkeletalAnimation.Events;

    internal class OceanGiant : SkeletalGiantRepresentation
    {
        public OceanGiant(Giant model)
            : base(model, @"Skeletons/giant_ocean", "Ocean Giant")
        {
            this.AllowFlip = false;

            this.Scale = new Microsoft.Xna.Framework.Vector2(this.Scale.X, this.Scale.Y);
            this.Layer = Layers.Giant;
        }

        protected override bool OnPlayAnimation(PlayAnimationEventArgs e)
        {
            if (e.Name == "Idle variation")
            {
                // A generic idle variation request is renamed to a numbered one from
                // RandomHelper.NextInt32(1, 4), and false is returned without passing the event to
                // the base.
                e.Name = "Idle variation " + RandomHelper.NextInt32(1, 4);
                return false;
            }

            if (e.Name == "Walk")
            {
                if (this.Model.Velocity > 0)
                {
                    e.Name = "Walk (left)";
                }

                return this.Model.Animation.CurrentAnimation == "Walk" && false;
            }

            return base.OnPlayAnimation(e);
        }

        protected override bool OnPlaySoundEvent(SoundEvent evt, SrtTransform localTransform)
        {
            if (evt.Name.StartsWith("Lift"))
            {
                // Lift1 checks the next patch, Lift2 the previous one, and any other Lift name the
                // giant's own patch. The sign of the horizontal scale mirrors this, so Lift1 with
                // a negative Scale.X looks at Index - 1, and a zero scale always gives the own
                // patch.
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
                // Only desert, ocean and forest patches add a second, surface-specific sound; any
                // other type leaves the string null, and only the generic lift sound plays.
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
                    new Microsoft.Xna.Framework.Vector3(localTransform.Translation, 0),
                    Microsoft.Xna.Framework.Vector3.Zero,
                    1f);
                if(!string.IsNullOrEmpty(bypatchstring))
                    AudioManager.PlayEventFireAndForget3D(
                        "GNT_Sounds",
                        "Giants/MountainGiant/LiftFoot_" + bypatchstring,
                        new Microsoft.Xna.Framework.Vector3(localTransform.Translation, 0),
                        Microsoft.Xna.Framework.Vector3.Zero,
                        1f);
                // Lift events end here and do not reach the base handler.
                return true;
            }

            return base.OnPlaySoundEvent(evt, localTransform);
        }
    }
}
