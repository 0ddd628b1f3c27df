namespace Reus.Model.Civilizations
{
    /// <summary>
    /// One side of a settlement's territory: Span patches beyond the city centre, in Direction
    /// (+1 for the left side, towards higher indices), with NextPatch the first patch past it.
    /// </summary>
    public class Reach
    {
        private readonly Civilization civilization;
        private int span;

        public Reach(Civilization civilization, int direction)
        {
            this.civilization = civilization;
            Direction = direction;
        }

        public int Direction { get; private set; }

        public Patch NextPatch { get; set; }

        public bool IsDisrupted { get; set; }

        /// <summary>
        /// Changing the span hands the patches gained or lost to or from the settlement.
        /// </summary>
        public int Span
        {
            get { return span; }
            set
            {
                if (span == (span = System.Math.Max(0, value)) || civilization.Planet == null)
                    return;
                civilization.UpdateReach();
            }
        }
    }
}
