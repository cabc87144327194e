/*
 * Names the possible outcomes of a request to change a signature state: success, the conditions
 * that block the change, user cancellation and an unknown error.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    public enum ChangeSignatureStateResult
    {
        /// <summary>
        /// As the first member, Success has the value zero, so a default-initialized result reads
        /// as Success.
        /// </summary>
        Success,
        SequenceHasPendingChanges,
        ElectronicReportIsOutOfDate,
        SequenceIsReadOnly,
        SequenceHasNoSignatureStepsDefined,
        UserModeIsDisabled,
        SequenceIsRunning,
        Chromeleon6LegacySequence,
        NoComplianceToolsLicense,
        UserCanceled,
        ModifiedExternalLibraryReferences,
        ExternalReportTemplateNotAvailable,
        ExternalDataPresentationLayoutNotAvailable,
        UnknownError,
        SequenceUploadedOrUploading,
        CouldNotConnectInstrument,
        HasChangedExternally,
    }
}
