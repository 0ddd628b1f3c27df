/*
 * Asks to enable or disable user input, scoped by a GameplayActionBit value that may combine
 * several flags.
 */
namespace Reus.Actions
{
    public class EnableUserInputAction : IUserAction
    {
        public EnableUserInputAction(bool enable, GameplayActionBit actionBit)
        {
            ActionBit = actionBit;
            Enable = enable;
        }

        public bool Enable { get; private set; }
        public GameplayActionBit ActionBit { get; private set; }
    }
}
