/*
 * Watches an observable collection taken from the planet and turns its change events into unlock
 * checks. Initialize fetches the collection, subscribes to CollectionChanged and seeds the current
 * size. Each event updates the shared ObservableCollectionStats, then runs the optional action and
 * predicate for additions or removals; a true predicate raises the fulfilled event. Running totals
 * of added and removed items are saved and restored with the condition, while the current size is
 * recomputed on every Initialize.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Reus.Controller;
using Reus.IO;
using Reus.Model;

namespace Reus.Unlock.UnlockConditions.InGame
{
    class CollectionMonitoringCondition<T> : InGameUnlockCondition
    {
        readonly Func<Planet, ObservableCollection<T>> getCollection;
        protected ObservableCollection<T> Collection;
        protected ObservableCollectionStats<T> CollectionChangedStats;

        public Func<ObservableCollectionStats<T>, bool> OnAddedPred
        {
            get;
            set;
        }
        public Func<ObservableCollectionStats<T>, bool> OnRemovedPred
        {
            get;
            set;
        }
        public Action<ObservableCollectionStats<T>> OnAddedAction
        {
            get;
            set;
        }
        public Action<ObservableCollectionStats<T>> OnRemovedAction
        {
            get;
            set;
        }        
        
        public CollectionMonitoringCondition(Func<Planet, ObservableCollection<T>> getCollection)
        {
            this.getCollection = getCollection;
        }

        public override Token Serialize()
        {
            var root = base.Serialize();
            root["TotalAdded"] = new TokenValue(CollectionChangedStats.TotalAdded);
            root["TotalRemoved"] = new TokenValue(CollectionChangedStats.TotalRemoved);

            return root;
        }

        public override void Deserialize(Token input)
        {
            base.Deserialize(input);
            CollectionChangedStats.TotalAdded = input.GetValue<int>("TotalAdded", 0);
            CollectionChangedStats.TotalRemoved = input.GetValue<int>("TotalRemoved", 0);
        }


        void ToObserveOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs changedEventArgs)
        {
            // Replace and Move events carry both old and new items, so they count toward both
            // totals and leave CurrentSize unchanged. A Reset, as raised by Clear, carries neither
            // list, so nothing is counted.
            int addedCount = changedEventArgs.NewItems != null ? changedEventArgs.NewItems.Count : 0;
            int removedCount = changedEventArgs.OldItems != null ? changedEventArgs.OldItems.Count : 0;

            // Added and Removed hold only this event's items, or null when it had none, while the
            // totals keep accumulating.
            CollectionChangedStats.Added = changedEventArgs.NewItems != null ? changedEventArgs.NewItems.Cast<T>().ToList() : null;
            CollectionChangedStats.Removed = changedEventArgs.OldItems != null ? changedEventArgs.OldItems.Cast<T>().ToList() : null;
            CollectionChangedStats.TotalAdded += addedCount;
            CollectionChangedStats.TotalRemoved += removedCount;
            // Example: a collection of 3 that receives one Add gives addedCount 1, raises
            // TotalAdded by 1 and sets CurrentSize to 4.
            CollectionChangedStats.CurrentSize += addedCount - removedCount;

            // Replace is treated as an addition; Move and Reset reach no callback.
            if(changedEventArgs.Action == NotifyCollectionChangedAction.Add || changedEventArgs.Action == NotifyCollectionChangedAction.Replace)
            {
                // The action runs before the predicate, so the predicate sees anything the action
                // changed in the stats.
                if(OnAddedAction != null)
                    OnAddedAction(CollectionChangedStats);

                if(OnAddedPred != null)
                {
                    if(OnAddedPred(CollectionChangedStats))
                        FireConditionFullfilledEvent();
                }
            }
            else if(changedEventArgs.Action == NotifyCollectionChangedAction.Remove)
            {
                if(OnRemovedAction != null)
                    OnRemovedAction(CollectionChangedStats);

                if(OnRemovedPred != null)
                {
                    if(OnRemovedPred(CollectionChangedStats))
                        FireConditionFullfilledEvent();
                }
            }
        }

        public override void Initialize(PlanetController controller)
        {
            // The base call runs first so planet and controller are set before the collection is
            // fetched.
            base.Initialize(controller);

            Collection = getCollection(controller.Planet);

            Collection.CollectionChanged += ToObserveOnCollectionChanged;
            // Taken from the live count rather than saved data, since CurrentSize is not
            // serialized.
            CollectionChangedStats.CurrentSize = Collection.Count;
        }

        public override void Uninitialize()
        {
            // The handler is detached before the reference is cleared, so later collection changes
            // no longer reach this condition.
            Collection.CollectionChanged -= ToObserveOnCollectionChanged;
            Collection = null;
            base.Uninitialize();
        }
    }
}
