/*
 * Carries one flag asking to show or hide the global UI.
 */
namespace Reus.Actions
{
    public class EnableGlobalUIAction : IUserAction
    {
        public EnableGlobalUIAction(bool enable)
        {
            Enable = enable;
        }

        public bool Enable { get; private set; }
    }
}
