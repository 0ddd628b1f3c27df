using System;

namespace Reus.Model.Civilizations
{
    /// <summary>
    /// Helpful, if we later decide not to harvest from food directly, but from a primitive food object
    /// </summary>
    public class GatherFromPlantEventArgs : EventArgs
    {
        /// <summary>
        /// Event data naming the plant being gathered from.
        /// </summary>
        public GatherFromPlantEventArgs(FloraAsset plant)
        {
            Plant = plant;
        }

        public FloraAsset Plant { get; set; }
    }
}
