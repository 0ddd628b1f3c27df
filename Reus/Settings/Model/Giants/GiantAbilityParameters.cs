/*
 * Holds the ability point cost of each of three levels, the number of abilities needed to reach
 * levels 2 and 3, and a minimum point count.
 */
using Reus.IO;

namespace Reus.Settings.Model.Giants
{
    public class GiantAbilityParameters
    {
        public int Level1PointCost;
        public int Level2PointCost;
        public int Level3PointCost;
        public int Level2MinimumAbilities;
        public int Level3MinimumAbilities;
        public int MinimumAbilityPoints;
    }
}
