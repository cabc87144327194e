/*
 * Declares a paged preview over an IWorkbook renderer. It exposes the page position and page count
 * within the current sheet, draws the current page onto a control with an error message as an out
 * value, offers page navigation that returns a bool, and raises a CurrentPageChanged event.
 */
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Controls;
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing
{
    public interface IPreviewer : IChangeCommandTarget
    {
        int CurrentPageOfSheet { get; }
        int PagesOfSheet { get; }

        IWorkbook Renderer { get; }

        bool DrawCurrentPage(Control control, out string errorMessage);
        bool GotoNextPage();
        bool GotoPageOfCurrentSheet(int pageNumber);
        bool GotoPreviousPage();

        event EventHandler CurrentPageChanged;
    }
}
