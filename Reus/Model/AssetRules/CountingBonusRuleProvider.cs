/*
 * Adds a matcher compiled from the serialized asset matchers to the bonus rule fields, and leaves
 * CreateHandle to subclasses. The constructor defaults make a rule unlimited unless the content
 * overrides them.
 */
using System.Linq.Expressions;
using System;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.AssetRules
{
	public abstract class CountingBonusRuleProvider<T> : BonusRuleProvider 
	{
		private IAssetMatcher[] matches;
		[ContentSerializerIgnore]
		public Func<T, bool> Matches { get; protected set; }

		protected CountingBonusRuleProvider ()
		{
			MaxBonus = int.MaxValue;
			MinCount = 0;
			MaxCount = int.MaxValue;
		}

		[ContentSerializer(ElementName = "Matches", CollectionItemName = "Match")]
		public IAssetMatcher[] AssetMatches {
			get { return matches; }
			private set {
				matches = value;
				// With no matchers, every object matches. Otherwise all matcher expressions are
				// joined with short-circuit AND and compiled once.
				if (value.Length == 0) {
					Matches = n => true;
				} else {
					var assetParam = Expression.Parameter (typeof(T), "asset");
					var andCheck = value [0].CreateExpression (assetParam);
					for (int i = 1; i < matches.Length; i++) {
						andCheck = Expression.AndAlso (andCheck, matches [i].CreateExpression (assetParam));
					}
					var check = Expression.Lambda<Func<T, bool>> (andCheck, assetParam);
					Matches = check.Compile ();
				}
			}
		}

		public abstract IAssetRuleHandle CreateHandle (Patch patch);
	}
}
