/*
 * Draws the planet's back background contour as a surface whose opacity and size follow the camera
 * zoom. OnLoad loads the settings asset, and OnRender reads it every frame, so OnLoad must run
 * before the first render. Two flags in that asset decide whether zoom drives the opacity, the
 * scale, both or neither. The base surface then draws with the resulting values.
 */
namespace Reus.View
{
    using System;
    using Reus.View.Common.Palettes;
    using Microsoft.Xna.Framework;
    using Reus.Model;
    using Reus.Settings.View;
    using Reus.View.Components;
    using Reus.View.Contours;
    using QuaviBex;
    using QuaviBex.Content;
    using QuaviBex.Graphics;

    internal class BackgroundSurface : Reus.View.Components.Surface
    {
        private readonly CameraController cameraController;
        private float scaleWeWant;
        public float scale;
        protected AssetHandle<BackgroundSettings> Settings { get; set; }

        public BackgroundSurface(Reus.Model.Surface surface, PlanetContours planetContours, CameraController cameraController)
            : base(Singleton<BackgroundPatchPalette>.Instance, surface, planetContours.Background.BackBackgroundContour, planetContours.Contour, 10, 0)
        {
            this.cameraController = cameraController;
            this.scale = 0.8f;
            this.Depth = 10;
        }

        protected override void OnLoad()
        {
            base.OnLoad();

            this.Settings = this.Owner.Environment.Services.GetService<ReferencedContentManager>().LoadSwapable<BackgroundSettings>("Settings/View/Background");
        }

        protected override void OnRender(ISceneCamera2D camera)
        {
            if (this.Settings.Asset.BackgroundOpacity)
            {
                // Opacity reaches full strength at zoom 0.5. For example, zoom 0.25 gives 0.5, and
                // any zoom of 0.5 or more is clamped to 1.
                this.Opacity = Math.Min(this.cameraController.ZoomLevel * 2f, 1);
            }

            if (this.Settings.Asset.BackgroundScale)
            {
                // Scale runs from 0.8 at zoom 0 to 1 at zoom 0.5 and stays at 1 above that. For
                // example, zoom 0.25 gives 0.9.
                this.scaleWeWant = Math.Min(0.4f * this.cameraController.ZoomLevel + 0.8f, 1);
                this.World = Matrix.CreateScale(this.scaleWeWant);
            }

            base.OnRender(camera);
        }
    }
}
