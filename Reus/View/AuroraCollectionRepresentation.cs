/*
 * Keeps one AuroraRepresentation child for each aurora on the planet. At load it creates children
 * for the auroras that already exist. After that, the collection's change events add children for
 * new auroras and shut down the particles of removed ones. Enumerating the object yields only
 * those aurora children.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Reus.Model;
using QuaviBex;
using QuaviBex.Extensions;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View
{
	class AuroraCollectionRepresentation : GameObject, IEnumerable<AuroraRepresentation>
	{
		private Planet planet;

		protected override void OnLoad()
		{
			base.OnLoad();

			this.planet = Environment.Services.GetService<Planet>();
			planet.Auroras.Foreach(a => AddAurora(a, false));
			planet.Auroras.CollectionChanged += OnAuroraCollectionChanged;

		}

		void OnAuroraCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// A single event may carry both new and old items. New ones are added before old ones
			// are handled.
			if (e.NewItems != null)
				e.NewItems.OfType<Aurora>().Foreach(a => AddAurora(a, true));

			if (e.OldItems != null)
				e.OldItems.OfType<Aurora>().Foreach(RemoveAurora);
				
		}

		private void AddAurora(Aurora aurora, bool animate)
		{
			Children.Add(new AuroraRepresentation(aurora));
		}
		
		private void RemoveAurora(Aurora aurora)
		{
			// Takes the aurora child created for the removed model; it throws if there is none.
			var glow = Children.OfType<AuroraRepresentation>().First(c => c.Model == aurora);

			// Removal only disables the particle system. The child stays in Children and is still
			// enumerated.
			glow.Components.FindComponent<ParticleSystemComponent>().IsEnabled = false;
		}

		/// <summary>
		/// The new keyword hides the base enumerator, so typed enumeration yields only aurora
		/// children.
		/// </summary>
		public new IEnumerator<AuroraRepresentation> GetEnumerator()
		{
			return Children.OfType<AuroraRepresentation>().GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
