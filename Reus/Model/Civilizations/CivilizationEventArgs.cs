/*
 * Carries the civilization that was added to or removed from a collection, fixed at construction.
 */
using System;

namespace Reus.Model.Civilizations
{
    public class CivilizationEventArgs : EventArgs
    {
        public CivilizationEventArgs(Civilization civ)
        {
            Civilization = civ;
        }

        public Civilization Civilization { get; private set; }
    }
}
