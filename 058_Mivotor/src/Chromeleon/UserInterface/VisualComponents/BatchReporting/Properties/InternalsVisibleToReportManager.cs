// The report manager (063) names the electronic reports it saves with this part's resource text
// ElectronicReportGenerated (written for 063's callers).
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Brimerel.Chromeleon.ReportManager")]
