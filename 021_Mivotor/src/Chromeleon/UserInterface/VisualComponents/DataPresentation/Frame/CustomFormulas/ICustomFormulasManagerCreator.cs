using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas
{
    /// <summary>
    /// The interface implements the dialog of custom formulas manager. When there is a prerequisite to access the user interface of custom formula 
    /// from data point type strong the manager which implements this interface should be used
    /// </summary>
    /// <remarks>
    /// Usually, users, while working on the data presentation, could activate the customer formula manager which would let them to switch from their 
    /// current context to custom formula dialog. However, they could close the dialog and return back to data presentation from which they were working.
    /// This interface provides a functionality to open the formula dialog from the shortcut keys instead of real interface controls when, once click 
    /// - opens the dialog and close the dialog on another click. Usually data point types serves this purpose, to open up the dialog when the user clicks 
    /// the wizard over-lay on the column. 
    /// </remarks>
    public interface ICustomFormulasManagerCreator
    {
        /// <summary>
        /// When user clicks the custom formula wizard over-lay on the data point type strong column, this method is used to invoke the custom formula
        /// dialog from there
        /// </summary>
        /// <param name="reportContext">The report template context within which the custom formula dialog is raised</param>
        /// <param name="environment">The current data presentation environment</param>
        void ShowDialog(IReportObject reportContext, IDataPresentationEnvironment environment );
    }
}
