using System;
using System.ComponentModel;
using System.Threading;
using Mivotor.Common.Controls.ProgressControls;

namespace Mivotor.Common.LogicUtil.Progress
{
    /// <summary>
    /// Runs an operation on a worker (<see cref="DoWork"/>, the worker's thread) and shows its
    /// progress in a <see cref="ProgressDialog"/>: the operation's percent of its current range
    /// (<see cref="AbsoluteProgressRange"/>) of the absolute scale up to
    /// <see cref="AbsoluteMaximumProgressValue"/>. <see cref="DelayExpired"/> tells the caller's
    /// thread when the operation still runs after the delay it was started with;
    /// <see cref="OperationCompleted"/> when it ended.
    /// </summary>
    public class ProgressNotifier : IProgressNotifier
    {
        private ProgressDialog m_Dialog;
        private IProgressDialog m_ProgressDialog;
        private SynchronizationContext m_Context;
        private volatile bool m_Running;

        /// <summary>A part of the absolute progress scale, from <see cref="Minimum"/> to <see cref="Maximum"/>.</summary>
        public class Range
        {
            public Range(int minimum, int maximum)
            {
                Minimum = minimum;
                Maximum = maximum;
            }

            public int Minimum { get; private set; }

            public int Maximum { get; private set; }
        }

        public event DoWorkEventHandler DoWork;

        public event RunWorkerCompletedEventHandler OperationCompleted;

        public event EventHandler DelayExpired;

        /// <summary>The part of the scale the operation's percent goes to.</summary>
        public Range AbsoluteProgressRange { get; set; }

        /// <summary>The end of the scale the dialog shows.</summary>
        public int AbsoluteMaximumProgressValue { get; set; } = 100;

        public bool IsOperationRunning
        {
            get { return m_Running; }
        }

        public bool IsCancelled
        {
            get { return (m_Dialog != null && m_Dialog.CancelRequested) || (m_ProgressDialog != null && m_ProgressDialog.HasUserCancelled); }
        }

        /// <summary>
        /// Starts the operation with <paramref name="argument"/>; its progress goes to
        /// <paramref name="range"/> (the whole scale where null) of a scale up to
        /// <paramref name="maximum"/>. After <paramref name="delay"/> seconds (none where zero)
        /// <see cref="DelayExpired"/> is raised while the operation still runs.
        /// </summary>
        public void RunOperationAsync(ProgressDialog dialog, object argument, Range range, int maximum, int delay)
        {
            m_Dialog = dialog;
            m_Context = SynchronizationContext.Current ?? new SynchronizationContext();
            AbsoluteMaximumProgressValue = maximum;
            AbsoluteProgressRange = range ?? new Range(0, maximum);
            m_Running = true;

            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => DoWork?.Invoke(this, e);
            worker.RunWorkerCompleted += (sender, e) =>
            {
                m_Running = false;
                OperationCompleted?.Invoke(this, e);
            };
            worker.RunWorkerAsync(argument);

            if (delay > 0)
            {
                var context = m_Context;
                ThreadPool.QueueUserWorkItem(state =>
                {
                    Thread.Sleep(TimeSpan.FromSeconds(delay));
                    if (m_Running)
                    {
                        context.Post(unused => DelayExpired?.Invoke(this, EventArgs.Empty), null);
                    }
                });
            }
        }

        /// <summary>
        /// Runs <paramref name="operation"/> with <paramref name="argument"/> on the caller's thread; its progress
        /// (percent of the whole scale) and texts go to <paramref name="dialog"/>.
        /// </summary>
        public void RunOperationSync(IProgressDialog dialog, Action<object> operation, object argument)
        {
            m_ProgressDialog = dialog;
            AbsoluteProgressRange = new Range(0, AbsoluteMaximumProgressValue);
            m_Running = true;
            try
            {
                operation(argument);
            }
            finally
            {
                m_Running = false;
                m_ProgressDialog = null;
            }
        }

        /// <summary>Shows <paramref name="percent"/> of the current range; a text, where given, as the dialog's second line.</summary>
        public void UpdateProgress(double percent, string text)
        {
            Range range = AbsoluteProgressRange ?? new Range(0, AbsoluteMaximumProgressValue);
            int value = range.Minimum + (int)Math.Round((range.Maximum - range.Minimum) * Math.Max(0, Math.Min(100, percent)) / 100);
            if (m_Dialog != null && !m_Dialog.IsDisposed && m_Dialog.IsHandleCreated)
            {
                m_Dialog.SetProgress(value, AbsoluteMaximumProgressValue, text);
            }

            if (m_ProgressDialog != null)
            {
                if (!string.IsNullOrEmpty(text))
                    m_ProgressDialog.Line2 = text;
                m_ProgressDialog.UpdateProgress(value, AbsoluteMaximumProgressValue);
            }
        }
    }
}
