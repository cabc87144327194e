/*
 * Builds the integration report table and makes it both a link target and a change-command target.
 * Each command and status query goes first to a link helper bound to this table, and falls back to
 * the base table only when the helper does not take it. The table re-renders when linked context
 * data changes. It also supplies the extra types that the data-contract serializer needs.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using EventArgs = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData.OtherContextData.EventArgs;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Integration
{
	[CmDataContract(KnownTypes = "GetInternalKnownTypes")]
	internal class IntegrationReportTable : IntegrationReportTableBase, ILinkTarget, IChangeCommandTarget
	{
		public const string TableId = "integration";

		private static List<Type> s_KnownTypes;
		readonly LinkTargetChangeCommandTargetHelper m_LinkTargetChangeCommandTargetHelper;

		public IntegrationReportTable()
			: this(false)
		{
		}

		public IntegrationReportTable(bool usedForComparisonTable)
			: base(usedForComparisonTable)
		{
			// The helper is built around this instance, and its status changes are routed to this
			// table's handler.
			m_LinkTargetChangeCommandTargetHelper = new LinkTargetChangeCommandTargetHelper(this);
			m_LinkTargetChangeCommandTargetHelper.StatusChanged += OnLinkSettingsChangeCommandTargetHelperStatusChanged;
		}

		/// <summary>
		/// Before a renderer exists there is no sheet to name, so the short table name is used
		/// instead.
		/// </summary>
		string ILinkTarget.Name { get { return Renderer == null ? ShortTableName : Renderer.Sheet.Name; } }
		/// <summary>
		/// A new collection is built on each read, holding just the chromatogram link settings.
		/// </summary>
		LinkSettingsCollection ILinkTarget.LinkSettingsCollection { get { return new LinkSettingsCollection(new ILinkSettings[] { Properties.ChromatogramLinkSettings }); } }
		protected override string TableType { get { return TableId; } }

		protected override void OnOtherDataObjectChanged(object sender, EventArgs e)
		{
			base.OnOtherDataObjectChanged(sender, e);
			// The dependencies are flagged before Render so that the render sees that something
			// changed.
			if (ContextHelper.HasLinkingDataChanged(this, e))
			{
				ItemDependencies.HasSomethingChanged = true;
				Render();
			}
		}

		public override void Execute(IChangeCommand command)
		{
			// A true result means the helper handled the command, so the table is marked modified
			// and the command is recorded for undo; other commands go to the base class.
			if (m_LinkTargetChangeCommandTargetHelper.Execute(command))
			{
				TagAsModifiedIfInInteractiveMode();
				Environment.UndoRedo.AddCommand(command, this);
			}
			else
				base.Execute(command);
		}

		public override object QueryStatus(string statusId, object parameter)
		{
			var status = m_LinkTargetChangeCommandTargetHelper.QueryStatus(statusId, parameter);
			// A null status means the helper does not know this status ID.
			return status ?? base.QueryStatus(statusId, parameter);
		}

		public override MayExecuteResult MayExecute(IChangeCommand command)
		{
			var result = m_LinkTargetChangeCommandTargetHelper.MayExecute(command);
			// Hide from the helper means it does not claim the command, so the base class decides.
			return result == MayExecuteResult.Hide ? base.MayExecute(command) : result;
		}

		//Used by CmDataContract
		private static IEnumerable<Type> GetInternalKnownTypes()
		{
			// The list is built on the first call and reused after that.
			if (s_KnownTypes == null)
			{
				s_KnownTypes = new List<Type>();
				s_KnownTypes.Add(typeof(IntegrationReportTableData));
			}
			return s_KnownTypes;
		}
	}
}
