/*
 * Buffers user actions and fans them out to registered sinks, each of which pairs a filter with a
 * handler. Queue only appends under a lock; Pump later takes the whole queue and delivers every
 * action, in order, to a snapshot of the sinks. PumpSingle bypasses the queue. AddSink returns a
 * node that Remove later uses to unregister the sink.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using QuaviBex.Collections;

namespace Reus.Actions
{
    public class UserActionPump
    {
        #region Sink classes
        public class SinkPump
        {
            private Func<IUserAction, bool> selector;
            private Action<IUserAction> action;

            internal SinkPump(Func<IUserAction, bool> selection, Action<IUserAction> action)
            {
                this.selector = selection;
                this.action = action;
            }

            internal void Send(IUserAction userAction)
            {
                // A null selector accepts every action; otherwise the handler runs only when the
                // selector returns true.
                if (this.selector == null || this.selector.Invoke(userAction))
                {
                    this.action.Invoke(userAction);
                }
            }
        }
        #endregion

        #region Member variables
        private IndexedList<SinkPump> sinks = new IndexedList<SinkPump>();
        private List<IUserAction> actions = new List<IUserAction>();
        #endregion

        #region Methods
        public void Queue(IUserAction action)
        {
            lock (this.actions)
            {
                actions.Add(action);
            }
        }

        public void Pump()
        {
            IUserAction[] actions;

            lock (this.actions)
            {
                // Copying and clearing inside the lock means actions queued during delivery, even
                // by a sink, wait for the next Pump instead of altering this loop.
                actions = this.actions.ToArray();
                this.actions.Clear();
            }

            SinkPump[] sinks;
            // Sinks are snapshotted as well, so a handler can add or remove sinks without breaking
            // iteration; such changes apply from the next call.
            lock (this.sinks)
            {
                sinks = new SinkPump[this.sinks.Count];
                this.sinks.CopyTo(sinks, 0);
            }

            // Delivery is action-major: for actions A, B and sinks S1, S2, the order is S1(A),
            // S2(A), S1(B), S2(B).
            foreach (var action in actions)
            {
                foreach (var sink in sinks)
                {
                    sink.Send(action);
                }
            }
        }

        private IndexedListNode<SinkPump> AddSink(Action<IUserAction> action, Func<IUserAction, bool> selection = null)
        {
            lock (this.sinks)
            {
                return this.sinks.Add(new SinkPump(selection, action));
            }
        }

        public IndexedListNode<SinkPump> AddSink<T>(Action<T> action, Func<T, bool> selection = null) where T:IUserAction
        {
            // The type test runs before the cast, so the handler never sees other types;
            // AddSink<PauseAction> never receives a Message.
            return AddSink(a => action((T)a), a => a is T && (selection == null || selection((T)a)));
        }

        public void Remove(IndexedListNode<SinkPump> sink)
        {
            // A node that reports invalid is skipped without taking the lock.
            if (sink.IsValid)
            {
                lock (this.sinks)
                {
                    sink.Remove();
                }
            }
        }
        #endregion

        public void PumpSingle(IUserAction action)
        {
            SinkPump[] sinks;
            // This uses the same snapshot as Pump, so the action reaches the currently registered
            // sinks regardless of what is still queued.
            lock (this.sinks)
            {
                sinks = new SinkPump[this.sinks.Count];
                this.sinks.CopyTo(sinks, 0);
            }

            foreach (var sink in sinks)
            {
                sink.Send(action);
            }
        }
    }
}
