/*
 * Holds a single frame id parameter, limited to 1 through 16000, with its display name read from
 * the NonTargetedMS resources.
 */
using Mivotor.Common.Globalization;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS
{
	[GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS.NonTargetedMSResources")]
	internal class FrameParameterContainer : ParameterContainer
	{
		/// <summary>
		/// Starts at 1, matching the attribute's Default, so a new instance and the declared
		/// default agree.
		/// </summary>
		private int m_FrameId = 1;

		[Parameter(0, Default = 1)]
		[Numeric(1, 16000, 0)]
		[GlobalizedProperty(DisplayNameId = "FrameId_Name")]
		public int FrameId { get => this.m_FrameId; set => this.m_FrameId = value; }
	}
}
