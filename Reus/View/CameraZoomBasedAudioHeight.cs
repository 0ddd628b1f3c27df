/*
 * Ties audio height to camera zoom. After load it finds the owner's audio listener and camera
 * components and subscribes to the owner's zoom property. It then runs UpdateHeightFromZoom once
 * immediately and again on every zoom change.
 */
namespace Reus.View
{
    using Reus.Model;
    using QuaviBex;
    using QuaviBex.Game;
    using QuaviBex.Game2D;

    internal class CameraZoomBasedAudioHeight : GameComponent
    {
        private AudioListenerComponent audioListener;
        private CameraComponent camera;

        protected internal override void AfterLoad()
        {
            base.AfterLoad();

            this.audioListener = this.Owner.Components.FindComponent<AudioListenerComponent>();
            this.camera = this.Owner.Components.FindComponent<CameraComponent>();

            this.Owner.Properties.Get(CameraComponent.ZoomPropertyMeta).Changed += this.OnZoomChanged;

            // The immediate call covers the zoom value already set before the handler was
            // attached.
            this.UpdateHeightFromZoom();
        }

        private void OnZoomChanged(object sender, GamePropertyEventArgs<float> e)
        {
            this.UpdateHeightFromZoom();
        }

        private void UpdateHeightFromZoom()
        {
        }
    }
}
