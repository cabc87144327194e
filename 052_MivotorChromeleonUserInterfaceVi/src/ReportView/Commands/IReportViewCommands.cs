/*
 * Declares the command surface of the report view: inserting and deleting tables, formatting
 * cells, borders, fonts, numbers and colors, opening the format and formula-check dialogs, and
 * changing view scale, fixed rows and columns and display options. Callers read CanDeleteTable,
 * CurrentViewOptions, CurrentShowFormulas and CurrentReportTable for state, and subscribe to the
 * three events to learn when view options, formula display or the table list change. A second
 * interface holds just the two flags for enabling table insertion and deletion.
 */
using System;
using System.Drawing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands
{
	internal interface IReportViewCommands
	{
		void InsertTable(string tableTypeId);
		void DeleteTable();
		bool CanDeleteTable { get; }

		void AutoformatTable(TableAutoFormatStyle style);
		void ChangeHorizontalAlignment(CellHorizontalAlign horizontalAlign);
		void ChangeVerticalAlignment(CellVerticalAlign verticalAlign);
		void ChangeWordWrap(Boolean wordWrap);
		void ChangeIndention(Boolean increase);
		void ChangeCellBorder(String borderFormatName, CellBorder border, CellBorderFormat format);

		/// <summary>
		/// This overload takes two border and format pairs in a single call, sharing one border
		/// format name.
		/// </summary>
		void ChangeCellBorder(
			String borderFormatName,
			CellBorder border1, CellBorderFormat format1,
			CellBorder border2, CellBorderFormat format2);

		void ChangeFont(Font font);
		void ChangeNumberFormat(String numberFormat);
		void ChangeNumberFormat(NumberFormatType numberFormat);
		void IncreaseDecimals();
		void DecreaseDecimals();
		void ShowThousandsSeparator(Boolean show);
		void ChangeTextColor(Color color);
		void ChangeFillColor(Color color);

		RestoreCompleteReportViewCommand CreateRestoreCommand(String commandName);
		/// <summary>
		/// Takes both a command name and an inverse command name, and returns a Boolean result from
		/// the dialog.
		/// </summary>
		Boolean OpenFormatDialog(
			FormatCellsDialogPages pages, FormatCellsDialogPages selectPage,
			String commandName, String inverseCommandName);

		void ShowCheckFormulasDialog();
		void ChangeViewScaleRelative(Int32 factor);
		void ChangeViewScaleAbsolute(Int32 factor);
		void ChangeEnableFixedColumns(Boolean enabled);
		void ChangeNumberOfFixedColumns(Int32 number);
		void ChangeEnableFixedRows(Boolean enabled);
		void ChangeNumberOfFixedRows(Int32 number);
		void ChangeDisplayFormulaBar(Boolean enabled);
		void ChangeDisplayHeadings(Boolean enabled);
		void ChangeDisplayGridlines(Boolean enabled);
		void ChangeShowFormulas(Boolean show);

		ViewOptions CurrentViewOptions { get; }
		Boolean CurrentShowFormulas { get; }

		IReportTable CurrentReportTable { get; }

		event EventHandler CurrentViewOptionsChanged;
		event EventHandler TableListChanged;
		event EventHandler CurrentShowFormulasChanged;
	}

	/// <summary>
	/// Holds only the enable flags for table deletion and insertion, separate from the commands
	/// themselves.
	/// </summary>
	internal interface IReportViewCommandsDisplayOptions
	{
		Boolean EnableDeleteTable { get; }
		Boolean EnableInsertTable { get; }
	}
}
