using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    /// <summary>
    /// Follows a running sequence and makes the mini plots of its injections while they acquire: while someone
    /// listens to <see cref="ChromatogramPlotCreated"/>, the plot of each running injection of the sequence on the
    /// channel is made again from its data every few seconds (on the thread that made the monitor), and the event
    /// is raised with the injection as sender. One monitor a sequence and channel.
    /// Written from the callers in 038.
    /// </summary>
    internal class RunningSequenceMonitor
    {
        /// <summary>How often the plots of the running injections are made again.</summary>
        private const int RefreshIntervalMilliseconds = 5000;

        private static readonly Dictionary<string, RunningSequenceMonitor> s_Monitors = new Dictionary<string, RunningSequenceMonitor>();

        private readonly ISequence m_Sequence;
        private readonly string m_Channel;
        private readonly Timer m_Timer = new Timer { Interval = RefreshIntervalMilliseconds };
        private IDictionary<string, object> m_PlotStyles;
        private EventHandler m_ChromatogramPlotCreated;

        private RunningSequenceMonitor(ISequence sequence, string channel, IDictionary<string, object> plotStyles)
        {
            m_Sequence = sequence;
            m_Channel = channel;
            m_PlotStyles = plotStyles;
            m_Timer.Tick += (sender, e) => RefreshRunningInjections();
        }

        /// <summary>The monitor of <paramref name="sequence"/> on <paramref name="channel"/>, which draws with <paramref name="plotStyles"/>.</summary>
        public static RunningSequenceMonitor Get(ISequence sequence, string channel, IDictionary<string, object> plotStyles)
        {
            if (sequence == null)
                throw new ArgumentNullException("sequence");
            string key = Convert.ToString(sequence.Url) + "\n" + channel;
            lock (s_Monitors)
            {
                RunningSequenceMonitor monitor;
                if (!s_Monitors.TryGetValue(key, out monitor))
                {
                    monitor = new RunningSequenceMonitor(sequence, channel, plotStyles);
                    s_Monitors[key] = monitor;
                }
                monitor.m_PlotStyles = plotStyles;
                return monitor;
            }
        }

        /// <summary>Raised when the plot of a running injection (the sender) was made again.</summary>
        public event EventHandler ChromatogramPlotCreated
        {
            add
            {
                m_ChromatogramPlotCreated += value;
                m_Timer.Enabled = m_ChromatogramPlotCreated != null;
            }
            remove
            {
                m_ChromatogramPlotCreated -= value;
                m_Timer.Enabled = m_ChromatogramPlotCreated != null;
            }
        }

        private void RefreshRunningInjections()
        {
            IInjectionList injections = m_Sequence.Injections;
            if (injections == null)
            {
                return;
            }
            List<IInjection> running = injections.Cast<IInjection>().Where(injection =>
            {
                InjectionStatus status;
                return injection.TryGetStatus(out status) && status == InjectionStatus.Running;
            }).ToList();
            foreach (IInjection injection in running)
            {
                ChromatogramPlotCache.RemovePlotImages(injection, m_Channel);
                ChromatogramPlotCache.CreatePlotImage(injection, m_Channel, m_PlotStyles);
                m_ChromatogramPlotCreated?.Invoke(injection, EventArgs.Empty);
            }
        }
    }
}
