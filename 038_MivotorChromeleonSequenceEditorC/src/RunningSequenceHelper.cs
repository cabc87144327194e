using System;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
	internal class RunningSequenceHelper
	{
		private readonly IDataContext m_DataContext;
		private RunningSequenceMonitor m_Monitor;
		private bool m_IsSetDefaultGridRowHeight;

		/// <summary>
		/// Initializes a new instance.
		/// </summary>
		public RunningSequenceHelper(IDataContext dataContext)
		{
			if (dataContext == null)
				throw new ArgumentNullException("dataContext");

			m_DataContext = dataContext;
		}

		/// <summary>
		/// Best effort: any exception is swallowed. When no channel is selected, this only picks a
		/// default channel and returns without creating a monitor. The data context's reaction to
		/// the new SelectedChannel is what starts monitoring.
		/// </summary>
		public void StartMonitoring()
		{
			try
			{
				// If a monitor is already active, clear it and reset the actual
				// chromatogram plot.
				this.StopMonitoring();

				// Quit if there doesn't appear to be a sequence running.
				var runningInjection = m_DataContext.RunningInjection;
				if (runningInjection == null)
					return;

				// Quit if we can't find a folder for the running sequence.
				var sequence = runningInjection.Sequence;
				if (sequence == null)
					return;

				var channel = m_DataContext.SelectedChannel;

				// Check for a valid channel or derive a reasonable default from
				// the current configuration.
				if (string.IsNullOrEmpty(channel))
				{
					var defaultChannelName = SequenceEditorHelper.GetDefaultChannelName(sequence);

					// If we have a default channel name we can just set it here and
					// allow the data context to update to this new data.
					if (!string.IsNullOrEmpty(defaultChannelName))
					{
						m_DataContext.SelectedChannel = defaultChannelName;
						return;
					}


					// If we do not have a default channel name we need to decide what
					// to use for a channel. We'll default to a TIC if we see an MS
					// device. Otherwise, we'll default to the first signal that we see.
					var instrument = m_DataContext.Instrument;
					if (instrument != null)
					{
						var foundMSDevice = instrument.Devices.Any(item => item.Name == "MSDevice");

						if (foundMSDevice)
						{
							m_DataContext.SelectedChannel = "TIC";
							return;
						}
						else if (instrument.Signals.Any())
						{
							var defaultSignal = instrument.Signals.First();
							m_DataContext.SelectedChannel = defaultSignal.Name;
							return;
						}
					}

					// No channel could be chosen, so no monitor is created.
					return;
				}

				var channelPlotStyles = m_DataContext.ChromatogramPlotModel.GetPlotStyles(sequence);
				Monitor = RunningSequenceMonitor.Get(sequence, channel, channelPlotStyles);
			}
			catch (Exception)
			{
				// This is best effort, eat it if we have an exception
			}
		}

		public void StopMonitoring()
		{
			Monitor = null;
		}

		public RunningSequenceMonitor Monitor
		{
			[System.Diagnostics.DebuggerStepThrough]
			get
			{
				return m_Monitor;
			}
			// Moves the plot-created handler from the old monitor to the new one, so events from a
			// stale monitor stop reaching this helper. The row-height flag is reset so the next
			// running sequence applies it again. The running injection is refreshed at once rather
			// than waiting for the first event.
			private set
			{
				if (value != m_Monitor)
				{
					if (m_Monitor != null)
					{
						m_Monitor.ChromatogramPlotCreated -= this.OnChromatogramPlotCreated;
					}
					m_Monitor = value;
					m_IsSetDefaultGridRowHeight = false;
					if (m_Monitor != null)
					{
						m_Monitor.ChromatogramPlotCreated += this.OnChromatogramPlotCreated;
						this.RefreshRunningInjection();
					}
				}
			}
		}

		private void OnChromatogramPlotCreated(object sender, EventArgs e)
		{
			var injection = sender as Data.IInjection;
			// Ignores plots from injections outside the sequence shown in this editor.
			if (injection != null && injection.Parent == m_DataContext.Sequence)
			{
				// This changes the row height and triggers a relayout, it is done at
				// this place because we only detect that the sequence is actually
				// running in this callback.
				if (!m_IsSetDefaultGridRowHeight)
				{
					m_IsSetDefaultGridRowHeight = true;

					// Only a table still in its default layout is resized, so a user-adjusted
					// layout is kept.
					if (m_DataContext.Sequence.TableLayoutIsDefault)
					{
						SequenceEditorHelper.SetDefaultGridRowHeight(m_DataContext.GroupingGrid);
					}
				}

				this.RefreshInjection(injection);
			}
		}

		private void RefreshRunningInjection()
		{
			if (m_DataContext.RunningInjection != null)
			{
				this.RefreshInjection(m_DataContext.RunningInjection);
			}
		}

		private void RefreshInjection(Data.IInjection injection)
		{
			if (m_DataContext.InjectionList != null)
			{
				var index = m_DataContext.InjectionList.IndexOf(injection);
				// IndexOf gives -1 when the injection is not in the list, and no cell is refreshed
				// then.
				if (index >= 0 && index < m_DataContext.InjectionList.Count)
				{
					ChromatogramPlotCellRenderer.RefreshChromatogramCell(index, m_DataContext.GroupingGrid);
				}
			}
		}

	}
}
