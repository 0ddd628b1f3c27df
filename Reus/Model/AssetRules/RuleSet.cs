using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.AssetRules
{
    /// <summary>
    /// A described group of rules from content; T limits which rules an asset kind may hold.
    /// </summary>
    public class RuleSet<T> : IRuleSet where T : IAssetRuleProvider
    {
        [ContentSerializer(Optional = true)]
        public string Description { get; private set; }

        [ContentSerializer(CollectionItemName = "Rule")]
        public T[] Rules { get; private set; }

        IAssetRuleProvider[] IRuleSet.Rules
        {
            get { return Rules.Cast<IAssetRuleProvider>().ToArray(); }
        }

        public RuleHandleSet CreateHandle(Patch patch)
        {
            return new RuleHandleSet(this, patch);
        }
    }
}
