using Reus.Settings.Model;

namespace Reus.Model
{
    public struct OceanInfo
    {
        public const int OceanSplit = 10;

        public Patch Start;
        public Patch End;
        public int OceanLength;

        public int CalculateSegmentIndex(Patch patch)
        {
            if (Start.Index > End.Index) // Indices are overlapping 
            {
                if (patch.Index >= Start.Index)
                {
                    return (patch.Index - Start.Index) / OceanSplit;
                }
                if (patch.Index <= End.Index)
                {
                    return (patch.Surface.Count - Start.Index + patch.Index) / OceanSplit;
                }
            }
            else if (patch.Index >= Start.Index && patch.Index <= End.Index)
            {
                return (patch.Index - Start.Index) / OceanSplit;
            }
            return -1;
        }
    }
}
