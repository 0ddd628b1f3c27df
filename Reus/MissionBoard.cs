/*
 * Holds a settable user action pump reference for the mission board.
 */
using Reus.Actions;
using Reus.Controller;

namespace Reus
{
    class MissionBoard
    {
        internal UserActionPump ActionPump { get; set; }
    }
}
