namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    /// <summary>
    /// Defines available common UI command types.
    /// </summary>
    public enum CommonUICommandType
    {
        /// <summary>
        /// Specifies, that a common print request occurred.
        /// </summary>
        Print,

        /// <summary>
        /// Specifies, that a common quick print request occurred.
        /// </summary>
        QuickPrint,

        /// <summary>
        /// Specifies, that a common print preview request occurred.
        /// </summary>
        PrintPreview,

        /// <summary>
        /// Specifies, that a common export request occurred.
        /// </summary>
        Export,

        /// <summary>
        /// Specifies, that a common copy request occurred.
        /// </summary>
        Copy,

        /// <summary>
        /// Specifies, that a common cut request occurred.
        /// </summary>
        Cut,

        /// <summary>
        /// Specifies, that a common paste request occurred.
        /// </summary>
        Paste,

        /// <summary>
        /// Specifies, that a common save as request occurred.
        /// </summary>
        SaveAs,

        /// <summary>
        /// Specifies, that a new instrument method was created.
        /// </summary>
        NewInstrumentMethod,

        /// <summary>
        /// Specifies, that a new processing method was created.
        /// </summary>
        NewProcessingMethod,

        /// <summary>
        /// Specifies, that a new view settings was created.
        /// </summary>
        NewViewSettings,

        /// <summary>
        /// Specifies, that a new report template was created.
        /// </summary>
        NewReportTemplate,

        /// <summary>
        /// Specifies, that a new spectral library was created.
        /// </summary>
        NewSpectralLibrary,

        ActiveViewProperties,

        Refresh,

        Undo,

        Redo
    }

}
