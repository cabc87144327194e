/*
 * Flags for which parts an instrument method report includes; All combines the four bits, giving
 * 15.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.TextReports.InstrumentMethod
{
	[Flags]
	public enum InstrumentMethodReportComponents
	{
		None = 0,
		Overview = 1 << 0,
		Script = 1 << 1,
		StartupShutdown = 1 << 2,
		OtherDataBlocks = 1 << 3,
		All = Overview | Script | StartupShutdown | OtherDataBlocks
	}
}
