/*
 * Names the reason a sequence may not get an electronic report; None means creation is allowed.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
    public enum CreateElectronicReportProhibition
	{
		None,
		SequenceIsSigned,
		SequenceHasPendingChanges,
		SequenceIsReadOnly,
		Chromeleon6LegacySequence,
		CreateElectronicReportPrivilegeIsMissing,
        CreateElectronicReportAbortedExternalReferences
    }
}
