namespace Reus.Model.Aura
{
    /// <summary>
    /// Auras that are created from Nature Assets.
    /// </summary>
    internal abstract class AssetAura : Aura
    {
        public Asset Owner;

        public AssetAura(float position, float width, AuraTarget target, Planet planet, Asset asset) : base(position, width, target, planet)
        {
            this.Owner = asset;
        }
    }
}
