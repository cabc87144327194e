namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    /// <summary>
    /// Defines various file navigation modes.
    /// </summary>
    public enum FileNavigationMode
    {
        /// <summary>
        /// Specifies that the navigation is restricted to processing methods
        /// </summary>
        ProcessingMethods,

        /// <summary>
        /// Specifies that the navigation is restricted to dataPresentation layouts
        /// </summary>
        DataPresentationLayouts,

        /// <summary>
        /// Specifies that the navigation is restricted to report definitions
        /// </summary>
        ReportDefinitions,

        /// <summary>
        /// Specifies that the navigation is restricted to instrument methods
        /// </summary>
        InstrumentMethods,

        /// <summary>
        /// Specifies that the navigation is restricted to spectral libraries
        /// </summary>
        SpectralLibraries,

        /// <summary>
        /// Specifies that the navigation is restricted to electronic reports
        /// </summary>
        ElectronicReports,
    }
}
