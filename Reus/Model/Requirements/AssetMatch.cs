/*
 * Describes an optional filter over flora definitions, read by the XNA content pipeline, where
 * every property may be omitted. IsMatch requires the name to equal Asset unless Asset is null.
 * Ranking and UnlockLevel must fall inside the inclusive rank and level bounds. FloraType and
 * Specialization must match only when they are set.
 */
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.Requirements
{
    public class AssetMatch
    {
        [ContentSerializer(Optional = true)]
        public string Asset { get; set; }

        [ContentSerializer(Optional = true)]
        public Settings.Model.FloraAssetType? FloraType { get; set; }

        [ContentSerializer(Optional = true)]
        public Settings.Model.AssetSpecialization? Specialization { get; set; }

        /// <summary>
        /// The maxima default to the type maxima, so an omitted maximum imposes no limit. The
        /// minima default to 0, which still rejects negative rankings or unlock levels.
        /// </summary>
        int minimumRank;

        [ContentSerializer(Optional = true)]
        public int MinimumRank
        {
            get { return minimumRank; }
            set { minimumRank = value; }
        }

        int maximumRank = int.MaxValue;
        
        [ContentSerializer(Optional = true)]
        public int MaximumRank
        {
            get { return maximumRank; }
            set { maximumRank = value; }
        }

        float minimumLevel;
        
        [ContentSerializer(Optional = true)]
        public float MinimumLevel
        {
            get { return minimumLevel; }
            set { minimumLevel = value; }
        }

        float maximumLevel = float.MaxValue;

        [ContentSerializer(Optional = true)]
        public float MaximumLevel
        {
            get { return maximumLevel; }
            set { maximumLevel = value; }
        }

        public bool IsMatch(Settings.Model.FloraAssetDefinition definition)
        {
            // E.g. with MinimumRank 2, MaximumRank 4 and nothing else set, a definition of any
            // name with Ranking 3 and a non-negative UnlockLevel matches, while one with Ranking 5
            // does not.
            if(Asset == null || definition.Name == Asset)
            {
                if(definition.Ranking >= MinimumRank && definition.Ranking <= MaximumRank
                    && definition.UnlockLevel >= MinimumLevel && definition.UnlockLevel <= MaximumLevel)
                {
                    if (FloraType.HasValue && definition.FloraType != FloraType.Value)
                    {
                        return false;
                    }

                    if (Specialization.HasValue && definition.Specialization != Specialization.Value)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
