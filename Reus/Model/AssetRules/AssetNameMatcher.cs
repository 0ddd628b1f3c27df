/*
 * Matcher that tests whether an asset's Definition.Name is among the configured names. It is built
 * as an Enumerable.Contains call on the Assets array, which is held as a constant. Content lists
 * each name as an Asset item. Names are compared with default string equality, so case matters.
 */
using Microsoft.Xna.Framework.Content;
using Reus.Model.Animals;
using System.Linq;
using System.Linq.Expressions;

namespace Reus.Model.AssetRules
{
    public class AssetNameMatcher : IAssetMatcher
    {
        [ContentSerializer(FlattenContent = true, CollectionItemName = "Asset")]
        public string[] Assets { get; private set; }

        public Expression CreateExpression(ParameterExpression inputExpression)
        {
            var definition = Expression.Property(inputExpression, typeof(NatureAsset).GetProperty("Definition"));
            var nameExpression = Expression.Property(definition, typeof(NatureAssetDefinition).GetProperty("Name"));
            return Expression.Call(
                typeof(Enumerable),
                "Contains",
                new[] { typeof(string) },
                new Expression[] {
                    Expression.Constant(Assets),
                    nameExpression 
                });
        }
    }
}
