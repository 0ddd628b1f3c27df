using Microsoft.Xna.Framework;

namespace Reus.Model.Civilizations.Tasks {
    /// <summary>
    /// Sends a worker to upgrade a block, built on the back-and-forth task flow. The constructor
    /// marks the block as assigned and sets the work time. Start marks it active and listens for
    /// decay, voiding the task if any decay appears. Switch improves the block and adds one to the
    /// civilization's real estate. CleanUp unhooks the listener and resets the block's state unless
    /// the upgrade finished.
    /// </summary>
    public class UpgradeBlockTask : BackAndForthTask {
        private readonly Block block;
        private bool houseReady;

        public UpgradeBlockTask(Planet planet, Block block) : base(planet) {
            this.block = block;
            block.State = BlockState.UpgradeConstructionAssigned;

            // Work time grows with the building value. Example: a value of 3 needs 5 + 2×3 = 11.
            RequiredTime = 5 + 2*block.BuildingProperty.Value;
            Destination = block.ObstaclePosition -
                          new Vector2(0f, block.ObstacleRadius/3);
        }

        protected override void Start() {
            block.PropertyChanged[BlockProperties.StateOfDecay] += OnDecayChanged;
            block.State = BlockState.UpgradeConstructionActive;
        }

        private void OnDecayChanged(object sender, PropertyChangedEventArgs<BlockProperties> e) {
            // Any decay above zero voids the upgrade.
            if (block.StateOfDecay > 0) {
                Progress = TaskProgress.Voided;
            }
        }

        protected override void Arrived() {
            Worker.SetAnimationState("Process_Hammer", 0);
            Worker.PlaySound("Humans/WoodChop");
        }

        protected override void Switch() {
            Worker.KillSound("Humans/WoodChop");
            Worker.SetAnimationState("Walk", 0);
            block.Improve();
            block.State = BlockState.Nothing;
            // Marks the upgrade done so CleanUp keeps the block state set here.
            houseReady = true;
            block.Civilization.RealEstate += 1;
        }

        public override void CleanUp() {
            block.PropertyChanged[BlockProperties.StateOfDecay] -= OnDecayChanged;
            if (!houseReady) {
                // A task that ends early returns the block to Nothing, so it is not left marked as
                // under construction.
                block.State = BlockState.Nothing;
            }
            base.CleanUp();
        }
    }
}
