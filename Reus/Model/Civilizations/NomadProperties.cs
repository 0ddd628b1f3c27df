/*
 * Property key for a nomad; Position is the only one.
 */
namespace Reus.Model.Civilizations
{
    public enum NomadProperties
    { 
        Position
    }
}
