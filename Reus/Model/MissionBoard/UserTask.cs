/*
 * A task completed or reopened by direct calls rather than by watching another object.
 */
namespace Reus.Model.MissionBoard
{
    public class UserTask : Task
    {
        public UserTask(string description)
            : base(description)
        {
        }

        public void Complete()
        {
            IsCompleted = true;
        }

        public void UnComplete()
        {
            IsCompleted = false;
        }
    }
}
