/*
 * Builds a table one column at a time from seven string settings; NumberOfColumns gives the
 * current count.
 */
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
	internal interface IColumnInitializable
	{
		void AppendColumn(string formula, string header, string unit, string format, string injectionHeader, string channelHeader, string componentHeader);
		int NumberOfColumns { get; }
	}
}
