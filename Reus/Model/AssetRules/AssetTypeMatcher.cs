/*
 * Matcher that tests whether an asset's AssetType is one of the configured Types. It is built as
 * an Enumerable.Contains call on the Types array, which is held as a constant, so
 * AssetMatcherCollection can AND it with other matchers. Content lists each value as a Type item.
 */
using Microsoft.Xna.Framework.Content;
using Reus.Model.Animals;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Reus.Model.AssetRules
{
    public class AssetTypeMatcher : IAssetMatcher
    {
        [ContentSerializer(FlattenContent = true, CollectionItemName = "Type")]
        public NatureAssetType[] Types { get; private set; }

        public Expression CreateExpression(ParameterExpression inputExpression)
        {
            var typeExpression = Expression.Property(inputExpression, typeof(NatureAsset).GetProperty("AssetType"));
            return Expression.Call(
                typeof(Enumerable),
                "Contains",
                new[] { typeof(NatureAssetType) },
                new Expression[] { 
                    Expression.Constant(Types),
                    typeExpression 
                });
        }
    }
}
