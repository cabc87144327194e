namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    /// <summary>
    /// Defines the spectral library identification status for the psd data presentations.
    /// </summary>
    /// <remarks>
    /// <para>
    /// In case of a multiwavelength detector type, the statuses <c>NotDetected</c>, <c>ScoringFailed</c> and <c>NotConfirmed</c>
    /// are not available. In this case, the status reflects, whether the current injection is part of all wavelength results.
    /// </para>
    /// <para>
    /// In case of a single wavelength detector type, the statuses <c>NotDetected</c>, <c>ScoringFailed</c> and <c>NotConfirmed</c>
    /// are available.
    /// </para>
    /// </remarks>
    public enum IdentificationStatus
    {
        /// <summary>
        /// Specifies that no identification status is available.
        /// </summary>
        None,

        /// <summary>
        /// Specifies that no search result for the current injection was found (only if library search was started manually).
        /// </summary>
        NotDetected,

        /// <summary>
        /// Specifies that a search result for the current injection was found.
        /// </summary>
        Detected,

        /// <summary>
        /// Specifies that the scoring for the current injection is failed.
        /// </summary>
        ScoringFailed,

        /// <summary>
        /// Specifies that the scoring for the current injection was done but the peak was not confirmed with respect to the used confirmation settings.
        /// </summary>
        NotConfirmed,

        /// <summary>
        /// Specifies that the scoring for the current injection was done and the peak was confirmed with respect to the used confirmation settings.
        /// </summary>
        Confirmed,

        /// <summary>
        /// Specifies that the scoring for the current injection was done and the peak was not expected with respect to the used confirmation settings.
        /// </summary>
        NotExpected,

        /// <summary>
        /// Specifies that the scoring for the current injection was not done yet. (Usually this is the case for the old repro style chm files, which do not contain scoring results for spectral library search)
        /// </summary>
        ScorePending
    }
}
