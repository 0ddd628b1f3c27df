/*
 * Declares an OR expression whose handle evaluates each child expression over the same range and
 * keeps the largest child match count.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.AssetRules.Foreach {
    internal class OrForeachExpression : IForeachExpression {
        [ContentSerializer(FlattenContent = true)] public IForeachExpression[] Expressions { get; private set; }

        public IForeachExpressionHandle CreateHandle(IEnumerable<Patch> range) {
            return new OrForeachExpressionHandle(
                Expressions.Select(expr => expr.CreateHandle(range)).ToArray());
        }
    }
}
