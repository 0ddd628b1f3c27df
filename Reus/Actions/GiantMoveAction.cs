/*
 * Moves a giant to a float destination; the giant is held by the GiantAction base.
 */
using Reus.Model.Giants;
using Reus.Model;

namespace Reus.Actions
{
    public class GiantMoveAction:GiantAction
    {
        public GiantMoveAction(Giant giant, float destination):base(giant)
        {
            Destination = destination;
        }

        public float Destination { get; private set; }
    }
}
