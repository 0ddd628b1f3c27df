/*
 * A back-and-forth task in which a worker walks to a plant's slot, chops it with an axe animation
 * and sound, then removes it. It watches the plant's Removed event, so the task is voided if the
 * plant disappears some other way.
 */
using System.Diagnostics;
using Microsoft.Xna.Framework;

namespace Reus.Model.Civilizations.Tasks
{
    public class RemoveFloraTask : BackAndForthTask
    {
        public FloraAsset FloraAsset { get; set; }

        public RemoveFloraTask(FloraAsset floraAsset)
            : base(floraAsset.Planet)
        {
            RequiredTime = 5f;

            FloraAsset = floraAsset;
            floraAsset.Removed += OnAssetRemoved;

            var slotPos = FloraAsset.Slot.Position;
            // The patch index plus the slot's offset within it, over the patch count; e.g. patch
            // 10, slot x 0.5 on 40 patches gives 0.2625.
            var x = (floraAsset.Patch.Index + slotPos.X)/Planet.PlanetPatchCount;
            // The worker stands slightly below the slot's height.
            var y = slotPos.Y - 0.02f;
            // fill in destination
            Destination = new Vector2(x, y);
        }

        protected override void Arrived()
        {
            Worker.SetAnimationState("Process_Axe", 0);
            Worker.PlaySound("Humans/WoodChop");
        }

        void OnAssetRemoved(object sender, AssetRemovedEventArgs e)
        {
            Progress = TaskProgress.Voided;
        }

        /// <summary>
        /// Removes the plant, detaches the handler and stops the chopping sound started in Arrived.
        /// </summary>
        protected override void Switch()
        {
            FloraAsset.Remove();
            FloraAsset.Removed -= OnAssetRemoved;
            Worker.KillSound("Humans/WoodChop");
        }
    }
}
