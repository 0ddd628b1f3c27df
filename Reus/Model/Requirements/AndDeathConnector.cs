/*
 * Combines several death connectors with a logical AND. It is valid only while every child is
 * valid, and an empty set counts as valid. It forwards a change event only when that combined
 * result actually flips.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Reus.Model.Requirements
{
	class AndDeathConnector : IDeathConnector
	{
		private readonly IDeathConnector[] deathConnectors;
		private bool isValid;

		public AndDeathConnector(IEnumerable<IDeathConnector> deathConnectors)
		{
			this.deathConnectors = deathConnectors.ToArray();
			// The starting value is set on the field directly, so building the connector raises no
			// event.
			this.isValid = this.deathConnectors.All(c => c.IsValid);

			foreach (var child in this.deathConnectors)
				child.IsValidChanged += OnChildIsValidChanged;
		}

		private void OnChildIsValidChanged(object sender, EventArgs e)
		{
			this.IsValid = deathConnectors.All(c => c.IsValid);
		}

		#region Implementation of IDisposable

		/// <summary>
		/// Disposes every child connector, so this instance owns the children it was given.
		/// </summary>
		public void Dispose()
		{
			foreach (var child in this.deathConnectors)
				child.Dispose();
		}

		#endregion

		#region IDeathConnetor implementation

		public bool IsValid
		{
			get { return this.isValid; }
			private set
			{
				// Repeated child notifications that leave the combined result unchanged are
				// dropped here.
				if (this.isValid == value)
					return;

				this.isValid = value;
				if (this.IsValidChanged != null)
					this.IsValidChanged(this, EventArgs.Empty);
			}
		}

		public event EventHandler IsValidChanged;

		#endregion
	}
}
