/*
 * Base for objects that advertise whether an asset may evolve into a target definition. It
 * combines the target's own requirements and the evolution's extra requirements into one AND
 * connector. Whenever that connector's validity changes, it calls the subclass's
 * UpdateAvailability. IsAvailable raises IsAvailableChanged only on a real change, and Dispose
 * releases the connector.
 */
using System;
using System.Linq;
using Reus.Model.Flora;
using QuaviBex;
using QuaviBex.Extensions;

namespace Reus.Model.Requirements
{
	internal abstract class NatureAssetEvolutionAdvertiser<T> : INatureAssetEvolutionAdvertiser, IDisposable
		where T : NatureAssetDefinition
	{
		private readonly NatureAsset asset;
		private readonly NatureAssetEvolution<T> evolution;
		private readonly IDeathConnector evolutionCheck;
		private bool isAvailable;
		#region INatureAssetEvolutionAdvertiser
		public event EventHandler IsAvailableChanged;
		public NatureAssetEvolution<T> Evolution { get { return evolution; } }
		public NatureAsset Asset { get { return asset; } }
		public string Tooltip { get { return Evolution.Tooltip; } } 
		#endregion

		protected IDeathConnector EvolutionValidationListener {
			get { return evolutionCheck; }
		}

		public NatureAssetDefinition EvolutionDefinition {
			get { return Evolution.Asset; }
		}

		protected NatureAssetEvolutionAdvertiser (NatureAsset asset, NatureAssetEvolution<T> evolution)
		{
			this.asset = asset;
			this.evolution = evolution;

			// Mash together all requirements for the eventual evolution
			var evolutionRequirements = evolution.Asset.Requirements
				.Concat (evolution.Requirements)
				.Select (r => r.CreateEvolutionValidator (asset, (NatureAssetDefinition)evolution.Asset));

			evolutionCheck = new AndDeathConnector(evolutionRequirements.NotNull());
			// Only later changes reach UpdateAvailability through this event, so IsAvailable stays
			// false until a subclass evaluates it.
			evolutionCheck.IsValidChanged += OnIsValidChanged;
		}

		private void OnIsValidChanged (object sender, EventArgs e)
		{
			UpdateAvailability();
		}

		public virtual void Dispose ()
		{
			evolutionCheck.Dispose ();
		}
		
		public abstract void UpdateAvailability ();
		
		public bool IsAvailable {
			get { return isAvailable; }
			protected set {
				if (isAvailable == value) {
					return;
				}

				isAvailable = value;
				OnIsAvailableChanged ();
			}
		}
		
		private void OnIsAvailableChanged ()
		{
			if (IsAvailableChanged != null) {
				IsAvailableChanged (this, EventArgs.Empty);
			}
		}
	}
}
