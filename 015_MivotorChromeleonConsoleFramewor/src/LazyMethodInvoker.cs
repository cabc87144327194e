/*
 * Runs an action once, the next time the WinForms message loop goes idle. Invoke builds an invoker
 * whose constructor subscribes to the static Application.Idle event. That subscription also keeps
 * the instance reachable. The idle handler unsubscribes first, then raises an event through an
 * EventManager, and that event's handler runs the action and reports any exception.
 */
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.ConsoleFramework
{
    /// <summary>
    /// Provides basic lazy invoke functionality when BeginInvoke/Invoke should be avoided.
    /// </summary>
    internal class LazyMethodInvoker
    {
        private EventManager m_InvokeManager;

        private Action InvokeAction { get; set; }

        public LazyMethodInvoker(Action invokeAction)
        {
            if (invokeAction == null)
                throw new ArgumentNullException("invokeAction");
            InvokeAction = invokeAction;

            Application.Idle += OnApplicationIdle;
        }

        public static void Invoke(Action invokeAction)
        {
            if (invokeAction == null)
                throw new ArgumentNullException("invokeAction");

            // The local is never used. The Idle subscription made in the constructor is what keeps
            // this invoker alive until it fires.
            LazyMethodInvoker invoker = new LazyMethodInvoker(invokeAction);
        }

        private void OnApplicationIdle(object sender, EventArgs e)
        {
            // Unsubscribing before anything else makes sure later idle events never run the action
            // again.
            Application.Idle -= OnApplicationIdle;
            try
            {
                // Create and raise the invoke event.
                // Check the manager to prevent multiple invokes.
                m_InvokeManager = new EventManager();
                m_InvokeManager.Add(OnInvoke);
                m_InvokeManager.RaiseEvent(EventArgs.Empty, this);
            }
            catch
            {
            }
        }

        private void OnInvoke(object sender, EventArgs e)
        {
            m_InvokeManager.RemoveAll(); // Cancel event.
            try
            {
                try
                {
                    InvokeAction.Invoke();
                }
                catch (Exception ex)
                {
                    // Errors from the action are reported here rather than passed on into the idle
                    // handler.
                    ChromeleonExceptionHandler.ReportError(ex);
                }
            }
            finally
            {
                // Clearing the delegate in a finally block, even when the action fails, releases
                // whatever it captured.
                InvokeAction = null;
            }
        }
    }
}
