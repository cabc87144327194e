/*
 * Serves as the base user control for integration table dialogs and reaches its data through a
 * ChangeCommandTargetLink. Table properties, report context and environment are each queried by
 * name from the link on every access, and all three are null until a command target is set.
 * Subclasses react to a new target through OnCommandTargetChanged.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	/// <summary>
	/// Base class for all integration properties dialogs.
	/// </summary>
	internal partial class IntegrationReportTablePropertiesDialog : UserControl, IObjectWithChangeCommandTarget
	{
		#region Construction

		public IntegrationReportTablePropertiesDialog()
		{
			InitializeComponent();
		}
		#endregion
		#region	Fields

		private ChangeCommandTargetLink m_CommandTarget;
		#endregion

		#region ICommandTarget Members

		/// <summary>
		/// The link is created and subscribed only once, on the first assignment; later assignments
		/// just retarget it, so the handler is never attached twice. OnCommandTargetChanged runs on
		/// every assignment, including null or the same target.
		/// </summary>
		public IChangeCommandTarget ChangeCommandTarget
		{
			get
			{
				return m_CommandTarget == null ? null : m_CommandTarget.CommandTarget;
			}
			set
			{
				if(m_CommandTarget == null)
				{
					m_CommandTarget = new ChangeCommandTargetLink(value);
					m_CommandTarget.StatusChanged += CommandTarget_StatusChanged;
				}
				else
				{
					m_CommandTarget.CommandTarget = value;
				}
				OnCommandTargetChanged();
			}
		}
		#endregion
		#region Properties

		protected IntegrationReportTableProperties TableProperties
		{
			get
			{
				return m_CommandTarget == null ? null : m_CommandTarget.QueryStatusObject<IntegrationReportTableProperties>("IntegrationTableProperties");
			}
		}
		protected IReportObject Context
		{
			get
			{
				return m_CommandTarget == null ? null : m_CommandTarget.QueryStatusObject<IReportObject>("TableReportContext");
			}
		}
		#endregion
		#region	Methods

		/// <summary>
		/// Commands run only while the studio is running. A non-null environment means the link
		/// exists, because TryGetEnvironment returns null without it.
		/// </summary>
		protected void TryExecuteCommand(IChangeCommand command)
		{
			var environment = TryGetEnvironment();
			if (environment != null && environment.State.EnvironmentState == EnvironmentState.StudioRunning)
			{
				m_CommandTarget.TryExecuteCommandAndReportErrors(command);
			}
		}
		#endregion
		#region	Virtual methods

		/// <summary>
		/// Empty by default; subclasses override it to react to the link's status changes.
		/// </summary>
		protected virtual void CommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
		{
		}
		protected virtual void OnCommandTargetChanged()
		{
		}
		#endregion
		#region	Helper methods

		protected IDataPresentationEnvironment TryGetEnvironment()
		{
			return m_CommandTarget == null ? null : m_CommandTarget.QueryStatusObject<IDataPresentationEnvironment>("Environment");
		}
		#endregion
	}
}
