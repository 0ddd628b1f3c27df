/*
 * Gives weather code access to the planet's parameters, and forwards ParametersChanged
 * subscriptions straight to the planet's event.
 */
using System;

namespace Reus.Model
{
	public class Weather
	{
		private readonly Planet planet;

		public event EventHandler<EventArgs> ParametersChanged
		{
			// Handlers are stored on the planet, not on this object.
			add { planet.ParametersChanged += value; }
			remove { planet.ParametersChanged -= value; }
		}

		public Settings.Model.Parameters Parameters { get { return planet.Parameters; } }

		public Weather(Planet planet)
		{
			this.planet = planet;
		}

		private void OnParametersChanged()
		{
			
		}

	}
}
