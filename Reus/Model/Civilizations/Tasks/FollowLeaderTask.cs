using System.Collections;
using Microsoft.Xna.Framework;

namespace Reus.Model.Civilizations.Tasks
{
    /// <summary>
    /// A member of a battalion or mob keeps his place in the group behind the leader, at the
    /// leader's pace, until the leader is gone.
    /// </summary>
    public class FollowLeaderTask : AbstractTask
    {
        public FollowLeaderTask(MilitaryGuy leader) : base(leader.Planet)
        {
            Leader = leader;
        }

        public MilitaryGuy Leader { get; private set; }

        public override IEnumerator Execute()
        {
            Progress = TaskProgress.Busy;
            while (Progress == TaskProgress.Busy && !Leader.Dying && Leader.Group != null)
            {
                var offset = Leader.Group.RetrieveOffset(Worker);
                var behind = Leader.Speed.X != 0 ? -System.Math.Sign(Leader.Speed.X) : -Leader.FacingDirection;
                Worker.MaxSpeed.InitialValue = Leader.MaxSpeed.Value * 1.2f;
                Worker.GoalPosition = new Vector2(Leader.Position.X + behind * offset.X, Leader.Position.Y + offset.Y);
                Worker.FacingDirection = Leader.FacingDirection;
                yield return null;
            }
            Worker.MaxSpeed.InitialValue = Guy.BaseSpeed;
            Progress = TaskProgress.Finished;
        }
    }
}
