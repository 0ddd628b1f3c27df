/*
 * Shows a civilization's population growth as a particle effect at its centre, polling the model
 * on every tick instead of reacting to events. OnLoad registers with the Ticker, and OnUnload
 * removes the registration and releases the particles. Each tick compares the growth value with
 * the last one seen. A change of sign retires the current emitter, and a non-zero new value
 * creates an upward or downward emitter if none exists and rescales it.
 */
using System;
using Reus.View.Common;
using Reus.View.Components;
using Microsoft.Xna.Framework;
using Reus.Model.Civilizations;
using QuaviBex;
using QuaviBex.Collections;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Civilizations
{
	class PopulationGrowth : GameObject, ISynchronousTickable
	{
		public Civilization Model { get; private set; }

		private GameObject populationParticles;
		private float previousPopulationParticles;
		IndexedListNode<ISynchronousTickable> tickerEntry;

		public PopulationGrowth(Civilization model)
		{
			Model = model;
		}

		protected override void OnLoad()
		{
			base.OnLoad();

			tickerEntry = Environment.Services.GetService<Ticker>().RegisterTickable(this);
		}

		protected override void OnUnload()
		{
			base.OnUnload();
			tickerEntry.Remove();
			DestroyPopulationParticles();
			// The reset makes the next load treat any non-zero growth as a change and build a new
			// emitter.
			previousPopulationParticles = 0f;
		}

		void OnPopulationGrowthChanged()
		{
			var newValue = (float)Model.PopulationGrowth;

			// A sign change, e.g. 0.4 to -0.2, retires the emitter so that one with the other
			// particle effect is created below.
			if (Math.Sign(previousPopulationParticles) != Math.Sign(newValue)) {
				DestroyPopulationParticles();
			}

			if (previousPopulationParticles == newValue) {
				return;
			}

			previousPopulationParticles = newValue;

			if (newValue == 0)
				return;

			if (populationParticles == null)
			{
				populationParticles = new GameObject(Model.Name+".PopulationParticles");
				populationParticles.Components.AddComponent(new Spatial2D());
				populationParticles.Components.AddComponent(new SurfacePositionComponent(Model.Center, 0.5f, 2f, true, 1f));
				populationParticles.Components.AddComponent(new ParticleSystemComponent(newValue > 0 ? "Particles/pop_up" : "Particles/pop_down", 3001, 0f));
				populationParticles.Initialize(Environment);
			}
			// Scale grows with magnitude: growth 0.6 or -0.6 gives 0.2 + 0.3 = 0.5.
			populationParticles.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(0.2f+Math.Abs(newValue * 0.5f)));
		}

		private void DestroyPopulationParticles()
		{
			if (populationParticles != null) {
				var particleSystemComponent = populationParticles.Components.FindComponent<ParticleSystemComponent>();
				// Stopping emission and setting DestroyOnEmpty lets live particles finish before
				// the object is removed. Clearing the field allows a fresh emitter to be built.
				particleSystemComponent.IsEnabled = false;
				particleSystemComponent.DestroyOnEmpty = true;
				populationParticles = null;
			}
		}

		public void Tick(GameTime gameTime)
		{
		    OnPopulationGrowthChanged();
		}
	}
}
