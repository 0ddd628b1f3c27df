/*
 * Ties an unlock condition to the game content it releases. Assigning an in-game condition
 * subscribes to its Fullfilled event, and when that event fires Unlock flags the item, unlocks the
 * content through IActualUnlockable and sets the linked achievement. Assigning the content locks
 * it at once, so it stays unavailable until unlocked. Serialize and Deserialize persist the flags
 * and the condition's own state.
 */
using QuaviBex;
using Reus.Model;
using Reus.Unlock.UnlockConditions;
using QuaviBex.Collections;
using Reus.Unlock.Unlockables;
using Microsoft.Xna.Framework.Content;
using Reus.View.Nature;
using Reus.Settings.View;
using Reus.IO;

namespace Reus.Unlock
{
    public abstract class Unlockable<T> : IUnlockable
        where T : UnlockCondition
    {
        IActualUnlockable actualUnlockable;
        T condition;

        public T Condition
        {
            get
            {
                return condition;
            }
            set
            {
                condition = value;
                // Only in-game conditions raise an event; end-game conditions are not subscribed
                // here.
                if(value as InGameUnlockCondition != null)
                    ((InGameUnlockCondition)(object)value).Fullfilled += OnUnlockConditionFullfilled;

            }
        }

        public IActualUnlockable ActualUnlockable
        {
            get
            {
                return actualUnlockable;
            }
            set
            {
                actualUnlockable = value;
                if(actualUnlockable != null)
                    actualUnlockable.LockData();
            }
        }

        public Achievements Achievement
        {
            get; set;
        }

        public bool IsUnlocked
        {
            get; private set;
        }

        public bool Enabled
        {
            get; set;
        }

        public UnlockDescription Description
        {
            get; set;
        }

        public int Level
        {
            get
            {
                // Defaults to level 1 when no description is set.
                return Description != null ? Description.Level : 1;
            }
        }

        public string Name
        {
            get;
            private set;
        }

        protected Unlockable(string name)
        {
            Enabled = true;
            IsUnlocked = false;
            Name = name;
            Achievement = Achievements.None;
        }

        public TokenDictionary Serialize()
        {
            TokenDictionary root = new TokenDictionary();
            root.Add("Name", new TokenValue(Name));
            root.Add("IsUnlocked", new TokenValue(IsUnlocked));
            root.Add("Enabled", Enabled);

            // Requires a condition to be set; its token is nested under Condition.
            root["Condition"] = condition.Serialize();

            return root;
        }

        public void Deserialize(TokenDictionary root)
        {
            // Restores the flags without calling Unlock or Lock, so the content's lock state is
            // not changed here. Name is not read back and comes only from the constructor.
            IsUnlocked = root["IsUnlocked"].GetValue(false);
            Enabled = root["Enabled"].GetValue(false);

            condition.Deserialize(root["Condition"]);
        }

        public virtual void Unlock()
        {
            IsUnlocked = true;
            if(actualUnlockable != null)
                actualUnlockable.UnlockData();

            // Every unlock also sets the linked achievement, including the Achievements.None
            // default.
            Application.Instance.Achievements[Achievement].IsSet = true;
        }

        public void Lock()
        {
            // Relocks the content but leaves the achievement set.
            IsUnlocked = false;
            if(ActualUnlockable != null)
                ActualUnlockable.LockData();
        }

        /// <summary>
        /// Overridable hook between the condition's event and Unlock.
        /// </summary>
        protected virtual void OnUnlockConditionFullfilled(UnlockCondition cond)
        {
            Unlock();
        }

    }
}
