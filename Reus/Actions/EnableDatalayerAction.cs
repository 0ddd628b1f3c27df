/*
 * Carries one flag asking to switch the data layer on or off.
 */
namespace Reus.Actions
{
    public class EnableDatalayerAction : IUserAction
    {
        public EnableDatalayerAction(bool enable)
        {
            Enable = enable;
        }
        public bool Enable { get; private set; }
    }
}
