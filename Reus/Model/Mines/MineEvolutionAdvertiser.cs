/*
 * Advertises a mine evolution, keeping IsAvailable equal to what the evolution's validation
 * listener reports.
 */
namespace Reus.Model.Mines
{
    using Reus.Model.Requirements;

    internal class MineEvolutionAdvertiser : NatureAssetEvolutionAdvertiser<MineDefinition>
    {
        public MineEvolutionAdvertiser(MineAsset asset, Flora.NatureAssetEvolution<MineDefinition> evolution) : base(asset, evolution)
        {
            // Availability is set once at construction, after the base constructor has run.
            this.UpdateAvailability();
        }

        public override void UpdateAvailability()
        {
            this.IsAvailable = this.EvolutionValidationListener.IsValid;
        }
    }
}
