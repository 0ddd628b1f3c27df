/*
 * Base for conditions that watch a running game. Initialize stores the planet and its controller,
 * and subclasses build their monitoring on top of that. FireConditionFullfilledEvent marks the
 * condition fulfilled and notifies Fullfilled subscribers. The fulfilled flag is saved next to the
 * type name.
 */
using System;
using System.Collections.Generic;
using Reus.Controller;
using Reus.Model;
using Reus.IO;

namespace Reus.Unlock.UnlockConditions
{
    /// <summary>
    /// Monitors changes in the current game for each given iteration.
    /// </summary>
    public abstract class InGameUnlockCondition : UnlockCondition
    {
        protected Planet planet;
        protected PlanetController controller;

        bool isFullfilled;

        public delegate void ConditionFullfilledDelegate(InGameUnlockCondition condition);
        ConditionFullfilledDelegate fullfilled;

        public event ConditionFullfilledDelegate Fullfilled
        {
            // Lock-free subscription: the combined delegate is stored only if the field still
            // equals the snapshot it was built from. If another thread changed the field
            // meanwhile, CompareExchange returns the newer value and the loop retries with it.
            add
            {
                ConditionFullfilledDelegate current = fullfilled;
                ConditionFullfilledDelegate snapshot;
                do
                {
                    snapshot = current;
                    ConditionFullfilledDelegate updated = (ConditionFullfilledDelegate)Delegate.Combine(snapshot, value);
                    current = System.Threading.Interlocked.CompareExchange(ref fullfilled, updated, snapshot);
                }
                while (!object.ReferenceEquals(snapshot, current));
            }
            remove
            {
                ConditionFullfilledDelegate current = fullfilled;
                ConditionFullfilledDelegate snapshot;
                do
                {
                    snapshot = current;
                    ConditionFullfilledDelegate updated = (ConditionFullfilledDelegate)Delegate.Remove(snapshot, value);
                    current = System.Threading.Interlocked.CompareExchange(ref fullfilled, updated, snapshot);
                }
                while (!object.ReferenceEquals(snapshot, current));
            }
        }
        
        public bool IsFullfilled
        {
            get
            {
                return isFullfilled;
            }

            set
            {
                // Setting false re-runs Initialize with the stored controller, so this needs a
                // controller from an earlier Initialize call.
                isFullfilled = value;

                if(!isFullfilled)
                    Initialize(controller);
            }
        }


        public void FireConditionFullfilledEvent()
        {
            // The flag is set before handlers run, so handlers already see the condition as
            // fulfilled. The handler field is invoked directly, so at least one Fullfilled handler
            // must be attached; Unlockable.Condition attaches one for in-game conditions.
            IsFullfilled = true;
            fullfilled(this);
        }


        public virtual void Initialize(PlanetController controller) 
        {
            planet = controller.Planet;
            this.controller = controller;
        }

        public virtual void Uninitialize() 
        {
            planet = null;
            this.controller = null;
        }


        public override void Deserialize(Token input)
        {
            base.Deserialize(input);
            // The loaded flag is stored directly; initialization is left to the caller.
            isFullfilled = input.GetValue<bool>("IsFullfilled", false);
        }

        public override Token Serialize()
        {
            // Relies on UnlockCondition.Serialize returning a TokenDictionary, which the base
            // does.
            var root = (TokenDictionary)base.Serialize();
            root.Add("IsFullfilled", IsFullfilled);
            return root;
        }
    }
}
