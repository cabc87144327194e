/*
 * Hosts a queue panel stacked above a ready-check results panel in a split container, with two
 * message bars beside the queue panel. The constructor hands the queue panel the delay-start bar,
 * the results control, a callback for showing or hiding the results pane, and a message bar
 * controller shared with the ready-check bar. OnLoad records the splitter assembly version and
 * hides the results pane. ReadyCheckResultsVisible picks a strategy from that version: newer
 * splitters collapse Panel2 directly, while older ones move the splitter and remember the pane
 * height so it can be restored.
 */
using System.Reflection;
using System;
using System.Windows.Forms;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.UserInterface.InstrumentControls;
using Mivotor.EventsHelper;
using System.ComponentModel;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.InstrumentViews.Properties;


namespace Mivotor.Chromeleon.InstrumentViews
{
	public partial class QueueView : UserControl
	{
		/// <summary>
		/// Splitter assemblies at or above this version take the Panel2Collapsed path in
		/// ReadyCheckResultsVisible.
		/// </summary>
		private static readonly System.Version SyncfusionSplitterRefreshFixVersion = new System.Version("7.403.0.20");

		private ReadyCheckMessageBarController m_MessageBarController;
		private int m_ReadyCheckPanelMinSize;
		private System.Version m_SyncfusionSplitterVersion;
		/// <summary>
		/// Starts true, so setting false in OnLoad counts as a change and really hides the pane.
		/// </summary>
		private bool m_ReadyCheckResultsVisible = true;

		public QueueView()
		{
			InitializeComponent();

			m_DelayStartMessageBar.Message = Resources.StartTimeWarning;

			m_MessageBarController = new ReadyCheckMessageBarController(m_QueuePanel);
			m_MessageBarController.PropertyChanged += new PropertyChangedEventHandler(OnMessageBarControllerPropertyChanged);
			m_ReadyCheckMessageBar.Controller = m_MessageBarController;
			// EnableCheckResultsControl is passed as a callback so the queue panel can show or
			// hide the results pane itself.
			m_QueuePanel.Initialize(m_DelayStartMessageBar, m_CheckResultsControl, EnableCheckResultsControl, m_MessageBarController);
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			m_SyncfusionSplitterVersion = m_SplitContainer.GetType().Assembly.GetName().Version;

			if (!this.DesignMode)
			{
				// Captured before hiding, because the older-splitter path sets Panel2MinSize to 0
				// and later restores this value.
				m_ReadyCheckPanelMinSize = m_SplitContainer.Panel2MinSize;
				ReadyCheckResultsVisible = false;
				m_CheckResultsControl.Visible = true; // Show the check results even if just connected.
				m_QueuePanel.UpdateStartButton();
				m_QueuePanel.DisableControls();
			}
		}

		/// <summary>
		/// The client side instrument we are querying.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IInstrument Instrument
		{
			get
			{
				return m_QueuePanel.Instrument;
			}
			set
			{
				// Assigning the same instrument does nothing, including no refresh of the check
				// results.
				if (m_QueuePanel.Instrument != value)
				{
					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
					// Layout is held while the queue panel switches instrument.
					// ResumeLayout(false) does not lay out, so Panel1 is laid out explicitly.
					m_SplitContainer.Panel1.SuspendLayout();
					m_SplitContainer.Panel2.SuspendLayout();
					m_SplitContainer.SuspendLayout();

					m_QueuePanel.Instrument = value;

					m_SplitContainer.Panel1.ResumeLayout(false);
					m_SplitContainer.Panel1.PerformLayout();
					m_SplitContainer.Panel2.ResumeLayout(false);
					m_SplitContainer.ResumeLayout(false);

					System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;

					m_CheckResultsControl.InstrumentAssigned();

					// A null instrument, as assigned in Dispose, only resets the results control.
					if (m_QueuePanel.Instrument != null)
					{
						m_CheckResultsControl.ProcessCheckResults(m_QueuePanel.Instrument.QueueControl.ReadyCheckResults);
					}
				}
			}
		}

		/// <summary>
		/// Results pane height saved when hiding on older splitters.
		/// </summary>
		int SavedReadyCheckPanelHeight { get; set; }

		internal bool ReadyCheckResultsVisible
		{
			get
			{
				return m_ReadyCheckResultsVisible;
			}
			set
			{
				if (value != m_ReadyCheckResultsVisible)
				{
					m_ReadyCheckResultsVisible = value;
					if (m_SyncfusionSplitterVersion >= SyncfusionSplitterRefreshFixVersion)
					{
						m_SplitContainer.Panel2Collapsed = !value;
					}
					else if (m_ReadyCheckResultsVisible)
					{
						m_SplitContainer.Panel2MinSize = m_ReadyCheckPanelMinSize;
						// Puts the splitter back so Panel2 regains its saved height, e.g. Height
						// 500, SplitterWidth 4 and saved 120 give SplitterDistance 376.
						m_SplitContainer.SplitterDistance = m_SplitContainer.Height - m_SplitContainer.SplitterWidth - SavedReadyCheckPanelHeight;
					}
					else
					{
						SavedReadyCheckPanelHeight = m_SplitContainer.Panel2.Height;
						m_SplitContainer.Panel2MinSize = 0;
						// Moves the splitter to the bottom edge so Panel2 shrinks to zero height,
						// which the zero minimum size allows.
						m_SplitContainer.SplitterDistance = m_SplitContainer.Height - m_SplitContainer.SplitterWidth;
					}
				}
			}
		}

		internal void EnableCheckResultsControl(bool value)
		{
			ReadyCheckResultsVisible = value;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Goes through the Instrument setter so the queue panel releases its instrument
				// before the components are disposed.
				Instrument = null;

				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		internal CheckResultsControl CheckResultsControl
		{
			get { return m_CheckResultsControl; }
		}

		private void OnSplitterDoubleClick(object sender, EventArgs e)
		{
			ReadyCheckResultsVisible = !ReadyCheckResultsVisible;
		}

		private void OnMessageBarControllerPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only a cleared message is written to the bar here.
			if (e.PropertyName == "Message" && string.IsNullOrEmpty(m_MessageBarController.Message))
			{
				// Make sure no sweep anim to pass. Otherwise message is shown again on top of timer.
				var slideEffect = m_ReadyCheckMessageBar.SlideEffect;
				m_ReadyCheckMessageBar.SlideEffect = false;

				m_ReadyCheckMessageBar.Message = m_MessageBarController.Message;

				m_ReadyCheckMessageBar.SlideEffect = slideEffect;
			}
		}
	}
}
