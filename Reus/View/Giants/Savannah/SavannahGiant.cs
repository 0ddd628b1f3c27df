/*
 * Savannah variant of the skeletal giant view, using the savannah skeleton and drawn 60 above the
 * giant layer.
 */
namespace Reus.View.Giants.Savannah
{
    using Microsoft.Xna.Framework;

    using Reus.Model;
    using Reus.View.Components;

    using QuaviBex;

    using IRepresentation = Reus.View.Common.IRepresentation<Model.Giants.Giant>;

    internal class SavannahGiant : SkeletalGiantRepresentation
    {
        public SavannahGiant(Reus.Model.Giants.Giant model)
            : base(model, @"Skeletons/giant_savannah!!", "Savannah Giant")
        {
            this.Layer = Layers.Giant + 60;
        }

        protected override bool OnPlayAnimation(Reus.Model.Giants.PlayAnimationEventArgs e)
        {
            if (e.Name == "Idle variation")
            {
                // An idle variation request is mapped to plain Idle, not to a random numbered
                // variation.
                e.Name = "Idle";
                return false;
            }

            return base.OnPlayAnimation(e);
        }
    }
}
