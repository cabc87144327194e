namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.Summary
{
    /// <summary>
    /// View model of the dialog that filters a table's injections by type and custom conditions.
    /// </summary>
    internal interface IInjectionFilterViewModel : IInjectionTypesViewModel, ICustomConditionsViewModel
    {
    }
}
