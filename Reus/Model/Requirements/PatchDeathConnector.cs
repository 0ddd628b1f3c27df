/*
 * Keeps an IsValid flag for one patch by re-running a predicate each time the chosen patch
 * property changes, raising IsValidChanged only when the result flips.
 */
using System;

namespace Reus.Model.Requirements
{
	/// <summary>
	/// Implements an <see cref="IDeathConnector"/> that connects to some property of a patch instance.
	/// </summary>
	class PatchDeathConnector : IDeathConnector
	{
		private bool isValid;
		
		private readonly Patch              patch;
		private readonly PatchProperties    patchProperty;
		private readonly Func<Patch, bool>  validationFunc;

		private EventHandler<PropertyChangedEventArgs<PatchProperties>> changeDelegate;

		public bool IsValid
		{
			get { return this.isValid; }
			set
			{
				// Repeated equal results are ignored, so listeners hear only transitions.
				if(this.isValid == value)
					return;

				this.isValid = value;
				if(this.IsValidChanged != null)
					this.IsValidChanged(this, EventArgs.Empty);
				
			}
		}

		public event EventHandler IsValidChanged = delegate {  };

		public PatchDeathConnector(Patch patch, PatchProperties patchProperty, Func<Patch, bool> validationFunc)
		{
			this.patch          = patch;
			this.patchProperty   = patchProperty;
			this.validationFunc = validationFunc;

			patch.PropertyChanged[patchProperty] += this.OnPatchPropertyChanged;
			// Set through the field, so the starting value raises no IsValidChanged.
			this.isValid = validationFunc(patch);
		}

		// Recalculates the patch validity.
		private void OnPatchPropertyChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
		{
			this.IsValid = this.validationFunc(this.patch);
		}
		
		public void Dispose()
		{
			// Unsubscribing is required, or the patch keeps calling this connector after it is
			// discarded.
			this.patch.PropertyChanged[this.patchProperty] -= this.OnPatchPropertyChanged;
		}
	}
}
