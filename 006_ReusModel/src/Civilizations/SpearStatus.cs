namespace Reus.Model.Civilizations
{
    public enum SpearStatus
    { 
        /// <summary>
        /// A spear is either Held or InAir.
        /// </summary>
        Held,
        InAir
    }
}
