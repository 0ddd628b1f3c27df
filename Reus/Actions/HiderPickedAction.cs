/*
 * Reports a picked Hider; unlike most actions here, its property stays publicly settable.
 */
using Reus.Model;
using Reus.Model.Civilizations;

namespace Reus.Actions
{
    public class HiderPickedAction : IUserAction
    {
        public HiderPickedAction(Hider hider)
        {
            Hider = hider;
        }

        public Hider Hider
        {
            get;
            set;
        }
    }
}
