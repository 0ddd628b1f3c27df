/*
 * Holds flora timing: an evolution delay, plus a spawn delay and its variation.
 */
namespace Reus.Settings.Model
{
    public class FloraSettings
    {
        public float EvolutionDelay;
        public float SpawnDelay;
        public float SpawnDelayVariation;
    }
}
