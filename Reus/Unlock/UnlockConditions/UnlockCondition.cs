/*
 * Root of all unlock conditions. Serialize writes the runtime class name under Type (for example
 * EvaluationCondition), and subclasses add their own keys to that dictionary.
 */
using System;
using Reus.IO;

namespace Reus.Unlock.UnlockConditions
{
    public abstract class UnlockCondition
    {
        protected UnlockCondition()
        {
        }

        public virtual Token Serialize()
        {
            var root = new TokenDictionary();
            root.Add("Type", GetType().Name);

            return root;
        }

        /// <summary>
        /// Nothing to restore at this level; overrides call it first.
        /// </summary>
        public virtual void Deserialize(Token input)
        {
            return;
        }
    }
}
