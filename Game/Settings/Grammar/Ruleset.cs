using System.Collections.Generic;

namespace Game.Settings.Grammar
{
    /// <summary>
    /// A name grammar, loaded from Settings/Controller/NameGenerator. Each rule lists its
    /// alternatives; an alternative names other rules in braces, e.g. "The {Adjective} War".
    /// A name starts at the rule named by Start.
    /// </summary>
    public class Ruleset
    {
        public string Start { get; set; }

        public Dictionary<string, string[]> Rules { get; set; } = new Dictionary<string, string[]>();
    }
}
