/*
 * Represents one hider as a tinted sprite placed on the planet surface near its asset's slot. Hit
 * tests and highlighting both go through that one sprite component.
 */
using Reus.View.Common;
using Reus.View.Components;
using Microsoft.Xna.Framework;
using Reus.Model;
using Reus.Model.Civilizations;
using QuaviBex.Game;
using QuaviBex.Game2D;

namespace Reus.View.Civilizations
{
    public class HiderRep : GameObject, IItemRepresentation<Hider>, IHitTestable
    {
        public Hider Model { get; set; }
        private TextureAtlasSpriteComponent spriteComponent;

        public HiderRep(Hider hider)
        {
            Model = hider;

            var positionComponent = new SurfacePositionComponent(true);

            Components.AddComponent(positionComponent);
            // The offset is divided by 100 before it is added, so a slot X of 0.3 with an offset X
            // of 20 gives 0.5.
            positionComponent.HorizontalPosition = Model.Asset.Slot.PlanetPosition.X + Model.Offset.X / 100f;
            // Only the vertical position is clamped to the range 0 to 1, so a slot Y of 0.95 with
            // an offset Y of 10 gives 1.05 and is clamped to 1.
            positionComponent.VerticalPosition = MathHelper.Clamp(Model.Asset.Slot.PlanetPosition.Y + Model.Offset.Y / 100f, 0, 1);

            positionComponent.Scale = new Vector2(0.08888889f);

            Components.AddComponent(spriteComponent = new TextureAtlasSpriteComponent(
                "Textures/Villagers/Villagers", "FEARFUL/fearful_base_001", 2500));
            spriteComponent.TintColor = Model.Color;
        }

        public bool HitTest(Vector2 worldPosition)
        {
            return spriteComponent.HitTest(worldPosition);
        }

        public void Highlight(bool highlight)
        {
            // Clearing the highlight restores Model.Color as it is at the time of the call, not
            // the tint set in the constructor.
            spriteComponent.TintColor = highlight ? Color.Blue : Model.Color;
        }

        #region Implementation of IItemRepresentation<Hider>

        public Patch Patch
        {
            // The patch is taken from the hider's asset, the same asset whose slot placed the
            // sprite.
            get { return Model.Asset.Patch; }
        }

        #endregion
    }
}
