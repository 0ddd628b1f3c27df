/*
 * Folds its matchers into one compiled predicate over NatureAsset. Inserting a matcher marks the
 * predicate stale. The next read of MatchMethod then rebuilds it by joining each matcher's
 * expression with short-circuit AND, in list order. An empty collection matches every asset.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace Reus.Model.AssetRules
{
    public class AssetMatcherCollection : Collection<IAssetMatcher>
    {
        private Func<NatureAsset, bool> matchMethod;

        public Func<NatureAsset, bool> MatchMethod
        {
            get
            {
                Validate();
                return matchMethod;
            }
            private set
            {
                matchMethod = value;
            }
        }

        protected override void InsertItem(int index, IAssetMatcher item)
        {
            invalid = true;
            base.InsertItem(index, item);
        }

        private void Validate()
        {
            if (invalid)
            {
                if (Count == 0)
                {
                    MatchMethod = n => true;
                }
                else
                {
                    var input = Expression.Parameter(typeof(NatureAsset), "asset");
                    var expr = this[0].CreateExpression(input);
                    for (var i = 1; i < Count; i++)
                    {
                        // Three matchers give m0 && m1 && m2, all reading the same asset
                        // parameter.
                        expr = Expression.AndAlso(expr, this[i].CreateExpression(input));
                    }
                    var lambda = Expression.Lambda<Func<NatureAsset, bool>>(expr, input);

                    MatchMethod = lambda.Compile();
                }
                invalid = false;
            }
        }

        /// <summary>
        /// Starts true so the first read of MatchMethod compiles the predicate.
        /// </summary>
        private bool invalid = true;
    }
}
