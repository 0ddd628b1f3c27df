namespace Reus.Settings.Controller
{
    /// <summary>
    /// Hints is the player's switch for all hints; each other flag is cleared once its hint was
    /// shown, so it is not shown again.
    /// </summary>
    public class HintsSettings
    {
        public bool Hints { get; set; } = true;
        public bool HintsIntro { get; set; } = true;
        public bool HintsSleep { get; set; } = true;
        public bool HintAspects { get; set; } = true;
        public bool HintTrans1 { get; set; } = true;
        public bool HintSymbiosis1 { get; set; } = true;
        public bool HintAwe { get; set; } = true;
        public bool HintDevelopments { get; set; } = true;
        public bool HintAmba { get; set; } = true;
        public bool HintDoSomething { get; set; } = true;
        public bool HintNomad { get; set; } = true;
        public bool HintDanger { get; set; } = true;
        public bool HintForest { get; set; } = true;
        public bool HintDesert { get; set; } = true;
        public bool HintSwamp { get; set; } = true;
        public bool HintForestAmba { get; set; } = true;
        public bool HintDesertAmba { get; set; } = true;
        public bool HintSwampAmba { get; set; } = true;
    }
}
