/*
 * Shows rain over each non-ocean patch whose Water is above zero, and follows every surface
 * patch's Water changes. OnLoad subscribes to each patch and sets its rain at once. Each change
 * then reruns UpdateRain, which either adds a rain child to the owner or lets an existing one
 * fade.
 */
using System.Collections.Generic;
using QuaviBex.Game;
using QuaviBex.Game2D;
using Reus.Model;
using Reus.Settings.Model;

namespace Reus.View.Components
{
	/// <summary>
	/// Lets it rain above every land patch that receives rain (Water above 0); the rain stops
	/// gently when the patch dries up.
	/// </summary>
	public class WeatherController : GameComponent2D
	{
		/// <summary>
		/// Holds the patches whose rain is on. A patch leaves this map as soon as its rain starts
		/// fading, so if rain returns the patch gets a fresh object while the old one is still
		/// fading.
		/// </summary>
		private readonly Dictionary<Patch, GameObject> rain = new Dictionary<Patch, GameObject>();
		private Planet planet;

		protected override void OnLoad()
		{
			base.OnLoad();
			this.planet = Owner.Environment.Services.GetService<Planet>();
			foreach (Patch patch in this.planet.Surface)
			{
				patch.PropertyChanged[PatchProperties.Water] += this.OnWaterChanged;
				this.UpdateRain(patch);
			}
		}

		protected override void OnUnload()
		{
			foreach (Patch patch in this.planet.Surface)
				patch.PropertyChanged[PatchProperties.Water] -= this.OnWaterChanged;
			base.OnUnload();
		}

		private void OnWaterChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
		{
			this.UpdateRain((Patch)sender);
		}

		private void UpdateRain(Patch patch)
		{
			// Ocean patches never get rain, whatever their Water.
			bool raining = patch.Water > 0 && patch.Type != PatchType.Ocean;
			GameObject cloud;
			bool hasRain = this.rain.TryGetValue(patch, out cloud);
			if (raining && !hasRain)
			{
				cloud = new GameObject("Rain");
				cloud.Components.AddComponent(new SurfacePositionComponent(patch, 0.5f, 1f) { VerticalDisplacement = 60f });
				cloud.Components.AddComponent(new ParticleSystemComponent("Particles/Particles/rain", RenderLayers.Units + 1));
				Owner.Children.Add(cloud);
				this.rain.Add(patch, cloud);
			}
			else if (!raining && hasRain)
			{
				var particles = cloud.Components.FindComponent<ParticleSystemComponent>();
				// The disabled system stops emitting, and DestroyOnEmpty removes the rain object
				// once its last drops are gone.
				particles.DestroyOnEmpty = true;
				particles.IsEnabled = false;
				this.rain.Remove(patch);
			}
		}
	}
}
