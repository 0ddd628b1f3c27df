/*
 * Holds the world simulation tuning: water flow and sources, drainage, evaporation, rain by
 * climate, lakes, patch temperatures, flora, civilization layout and the lifetimes of timed
 * effects. It is a plain container of public fields that nests PatchSettings and FloraSettings, so
 * unset numbers stay zero and unset nested objects stay null.
 */
using Reus.IO;
using QuaviBex;

namespace Reus.Settings.Model
{
    public class Parameters
    {
        public int TicksPerSecond;
        public float FlowParameter;
        public int TicksPerFlowUpdate;
        public float BronFlow;
        public float BronFlowAfname;
        public int MaximaleBronRange;
        public float DrainageParameter;
        public float DrainageBase;
        public float DrainageMinimumElevation;
        public float EvaporationBase;
        public float EvaporationParameter;
        public int TropicalRainRange;
        public float TropicalRainPower;
        public int TropicalRainSearchRange;
        public float TropicalRainTemperatureThreshold;
        public int TemperateRainRange;
        public float TemperateRainPower;
        public float TemperateRainTemperatureThreshold;
        /// <summary>
        /// SnowRainRange is a float while the other rain ranges are ints.
        /// </summary>
        public float SnowRainRange;
        public float SnowRainPower;
        public float DoubleRainMountainThreshold;
        public int DoubleRainRange;
        public float DoubleRainMultiplier;
        public int MaximumLakeLevel;
        public int BaseLakeRange;
        public int LakeRangerPerLevel;
        public int MinimumLakeRange;
        public PatchSettings PatchSettings;
        public FloraSettings Flora;
        public int MinimumOceanSize;
        public bool StartTrampled;
        public int CivilizationRadius;
        public int MinimumReach;
        /// <summary>
        /// These lifetimes and timings are doubles, while most other values here are floats or
        /// ints.
        /// </summary>
        public double BoulderLifeTime;
        public double AuroraLifeTime;
        public double GeneEvolutionTime;
        public double GeneActivateTime;
        public double DefaultAspectDelay;
        public float DangerToDamage;
    }
    public class PatchSettings
    {
        public float TemperatureTemperate;
        public float TemperatureWarm;
    }
}
