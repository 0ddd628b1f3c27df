namespace Reus.Model.Civilizations.Tasks
{
    /// <summary>
    /// A worker hammers at a decaying building until it is sound again; worse decay takes longer.
    /// </summary>
    public class RepairBlockTask : BackAndForthTask
    {
        public RepairBlockTask(Planet planet, Block block) : base(planet)
        {
            Block = block;
            RequiredTime = 3f + 7f * block.StateOfDecay;
            Destination = block.ObstaclePosition - new Microsoft.Xna.Framework.Vector2(0f, block.ObstacleRadius / 3);
        }

        public Block Block { get; private set; }

        protected override void Arrived()
        {
            Worker.SetAnimationState("Process_Hammer", 0);
            Worker.PlaySound(GuySounds.BuildHouse);
        }

        protected override void Switch()
        {
            Worker.KillSound(GuySounds.BuildHouse);
            Worker.SetAnimationState("Walk", 0);
            Block.StateOfDecay = 0;
        }
    }
}
