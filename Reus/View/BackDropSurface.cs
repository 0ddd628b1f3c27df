/*
 * Draws a planet surface as a background layer with the backdrop palette. When the loaded
 * background settings allow it, the layer fades in and scales down as the camera zooms out.
 */
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Settings;
using Reus.Settings.View;
using Reus.View.Components;
using Reus.View.Contours;
using QuaviBex;
using System;
using QuaviBex.Graphics;

namespace Reus.View
{
	internal class BackDropSurface: Reus.View.Components.Surface
	{
		float scaleWeWant;
		float scale;
		CameraController cameraController;
		protected BackgroundSettings Settings { get; set; }

		/// <summary>
		/// Passes layer 20 and stencil bit 2 to the base. The backdrop contour is drawn, and the
		/// planet contour becomes the connecting contour.
		/// </summary>
		public BackDropSurface(Model.Surface surface, PlanetContours planetContours, CameraController cameraController) :
			base(Singleton<Reus.View.Common.Palettes.BackDropPatchPalette>.Instance, surface, planetContours.Background.BackDropContour, planetContours.Contour, 20, 2)
		{
			this.cameraController = cameraController;
			scale = .8f;
			Depth = 10;
			Palette = Singleton<Reus.View.Common.Palettes.BackDropPatchPalette>.Instance;
		}

		#region Implementation of GameObject2D interface

		protected override void OnLoad()
		{
			base.OnLoad();
			// Settings is only set here, so OnRender must not run before load.
			Settings = Owner.Environment.Services.GetService<QuaviBex.Content.ReferencedContentManager>().Load<BackgroundSettings>("Settings/View/Background");

		}

		#endregion

		protected override void OnRender(ISceneCamera2D camera)
		{
			// A zoom of 0.25 gives opacity 0.5, and any zoom of 0.5 or more clamps to 1.
			if(Settings.ContentLayerOpacity)
				Opacity = Math.Min(cameraController.ZoomLevel * 2, 1);
			if(Settings.ContentLayerScale)
			{
				// A zoom of 0 gives scale 0.8, a zoom of 0.25 gives 0.9, and a zoom of 0.5 or more
				// clamps to 1.
				scaleWeWant = Math.Min(.4f * cameraController.ZoomLevel + .8f, 1);
				World = Matrix.CreateScale(scaleWeWant);
			}
			base.OnRender(camera);
		}
	}
}
