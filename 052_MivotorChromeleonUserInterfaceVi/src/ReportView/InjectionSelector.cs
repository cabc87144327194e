using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView
{
    /// <summary>
    /// Selects the injections a table or an auto-repeat area shows.
    /// </summary>
    public class InjectionSelector
    {
    }
}
