using System.Linq;
using QuaviBex.Extensions;
using Reus.Model.Aspects;

namespace Reus.Model.Giants.States
{
    /// <summary>
    /// Base of the states that plant an aspect on the special asset of their destination patch.
    /// </summary>
    public abstract class AspectState : CoroutineState
    {
        private readonly IAbilitySettingsContainer<AspectAbilitySettingsLevel, AbilitySettings> aspectSettings;
        protected readonly Reus.Settings.Model.Ability ab;

        protected AspectState(IAbilitySettingsContainer<AspectAbilitySettingsLevel, AbilitySettings> settings, Reus.Settings.Model.Ability ability, Patch destination)
        {
            aspectSettings = settings;
            ab = ability;
            Destination = destination;
        }

        public Patch Destination { get; private set; }

        public Reus.Settings.Model.Ability Ability { get { return ab; } }

        public override string Name { get { return ab.ToString(); } }

        /// <summary>
        /// Adds the given aspect, or else a random one of the giant's level that fits, to the
        /// destination's special asset, due now: the genes controller activates it, as it does
        /// every aspect added to an asset on the surface. An asset with no free aspect slot, or no
        /// fitting aspect, gets nothing.
        /// </summary>
        protected void PlantGenes(Giant giant, IAspectHandleProvider aspect = null)
        {
            var asset = Destination.SpecialAsset;
            if (asset == null || asset.Aspects.Count >= asset.Definition.MaximumAspects)
                return;
            if (aspect == null)
            {
                var fitting = ModelSettings.Instance.AspectParams.GetByNameAndValid(
                    aspectSettings.GetLevel(giant, ab).Aspects, asset.Definition, Destination, asset).ToArray();
                if (fitting.Length == 0)
                    return;
                aspect = fitting.RandomEntry();
            }
            var gene = new Aspect(Destination, aspect, giant.Planet.GameTime);
            asset.Aspects.Add(gene);
        }
    }
}
