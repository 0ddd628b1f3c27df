/*
 * Aura variant that records the giant it belongs to, so subclasses can read Owner to follow or
 * affect that giant.
 */
namespace Reus.Model.Aura
{
    using Model.Giants;


    internal abstract class GiantAura : Aura
    {
        public Giant Owner { get; set; }

        public GiantAura(float position, float width, AuraTarget target, Planet planet, Giant owner) : base(position, width, target, planet)
        {
            this.Owner = owner;
        }
    }
}
