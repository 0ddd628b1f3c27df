/*
 * Property key for flora; FloraRange is the only one, at 0.
 */
namespace Reus.Model
{
    public enum FloraProperties
    { 
        FloraRange = 0
    }
}
