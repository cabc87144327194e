/*
 * A text report writes itself to a given TextReportTarget.
 */
using File = System.IO.File;
using IOException = System.IO.IOException;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports
{
	public interface ITextReport
	{
		void WriteReport(TextReportTarget target);
	}
}
