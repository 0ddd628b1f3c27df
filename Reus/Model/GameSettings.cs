using Reus.IO;

namespace Reus.Model
{
    /// <summary>
    /// The advanced options a game starts with; they are saved with the planet.
    /// </summary>
    public class GameSettings
    {
        public GameSettings()
        {
            PlanetSize = PlanetSize.Medium;
        }

        /// <summary>
        /// Reads the options saved by Serialize; a token without them gives the defaults.
        /// </summary>
        public GameSettings(Token token)
        {
            PlanetSize = (PlanetSize)token.GetValue("PlanetSize", (int)PlanetSize.Medium);
            TitanMode = token.GetValue("TitanMode", false);
            NoPause = token.GetValue("NoPause", false);
            GodMode = token.GetValue("GodMode", false);
            MaxMode = token.GetValue("MaxMode", false);
            SpeedMode = token.GetValue("SpeedMode", false);
            ExplorerMode = token.GetValue("ExplorerMode", false);
            RandomStart = token.GetValue("RandomStart", false);
        }

        public PlanetSize PlanetSize { get; set; }
        public bool TitanMode { get; set; }
        public bool NoPause { get; set; }
        public bool GodMode { get; set; }
        public bool MaxMode { get; set; }
        public bool SpeedMode { get; set; }
        public bool ExplorerMode { get; set; }
        public bool RandomStart { get; set; }

        /// <summary>
        /// Adds the options to the planet's token; defaults are left out.
        /// </summary>
        public void Serialize(TokenDictionary token)
        {
            token.Add("PlanetSize", (int)PlanetSize, (int)PlanetSize.Medium);
            token.Add("TitanMode", TitanMode, false);
            token.Add("NoPause", NoPause, false);
            token.Add("GodMode", GodMode, false);
            token.Add("MaxMode", MaxMode, false);
            token.Add("SpeedMode", SpeedMode, false);
            token.Add("ExplorerMode", ExplorerMode, false);
            token.Add("RandomStart", RandomStart, false);
        }

        /// <summary>
        /// True when any option differs from what a new game of the mode starts with.
        /// </summary>
        public bool IsNonDefault(GameMode mode)
        {
            return PlanetSize != PlanetSize.Medium || TitanMode || NoPause || GodMode || MaxMode || SpeedMode || ExplorerMode || RandomStart;
        }
    }
}
