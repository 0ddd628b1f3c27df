/*
 * A live match count over a range, with a change event and Destroy.
 */
using System;

namespace Reus.Model.AssetRules.Foreach
{
    public interface IForeachExpressionHandle
    {
        event EventHandler MatchCountChanged;

        int MatchCount { get; }

        void Destroy();
    }
}
