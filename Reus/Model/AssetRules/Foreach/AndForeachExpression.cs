/*
 * Declares an AND expression whose handle evaluates every child expression over the same range and
 * adds up their match counts.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.AssetRules.Foreach {
    internal class AndForeachExpression : IForeachExpression {
        [ContentSerializer(FlattenContent = true)] public IForeachExpression[] Expressions { get; private set; }

        public IForeachExpressionHandle CreateHandle(IEnumerable<Patch> range) {
            return new AndForeachExpressionHandle(
                Expressions.Select(expr => expr.CreateHandle(range)).ToArray());
        }
    }
}
