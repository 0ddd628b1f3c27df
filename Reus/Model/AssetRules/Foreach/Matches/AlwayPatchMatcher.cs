using System;

namespace Reus.Model.AssetRules.Foreach.Matches
{
    /// <summary>
    /// Matches every patch; used when a rule names no matcher.
    /// </summary>
    public class AlwayPatchMatcher : IPatchMatcher, IPatchMatcherHandle
    {
        public IPatchMatcherHandle CreateHandle(Patch patch)
        {
            return this;
        }

        public bool IsMatch
        {
            get { return true; }
        }

        /// <summary>
        /// Never raised: the match never changes.
        /// </summary>
        public event EventHandler IsMatchChanged;

        /// <summary>
        /// The shared handle holds no subscriptions, so there is nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
