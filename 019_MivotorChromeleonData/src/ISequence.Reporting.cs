// Written from the callers in 063 (the report manager): the report settings a sequence is queued with.
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Data
{
	public partial interface ISequence
	{
		/// <summary>The sequence's reports are printed while it runs.</summary>
		bool PrintReport { get; set; }

		/// <summary>The sequence's reports are exported while it runs.</summary>
		bool ExportReport { get; set; }

		/// <summary>An electronic report of the sequence is saved with it.</summary>
		bool SaveElectronicReport { get; set; }

		/// <summary>When the reports are made.</summary>
		ReportingOption ReportingOption { get; set; }
	}
}
