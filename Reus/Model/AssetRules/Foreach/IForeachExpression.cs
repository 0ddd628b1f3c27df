/*
 * Builds a handle that tracks matches over a given range of patches.
 */
using System.Collections.Generic;

namespace Reus.Model.AssetRules.Foreach
{
    public interface IForeachExpression
    {
        IForeachExpressionHandle CreateHandle(IEnumerable<Patch> range);
    }
}
