/*
 * Marks a flora evolution as available exactly when its validation listener reports it valid.
 */
using Reus.Model.Requirements;
using Reus.Settings.Model;

namespace Reus.Model.Flora
{
    internal class FloraEvolutionAdvertiser : NatureAssetEvolutionAdvertiser<FloraAssetDefinition>
    {
        public FloraEvolutionAdvertiser(FloraAsset asset, NatureAssetEvolution<FloraAssetDefinition> evolution) : base(asset, evolution)
        {
            // The constructor sets availability right away.
            this.UpdateAvailability();
        }

        public override void UpdateAvailability()
        {
            this.IsAvailable = this.EvolutionValidationListener.IsValid;
        }
    }
}
