/*
 * The attribute marks UnknownEnumValue (3); AbsoluteMaximum is the default, 0.
 */
using Mivotor.Chromeleon.Business;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.UvRaw
{
	internal enum AbsorbanceNormalization
	{
		AbsoluteMaximum,
		RelativeMaximum,
		FixedWavelength,

		[UnknownEnumValue]
		UnknownEnumValue
	}
}
