using Mivotor.Common.LogicUtil.Commands;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportView.Tables.DataAuditTrail
{
	public partial class PropertiesControl : UserControl, IObjectWithChangeCommandTarget
	{
		/// <summary>
		/// Represents a value which indicates whether this instance is currently initializing
		/// </summary>
		private bool m_Initializing;

		/// <summary>
		/// Represents the command handler of this instance.
		/// </summary>
		private DataAuditTrailReportTableCommands m_Commands;

		#region [Properties]

		/// <summary>
		/// Provides access to a value which indicates whether this instance is currently initializing.
		/// </summary>
		public bool Initializing
		{
			get { return m_Initializing; }
		}

		/// <summary>
		/// Provides access to the command handler of this instance.
		/// </summary>
		internal DataAuditTrailReportTableCommands Commands
		{
			get { return m_Commands; }
			set { m_Commands = value; }
		}

		#endregion

		#region [IObjectWithChangeCommandTarget - Member]

		public IChangeCommandTarget ChangeCommandTarget
		{
			get
			{
				if (m_Commands == null)
				{
					return null;
				}
				return m_Commands.ChangeCommandTarget;
			}

			set
			{
				// Assigning the current target again does nothing and does not reload the
				// controls.
				if (ChangeCommandTarget == value)
				{
					return;
				}

				// The commands object is created once and subscribed once; later targets are only
				// swapped in, so the StatusChanged handler is never added twice.
				if (m_Commands == null)
				{
					m_Commands = new DataAuditTrailReportTableCommands(value);
					m_Commands.StatusChanged += ChangeCommandTarget_StatusChanged;
				}
				else
				{
					m_Commands.ChangeCommandTarget = value;
				}

				LoadDataToControls();
			}
		}

		/// <summary>
		/// Provides access to the table's properties.
		/// </summary>
		internal DataAuditTrailReportTableProperties Properties
		{
			get
			{
				// Null until a change command target has been set.
				if (ChangeCommandTarget == null)
				{
					return null;
				}
				return m_Commands.Properties;
			}
		}

		#endregion

		#region [LoadDataToControls]

		/// <summary>
		/// Loads contents of the specified properties into the controls on this pane.
		/// </summary>
		internal virtual void DoLoadDataToControls(DataAuditTrailReportTableProperties props)
		{
			// empty
		}

		/// <summary>
		/// Loads configuration into the Controls on this properties pane.
		/// </summary>
		protected void LoadDataToControls()
		{
			DataAuditTrailReportTableProperties props = Properties;
			if (props == null)
			{
				return;
			}

			// The previous flag is restored rather than cleared so nested loads keep Initializing
			// true until the outermost one ends, letting change handlers ignore programmatic
			// updates.
			bool wasInitializing = m_Initializing;
			m_Initializing = true;
			try
			{
				DoLoadDataToControls(props);
			}
			finally
			{
				m_Initializing = wasInitializing;
			}
		}

		/// <summary>
		/// Called when the status of the commands changed; reloads the controls.
		/// </summary>
		protected virtual void OnStatusChanged(StatusChangedEventArgs e)
		{
			LoadDataToControls();
		}

		private void ChangeCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
		{
			OnStatusChanged(e);
		}

		#endregion

		#region [Dispose]

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			// Unsubscribing here stops the commands object from keeping a disposed pane alive or
			// reloading it.
			if (disposing && m_Commands != null)
			{
				m_Commands.StatusChanged -= ChangeCommandTarget_StatusChanged;
			}

			base.Dispose(disposing);
		}

		#endregion
	}
}
