/*
 * Source for group statistics: it checks column indexes and returns all group values as a
 * DoubleList, either by column index or by formula. It also gives a nullable group count and a
 * render-pass flag, and marks the current column as using table variables.
 */
using System;
using Mivotor.Common.LogicUtil.Types;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
	internal interface IGroupStatisticsSource
	{
		IReportObject ReportContext { get; }
		Boolean IsValidColumnIndex(Int32 columnIndex);
		DoubleList GetAllGroupValues(Int32 columnIndex);
		DoubleList GetAllGroupValues(String formula);
		Int32? GetGroupCount();
		Boolean IsPreparingRenderPass { get; }
		void MarkCurrentColumnAsUsingTableVariables();
	}
}
