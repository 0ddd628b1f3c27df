/*
 * Builds a LINQ expression over a given parameter expression.
 */
using System.Linq.Expressions;

namespace Reus.Model.AssetRules
{
    public interface IAssetMatcher
    {
        Expression CreateExpression(ParameterExpression inputExpression);
    }
}
