/*
 * Carries the war an event concerns to the event's handlers.
 */
using System;
using Reus.Model.Civilizations;

namespace Reus.Model.Wars {
    public class WarEventArgs : EventArgs {
        public WarEventArgs(War war) {
            War = war;
        }

        public War War { get; private set; }
    }
}
