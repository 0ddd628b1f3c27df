/*
 * The three main civilization stats: population, wealth and technology.
 */
namespace Reus.Model.Civilizations
{
    public enum CivMainStat
    {
        Population,
        Wealth,
        Technology
    }
}
