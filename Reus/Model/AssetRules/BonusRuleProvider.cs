/*
 * Carries the serialized fields shared by bonus rules: the bonus to grant, an optional description
 * and optional limits. Optional values left out of the content keep whatever a subclass
 * constructor assigns.
 */
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.AssetRules
{
	public abstract class BonusRuleProvider
	{
		[ContentSerializer(Optional = true)]
		public string Description { get; protected set; }
		[ContentSerializer]
		public BonusSet Bonus { get; protected set; }
		[ContentSerializer(Optional = true)]
		public int MaxBonus { get; protected set; }
		[ContentSerializer(Optional = true)]
		public int MinCount { get; protected set; }
		[ContentSerializer(Optional = true)]
		public int MaxCount { get; protected set; }
		[ContentSerializer(Optional = true)]
		public int MaxSourceApply { get; protected set; }
		
		protected BonusRuleProvider ()
		{
		}
	}
}
