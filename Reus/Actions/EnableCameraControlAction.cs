/*
 * Requests turning camera control on or off, tagged with GameplayActionBit flags that may be
 * combined.
 */
namespace Reus.Actions
{
    public class EnableCameraControlAction : IUserAction
    {
        public EnableCameraControlAction(bool enable, GameplayActionBit actionBit)
        {
            ActionBit = actionBit;
            Enable = enable;
        }

        public bool Enable { get; private set; }
        public GameplayActionBit ActionBit { get; private set; }
    }
}
