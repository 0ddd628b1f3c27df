namespace Reus.Model.Civilizations
{
    public enum SpearStatus
    { 
        /// <summary>
        /// A spear is either Held or InAir.
        /// </summary>
        Held,
        InAir,
        /// <summary>
        /// The name the city's own defence uses for its spears: no guy holds them, they are thrown
        /// at once.
        /// </summary>
        Throwing = InAir
    }
}
