/*
 * A depleting abundance bonus on a patch: construction adds the bonus to the patch's Abundance,
 * and each Update drains Amount until it runs out and the bonus is removed.
 */
namespace Reus.Model
{
    using Microsoft.Xna.Framework;

    public class FishPile : PatchItem, IUpdateablePatchItem
    {
        AdditiveValueChainModifier bonus;
        public FishPile(Patch patch, AdditiveValueChainModifier bonus)
            :
            base(patch)
        {
            this.bonus = bonus;
            patch.Abundance.Add(bonus);
        }

        public FishPile(Patch patch, AdditiveValueChainModifier bonus, float amount, float decreaseSpeed)
            :
            this(patch, bonus)
        {
            this.Amount = amount;
            this.DecreaseSpeed = decreaseSpeed;
        }

        public float Amount
        {
            get;
            set;
        }

        public float DecreaseSpeed
        {
            get;
            set;
        }

        public bool Update(GameTime gameTime)
        {
            // Amount falls by DecreaseSpeed per second, so Amount 10 with DecreaseSpeed 0.5 lasts
            // 20 seconds. With the two-argument constructor Amount stays 0, so the first Update
            // removes the bonus.
            this.Amount = this.Amount - (float)gameTime.ElapsedGameTime.TotalSeconds * DecreaseSpeed;

            if (this.Amount <= 0)
            {
                this.Patch.Abundance.Remove(this.bonus);
                return true;
            }
            return false;
        }
    }
}
