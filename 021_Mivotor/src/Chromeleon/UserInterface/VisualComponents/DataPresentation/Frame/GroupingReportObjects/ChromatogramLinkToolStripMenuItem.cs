/*
 * Menu item that turns chromatogram linking on or off for an IChangeCommandTarget and shows that
 * target's current link state. Assigning ChangeCommandTarget hooks its StatusChanged event and
 * calls UpdateControls, which asks LinkSettingsControlsHelper whether the item is enabled and
 * checked. When the target reports a command-target-list or link-settings change, the item
 * refreshes again. A user click toggles Checked, since CheckOnClick is set in the designer part,
 * and OnCheckedChanged passes the new value back through the helper.
 */
using System;
using System.Windows.Forms;



namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
	public partial class ChromatogramLinkToolStripMenuItem : ToolStripMenuItem
	{
		#region Member variables

		private Mivotor.Common.LogicUtil.Commands.IChangeCommandTarget m_ChangeCommandTarget;
		/// <summary>
		/// True while UpdateControls writes Enabled and Checked, so the CheckedChanged event this
		/// raises is not treated as a user toggle and sent back to the target.
		/// </summary>
		private bool m_Initializing = false;

		#endregion

		#region Constructor

		public ChromatogramLinkToolStripMenuItem()
		{
			this.InitializeComponent();
		}

		#endregion

		#region Properties

		public Mivotor.Common.LogicUtil.Commands.IChangeCommandTarget ChangeCommandTarget
		{
			get
			{
				return m_ChangeCommandTarget;
			}
			set
			{
				// Unsubscribing from the previous target stops it from refreshing this item after
				// it has been replaced.
				if (m_ChangeCommandTarget != null)
				{
					m_ChangeCommandTarget.StatusChanged -= new EventHandler<Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs>(this.OnChangeCommandTarget_StatusChanged);
				}

				m_ChangeCommandTarget = value;
				if (m_ChangeCommandTarget != null)
				{
					m_ChangeCommandTarget.StatusChanged += new EventHandler<Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs>(this.OnChangeCommandTarget_StatusChanged);
				}

				this.UpdateControls();
			}
		}

		#endregion

		#region Public Methods

		public void UpdateControls()
		{
			// With no target, the item keeps whatever Enabled and Checked values it already had.
			if (ChangeCommandTarget == null)
			{
				return;
			}

			try
			{
				m_Initializing = true;

				LinkButtonStatus lLinkButtonStatus = LinkSettingsControlsHelper.GetLinkButtonStatus(LinkSourceType.Chromatogram, ChangeCommandTarget);

				Enabled = lLinkButtonStatus.IsEnabled;
				Checked = lLinkButtonStatus.IsChecked;
			}
			finally
			{
				// The flag is reset in finally, so an exception from the helper does not leave
				// later user clicks ignored.
				m_Initializing = false;
			}
		}

		#endregion

		#region Private Methods

		private void OnChangeCommandTarget_StatusChanged(object sender, Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs e)
		{
			// Other status ids are ignored, since only these two can change the link button state.
			if (e.StatusId == "CommandTargetListChanged" ||
				e.StatusId == "LinkSettingsChanged")
			{
				this.UpdateControls();
			}
		}

		private void OnCheckedChanged(object sender, EventArgs e)
		{
			if (ChangeCommandTarget == null)
			{
				return;
			}

			if (m_Initializing)
			{
				return;
			}

			LinkSettingsControlsHelper.ExecuteLinkButtonCheckedChanged(Checked, LinkSourceType.Chromatogram, ChangeCommandTarget);
		}

		#endregion
	}
}
