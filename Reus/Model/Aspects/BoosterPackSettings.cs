using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Aspects
{
    /// <summary>
    /// How many aspects of each rarity a booster holds; the draw is made from that mix.
    /// </summary>
    public class BoosterPackSettings
    {
        [ContentSerializer(Optional = true)]
        public int NumCommons { get; set; }

        [ContentSerializer(Optional = true)]
        public int NumUncommons { get; set; }

        [ContentSerializer(Optional = true)]
        public int NumRares { get; set; }

        [ContentSerializer(Optional = true)]
        public int NumSuperRares { get; set; }

        [ContentSerializer(Optional = true)]
        public int NumMegaRares { get; set; }
    }
}
