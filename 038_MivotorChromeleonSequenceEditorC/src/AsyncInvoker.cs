/*
 * Coalesces actions keyed by ActionId and runs them later on the control's UI thread. Post stores
 * or replaces an action and schedules at most one pending BeginInvoke callback, which drains the
 * dictionary and runs each action once, ignoring its exceptions.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    internal class AsyncInvoker
    {
        private Control m_Invoker;
        private bool m_InvokePosted;
        private readonly ConcurrentDictionary<ActionId, Action> m_PostedActions = new ConcurrentDictionary<ActionId, Action>();
        public AsyncInvoker(Control invoker)
        {
            m_Invoker = invoker;
        }

        public void Post(ActionId id, Action action)
        {
            // Posting an id again before the callback runs keeps only the newest action.
            m_PostedActions.AddOrUpdate(id, action, (key, value) => action);
            // Without a handle, or once disposed, the action stays queued until a later Post
            // schedules a callback.
            if (!m_InvokePosted && !m_Invoker.IsDisposed && m_Invoker.IsHandleCreated)
            {
                // Set before the callback is scheduled, since it may run (and reset the flag) at once.
                m_InvokePosted = true;
                m_Invoker.BeginInvoke(new Action(InvokeCallback));
            }
        }

        public void Clear()
        {
            m_PostedActions.Clear();
        }

        private void InvokeCallback()
        {
            // Cleared before draining, so a Post arriving mid-drain schedules another callback
            // instead of being stranded.
            m_InvokePosted = false;
            while (m_PostedActions.Count > 0)
            {
                var id = m_PostedActions.Keys.First();
                Action action;
                if (m_PostedActions.TryRemove(id, out action))
                {
                    try
                    {
                        action();
                    }
                    catch
                    {
                        // Action is invalid. E.g. control used by the action is already disposed.
                    }
                }
            }
        }


        public enum ActionId
        {
            RefreshView,
            ReassignSequence,
            RefreshGrid,
            RefreshRackView
        }
    }
}
