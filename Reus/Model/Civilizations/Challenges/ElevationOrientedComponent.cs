using System;
using Microsoft.Xna.Framework;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.Model.Civilizations.Challenges
{
	// Flips the owner horizontally depending on the slope of the surrounding elevation
	public class ElevationOrientedComponent : QuaviBex.Game.GameComponent
	{
		TransformComponent transform;
		Patch centerPatch;

		/// <summary>
		/// The patch and its Next and Previous neighbours all decide the flip.
		/// </summary>
		public ElevationOrientedComponent(Patch patch)
		{
			centerPatch = patch;
		}

		protected override void OnLoad()
		{
			base.OnLoad();
			centerPatch.PropertyChanged[PatchProperties.Elevation] += OnElevationChanged;
			centerPatch.Next.PropertyChanged[PatchProperties.Elevation] += OnElevationChanged;
			centerPatch.Previous.PropertyChanged[PatchProperties.Elevation] += OnElevationChanged;
			InvalidateElevation();
		}

		protected internal override void AfterLoad()
		{
			base.AfterLoad();
			transform = Owner.Components.FindComponent<TransformComponent>();
		}

		protected override void OnUnload()
		{
			centerPatch.PropertyChanged[PatchProperties.Elevation] -= OnElevationChanged;
			centerPatch.Next.PropertyChanged[PatchProperties.Elevation] -= OnElevationChanged;
			centerPatch.Previous.PropertyChanged[PatchProperties.Elevation] -= OnElevationChanged;
			centerPatch = null;
			base.OnUnload();
		}

		private void OnElevationChanged(object sender, PropertyChangedEventArgs<PatchProperties> e)
		{
			InvalidateElevation();
		}

		private void InvalidateElevation()
		{
			// Example: elevations Previous 5, center 3, Next 1 give slopes 2 and 2, both positive,
			// so scale X becomes -|X|.
			var elevSlopeUp = centerPatch.Elevation - centerPatch.Next.Elevation;
			var elevSlopeDown = centerPatch.Previous.Elevation - centerPatch.Elevation;
			int signUp;
			// Flips only when both slopes share a sign, so a peak or a valley keeps its current
			// orientation; flat ground gives sign 0 and also keeps its current orientation.
			if ((signUp = Math.Sign(elevSlopeUp)) == Math.Sign(elevSlopeDown) && signUp != 0)
			{
				var scale = Owner.GetValue<Vector2>(Spatial2D.ScalePropertyMeta);
				Owner.SetValue(Spatial2D.ScalePropertyMeta, new Vector2(-signUp * Math.Abs(scale.X), scale.Y));
			}
		}
	}
}
