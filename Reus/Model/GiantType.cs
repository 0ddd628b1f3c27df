namespace Reus.Model
{
    /// <summary>
    /// The values are sparse on purpose, since templates store these numbers and not the names.
    /// </summary>
    public enum GiantType
    {
        // Do not reorder these values!
        // The values are used in settings templates to describe
        // giant default settings. Changing values or giving new
        // ones will break every giant and aspect template in every
        // map.
        Forest = 1,
        Rock = 3,
        Ocean = 4,
        Swamp = 6,
    }
}
