/*
 * Forwards completion reports for sequence and injection tasks to optional callbacks, running them
 * on the thread that owns a Windows Forms control. Each report method checks its arguments, then
 * queues the callback with BeginInvoke so the caller does not wait for it to run.
 */
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.ConsoleFramework
{
    public class InjectionTaskSubscriber
    {
        public Control Control { get; private set; }

        private Action<SequenceTask> SequenceTaskCompletedAction { get; set; }

        private Action<InjectionTask, InjectionTaskResult> InjectionTaskCompletedAction { get; set; }

        /// <summary>
        /// Only the control is required; either callback may be null, which makes the matching
        /// report method do nothing after its argument checks.
        /// </summary>
        public InjectionTaskSubscriber(Control control, Action<SequenceTask> sequenceTaskCompletedAction, Action<InjectionTask, InjectionTaskResult> injectionTaskCompletedAction)
        {
            if (control == null)
                throw new ArgumentNullException("control");

            Control = control;

            SequenceTaskCompletedAction = sequenceTaskCompletedAction;

            InjectionTaskCompletedAction = injectionTaskCompletedAction;
        }

        public void ReportSequenceTaskCompletion(SequenceTask task)
        {
            if (task == null)
                throw new ArgumentNullException("task");

            // A report is dropped without error while the control is disposed or has no window
            // handle yet, since BeginInvoke needs a live handle to post to.
            if (SequenceTaskCompletedAction != null && !Control.IsDisposed && Control.IsHandleCreated)
                Control.BeginInvoke(SequenceTaskCompletedAction, new object[] { task });
        }

        public void ReportInjectionTaskCompletion(InjectionTask task, InjectionTaskResult result)
        {
            if (task == null)
                throw new ArgumentNullException("task");

            if (result == null)
                throw new ArgumentNullException("result");

            if (InjectionTaskCompletedAction != null && !Control.IsDisposed && Control.IsHandleCreated)
                Control.BeginInvoke(InjectionTaskCompletedAction, new object[] { task, result });
        }
    }
}
