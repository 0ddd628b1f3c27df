/*
 * Marker action with no data; its type alone signals the click.
 */
namespace Reus.Actions
{
    public class MissionNextClickedAction : IUserAction
    {
        public MissionNextClickedAction()
        {}
    }
}
