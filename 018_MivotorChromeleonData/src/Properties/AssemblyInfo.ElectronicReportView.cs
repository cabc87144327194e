using System.Runtime.CompilerServices;

// The electronic report view (028) keeps a sequence's former external report template and layout links in the
// sequence's internal extensible data while a signature holds copies of them (ElectronicSignatureHelper).
[assembly: InternalsVisibleTo("Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView")]
