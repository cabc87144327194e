/*
 * Represents one row of the summary report table, pairing an injection with a channel and carrying
 * the row's index, chromatogram and flags. Rows are identified by IsMatchedBy, which compares both
 * references; ParentUrl is derived from the injection's parent.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
	using Mivotor.Chromeleon.Data;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;

	internal class SummaryReportTableRow : CompareableTableRow
	{
		#region Properties

		private IInjection m_Injection;

		internal string ParentUrl
		{
			get
			{
				// Injection must be set before this is read; an injection without a parent gives
				// an empty string.
				IParentItem parent = this.Injection.Parent;
				return parent == null ? string.Empty : parent.Url.ToString();
			}
		}

		public IInjection Injection
		{
			get
			{
				return m_Injection;
			}
			internal set
			{
				this.m_Injection = value;
			}
		}

		private IChannel m_Channel;

		public IChannel Channel
		{
			get
			{
				return m_Channel;
			}
			internal set
			{
				m_Channel = value;
			}
		}

		public bool HasFixedChannel { get; internal set; }

		public int Index { get; internal set; }

		public bool IsMemberOfMainList { get; internal set; }

		public IChromatogram Chromatogram { get; internal set; }
		#endregion

		#region Methods

		internal bool IsMatchedBy(IInjection currentInjection, IChannel currentChannel)
		{
			// The interface references are compared for identity, and both must match, so a row
			// whose channel is null matches only a null channel.
			return this.Injection == currentInjection && this.Channel == currentChannel;
		}
		#endregion
	}
}
