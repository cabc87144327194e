/*
 * Column sections run from Header (0) to Body (5). The header-row flags combine bitwise; for
 * example, Injection | Component equals 5.
 */
using System;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables
{
	public enum ReportTableColumnSection
	{
		Header = 0,
		Unit,
		Injection,
		Channel,
		Component,
		Body
	}

	[Flags]
	public enum AdditionalHeaderRows
	{
		None = 0,
		Injection = 1 << 0,
		Channel = 1 << 1,
		Component = 1 << 2,
		UnknownEnumValue = 0x8000
	}
}
