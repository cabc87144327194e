/*
 * Column view model for the ribbon, exposing the report context and seven column settings as
 * MultiValue strings: formula, unit, header, format and the injection, channel and component
 * headers. Callers edit, insert, append or delete columns, gating these calls on the
 * SelectedColumnIsValid and Can* flags, and can open a properties dialog.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
	public interface IColumnViewModel : IViewModel, IObjectWithChangeCommandTarget
	{
		IReportObject ReportContext { get; }

		MultiValue<string> Formula { get; set; }
		MultiValue<string> UnitFormula { get; set; }
		MultiValue<string> HeaderFormula { get; set; }
		MultiValue<string> Format { get; set; }
		MultiValue<string> InjectionHeader { get; set; }
		MultiValue<string> ChannelHeader { get; set; }
		MultiValue<string> ComponentHeader { get; set; }

		void EditColumn();
		void InsertColumn();
		void DeleteColumn();
		void AppendColumn();
		/// <summary>
		/// Takes the same seven settings, in the same order, as IColumnInitializable.AppendColumn,
		/// replacing all of them in one call.
		/// </summary>
		void ReplaceColumnSettingsWith(string formula, string header, string unit, string format, string injectionHeader, string channelHeader, string componentHeader);

		bool SelectedColumnIsValid { get; }
		bool CanInsertColumn { get; }
		bool CanAppendColumn { get; }
		bool CanDeleteColumn { get; }
		bool AllowFormulaCustomization { get; }
		void ShowReportColumnPropertiesDialog();
	}
}
