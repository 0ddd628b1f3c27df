/*
 * Shows one patch value at a time as a bar above every patch: water, swampiness, abundance or
 * danger. A hidden overlay object holds a band component whose Current layer is null while nothing
 * is shown. Toggle, Cycle and any change of the selected ability all recompute that layer, so the
 * bars appear only while enabled and no ability is selected. Unload unhooks from the selection
 * context and destroys the overlay.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using QuaviBex.Game;
using Reus.Model;
using Reus.Settings.Model;
using Reus.View.Components;

namespace Reus.View.Common.DataLayers
{
	/// <summary>
	/// Overlays one patch value at a time as bars above the surface: water, swampiness, abundance
	/// or danger. Cycle moves to the next layer; the overlay shows while enabled and no ability is
	/// being aimed.
	/// </summary>
	public class DataLayers
	{
		/// <summary>
		/// Cycle goes through these layers in this order.
		/// </summary>
		private static readonly DataLayer[] layers =
		{
			new DataLayer(p => p.Water, Color.DeepSkyBlue),
			new DataLayer(p => p.Swampiness, Color.OliveDrab),
			new DataLayer(p => p.Abundance.Value, Color.Gold),
			new DataLayer(p => p.Danger.Value, Color.Red),
		};

		private readonly GameObject overlay;
		private readonly DataLayerComponent component;
		private readonly IAbilitySelectionContext abilitySelection;
		private bool enabled;
		private int currentLayer;

		public DataLayers(GameEnvironment environment, Planet planet, IAbilitySelectionContext abilitySelection, bool enabled)
		{
			this.abilitySelection = abilitySelection;
			this.overlay = new GameObject("DataLayers");
			this.overlay.Components.AddComponent(this.component = new DataLayerComponent(planet));
			this.overlay.Initialize(environment);
			// Needs the matching unsubscribe in Unload, or the selection context keeps calling
			// this object.
			abilitySelection.OnAbilitySelectionChanged += this.OnAbilitySelectionChanged;
			this.Toggle(enabled);
		}

		public void Toggle(bool enable)
		{
			this.enabled = enable;
			this.Update();
		}

		public void Cycle()
		{
			// Wraps around: with four layers, the next layer after index 3 is index 0. Cycling
			// also turns the overlay on.
			this.currentLayer = (this.currentLayer + 1) % layers.Length;
			this.Toggle(true);
		}

		public void Unload()
		{
			this.abilitySelection.OnAbilitySelectionChanged -= this.OnAbilitySelectionChanged;
			this.overlay.Destroy();
		}

		private void OnAbilitySelectionChanged(object sender, EventArgs e)
		{
			this.Update();
		}

		private void Update()
		{
			// Null hides the bars; any ability other than Void hides them as well.
			this.component.Current = this.enabled && this.abilitySelection.Ability == Ability.Void ? layers[this.currentLayer] : null;
		}

		private class DataLayer
		{
			public DataLayer(Func<Patch, float> value, Color color)
			{
				this.Value = value;
				this.Color = color;
			}

			public Func<Patch, float> Value { get; private set; }

			public Color Color { get; private set; }
		}

		/// <summary>
		/// A bar above each patch, up to 30 units high for the largest value on the planet.
		/// </summary>
		private class DataLayerComponent : SurfaceBandComponent
		{
			private readonly Planet planet;

			public DataLayerComponent(Planet planet)
			{
				this.planet = planet;
			}

			public DataLayer Current { get; set; }

			public override int Layer
			{
				get { return 3500; }
			}

			protected override void AddBands()
			{
				if (this.Current == null)
					return;
				var patches = this.planet.Surface.ToArray();
				// The maximum is at least float.Epsilon, so the division never divides by zero;
				// when no value is positive, every height is 0 and no bar is drawn.
				float max = Math.Max(patches.Max(p => this.Current.Value(p)), float.Epsilon);
				int count = patches.Length;
				foreach (var patch in patches)
				{
					// The value is scaled to the planet's largest one: a value of 5 with a maximum
					// of 20 gives a bar 30 * 0.25 = 7.5 high.
					float height = 30f * MathHelper.Clamp(this.Current.Value(patch) / max, 0, 1);
					if (height > 0)
						AddBand((patch.Index + 0.2f) / count, (patch.Index + 0.8f) / count, Contours.Contour, 2f, Contours.Contour, 2f + height, this.Current.Color * 0.8f);
				}
			}
		}
	}
}
