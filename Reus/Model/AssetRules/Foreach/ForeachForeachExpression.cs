/*
 * Declares an expression that builds one inner handle per patch in the range, each evaluated over
 * a single-patch range, and counts matches across them.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework.Content;

namespace Reus.Model.AssetRules.Foreach {
    internal class ForeachForeachExpression : IForeachExpression {
        [ContentSerializer] public IForeachExpression Expression { get; private set; }

        public IForeachExpressionHandle CreateHandle(IEnumerable<Patch> range) {
            return new ForeachForeachExpressionHandle(
                range.Select(p => Expression.CreateHandle(Enumerable.Repeat(p, 1))).ToArray());
        }
    }
}
