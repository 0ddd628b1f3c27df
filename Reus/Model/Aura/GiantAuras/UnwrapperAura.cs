/*
 * Giant aura that carries an unwrap decrease rate, given per second, set through the constructor
 * alongside the usual position, width, target, planet and owning giant.
 */
namespace Reus.Model.Aura.GiantAuras
{
    using Microsoft.Xna.Framework;

    using Model.Giants;

    using QuaviBex.Extensions;

    internal class UnwrapperAura : GiantAura
    {
        public float UnwrapDecreasePerSecond { get; set; }

        public UnwrapperAura(float position, float width, AuraTarget target, Planet planet, Giant owner, float unwrapDecreasePerSecond)
            : base(position, width, target, planet, owner)
        {
            this.UnwrapDecreasePerSecond = unwrapDecreasePerSecond;
        }

        public override void UpdateAura(GameTime gameTime)
        {
        }
    }
}
