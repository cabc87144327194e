/*
 * Toolbar, menu and list handlers of the formatting tab turn each user choice into an
 * IChangeCommand and pass it to m_CellFormatCommandTarget. Most handlers follow one order: call
 * SelectReportTableDataColumns, build the command through a Create helper or a dialog, and run
 * Execute only when MayExecute returns OK. Font handlers build a new Font from m_BackupFont and
 * change just one aspect, such as family, style or size. Dialog-based branches leave the command
 * null when the user cancels, so nothing runs. The list-driven handlers check m_FireSelectionEvent
 * or m_HandleControlEvents first and send nothing while that flag is false.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views {
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Globalization;
	using System.Windows.Forms;

	using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Commands;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
	using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
	using Mivotor.Common.Controls;
	using Mivotor.Common.Controls.SpreadsheetControl;
	using Mivotor.Common.LogicUtil.Commands;
	using static Syncfusion.Windows.Forms.Tools.ColorPickerUIAdv;


	public partial class FormattingTab: UserControl {
		/// <summary>
		/// Moves between samples, channels and peaks, then refreshes the matching navigation
		/// buttons. Any exception from a move or a refresh is caught and passed to
		/// m_Environment.HandleError with a null first argument and true, so it does not leave the
		/// click event.
		/// </summary>
		private void OnNavigationButtonClick( object sender, EventArgs e ) {
			try {
				if ( sender == this.toolStripButtonPreviousInjection ) {
					this.GotoPreviousSample();
					// A sample move refreshes both the sample and the channel buttons, while a
					// channel move refreshes only the channel buttons and a peak move only the
					// peak buttons.
					this.UpdateSampleContextButtons();
					this.UpdateChannelContextButtons();
				}
				else if ( sender == this.toolStripButtonNextInjection ) {
					this.GotoNextSample();
					this.UpdateSampleContextButtons();
					this.UpdateChannelContextButtons();
				}
				else if ( sender == this.toolStripButtonPreviousChannel ) {
					this.GotoPreviousChannel();
					this.UpdateChannelContextButtons();
				}
				else if ( sender == this.toolStripButtonNextChannel ) {
					this.GotoNextChannel();
					this.UpdateChannelContextButtons();
				}
				else if ( sender == this.toolStripButtonPreviousComponent ) {
					this.GotoPreviousPeak();
					this.UpdatePeakContextButtons();
				}
				else if ( sender == this.toolStripButtonNextComponent ) {
					this.GotoNextPeak();
					this.UpdatePeakContextButtons();
				}
			}
			catch ( Exception exception ) {
				this.m_Environment.HandleError( null, exception, true );
			}
		}

		private void OnVerticalAlignmentButtonClick( object sender, EventArgs e ) {
			// Justify is the value sent when the sender matches none of the three buttons, so an
			// unknown sender still produces a Justify command.
			CellVerticalAlign alignment = CellVerticalAlign.Justify;
			if ( sender == this.m_BtAlignTop) {
				alignment = CellVerticalAlign.Top;
			}
			else if ( sender == this.m_BtAlignMiddle ) {
				alignment = CellVerticalAlign.Middle;
			}
			else if ( sender == this.m_BtAlignBottom ) {
				alignment = CellVerticalAlign.Bottom;
			}
			// The selection is adjusted before the command is built, which is the same order that
			// most handlers in this class use.
			this.SelectReportTableDataColumns();
			IChangeCommand command = this.CreateVerticalAlignmentCommand( alignment );
			// The command runs only when the target reports OK; any other result drops it without
			// a message.
			if ( m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
			}
		}

		private void OnHorizontalAlignButtonClick( object sender, EventArgs e ) {
			// Distributed is the value sent when the sender matches none of the three alignment
			// buttons.
			CellHorizontalAlign alignment = CellHorizontalAlign.Distributed;
			if ( sender == this.m_BtAlignLeft ) {
				alignment = CellHorizontalAlign.Left;
			}
			else if ( sender == this.m_BtAlignCenter ) {
				alignment = CellHorizontalAlign.Center;
			}
			else if ( sender == this.m_BtAlignRight ) {
				alignment = CellHorizontalAlign.Right;
			}
			this.SelectReportTableDataColumns();
			IChangeCommand command = this.CreateHorizontalAlignmentCommand( alignment );
			if ( m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
			}                        
		}

		private void OnWordWrapButtonClick( object sender, EventArgs e ) {
			this.SelectReportTableDataColumns();
			// The button's current Checked value is passed, so the command sets wrapping to the
			// state the button shows instead of flipping the cell's current setting.
			IChangeCommand command = this.CreateWordWrapCommand( this.m_BtWrapText.Checked );
			if ( m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
			}
		}

		private void OnIndentButtonClick(object sender, EventArgs e) {
			// For any sender other than the two indent buttons, the command stays null and the
			// null check below skips execution.
			IChangeCommand command = null;
			if ( sender == this.m_BtIncreaseIndent ) {
				this.SelectReportTableDataColumns();
				command = this.CreateIncreaseIndentCommand();
			}
			else if ( sender == this.m_BtDecreaseIndent ) {
				this.SelectReportTableDataColumns();
				command = this.CreateDecreaseIndentCommand();
			}

			if ( command != null && m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
			}			
		}

		/// <summary>
		/// When the selection changes for the font name list box
		/// the backup font is created from the backup font but with the
		/// new font and style and sent for formatting
		/// </summary>
		private void OnSelectFontName( object sender, EventArgs e ) {
			// Selection changes are ignored while m_FireSelectionEvent is false or when another
			// control raised the event.
			if ( this.m_FireSelectionEvent && sender == this.m_FontNameList ) {
				// The style is worked out for the newly selected family from the Bold, Italic and
				// Underline button states, so a family that lacks a requested style can still get
				// a usable FontStyle.
				FontStyle style = GetAvailableFontStyle(
					this.m_FontNameList.SelectedItem as string, this.m_BtFontBold.Checked, this.m_BtFontItalic.Checked, this.m_BtFontUnderline.Checked );

				this.SelectReportTableDataColumns();
				// Size, unit, GDI character set and vertical flag are copied from m_BackupFont, so
				// only the family and style change. If the selected item is not a string, the
				// family name passed is null.
				IChangeCommand command = this.CreateFontCommand( new Font( this.m_FontNameList.SelectedItem as string, this.m_BackupFont.Size,
					style, this.m_BackupFont.Unit, this.m_BackupFont.GdiCharSet, this.m_BackupFont.GdiVerticalFont ) );

				if ( m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
					m_CellFormatCommandTarget.Execute( command );
				}
			}
		}

		/// <summary>
		/// event handler for the Bold,Italic and Underline Buttons
		/// </summary>
		private void OnFontStyleButtonClick( object sender, EventArgs e ) {
			// The style is worked out for the family of m_BackupFont, so the family stays the same
			// and only Bold, Italic and Underline follow the buttons.
			FontStyle style = GetAvailableFontStyle(
				this.m_BackupFont.FontFamily.Name, this.m_BtFontBold.Checked, this.m_BtFontItalic.Checked, this.m_BtFontUnderline.Checked );

			this.SelectReportTableDataColumns();
			// This Font constructor takes the FontFamily object and no vertical-font flag, unlike
			// the size and name handlers, which pass GdiVerticalFont from m_BackupFont.
			IChangeCommand command = this.CreateFontCommand( new Font(this.m_BackupFont.FontFamily,
				this.m_BackupFont.Size, style, this.m_BackupFont.Unit, this.m_BackupFont.GdiCharSet));

			if ( m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
			}
		}
		
		/// <summary>
		/// When the selection changes for the font size list box
		/// the backup font is created from the backup font but with the
		/// new font and style and sent for formatting
		/// </summary>
		private void OnSelectFontSize( object sender, EventArgs e ) {
			// Only a selection made in the size list counts, and only while m_FireSelectionEvent
			// is true.
			if ( this.m_FireSelectionEvent && sender == this.m_FontSizeList ) {

				// calculate the new size
				float size = (float)Convert.ToDouble( this.m_FontSizeList.SelectedItem, CultureInfo.InvariantCulture );

				// The selected item is read with the invariant culture, so an item "10.5" gives
				// 10.5 whatever the user's locale is. Family, style, unit, character set and
				// vertical flag all come from m_BackupFont.
				this.SelectReportTableDataColumns();
				IChangeCommand command = this.CreateFontCommand( new Font( this.m_BackupFont.Name, size,
					this.m_BackupFont.Style, this.m_BackupFont.Unit, this.m_BackupFont.GdiCharSet, this.m_BackupFont.GdiVerticalFont ) );

				if ( m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
					m_CellFormatCommandTarget.Execute( command );
				}
			}
		}

		/// <summary>
		/// Handles key up for the font size combobox; applies the font size upon pressing the enter key
		/// </summary>
		private void OnFontListKeyUp( object sender, KeyEventArgs e ) {
			// Typed sizes are applied only when Enter is released in the size box; other keys and
			// other senders are ignored.
			if ( sender == this.m_FontSizeList && e.KeyCode == Keys.Return ) {
				int fontSize;
				// Only whole numbers pass this check. For example, "12" goes on to build a
				// command, while "10.5" or "abc" skips to the else branch.
				if ( int.TryParse(this.m_FontSizeList.Text, out fontSize) == true ) {
					// Text that passed the integer check is converted again as a double with the
					// invariant culture, which gives the same value. For example, "12" becomes
					// 12f.
					float size = (float)Convert.ToDouble( this.m_FontSizeList.Text, CultureInfo.InvariantCulture );
					this.SelectReportTableDataColumns();
					IChangeCommand command = this.CreateFontCommand( new Font( this.m_BackupFont.Name, size,
						this.m_BackupFont.Style, this.m_BackupFont.Unit, this.m_BackupFont.GdiCharSet, this.m_BackupFont.GdiVerticalFont ) );

					if ( m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
						m_CellFormatCommandTarget.Execute( command );
						return;
					}
				}
				else {
					// Text that is not a whole number sends no command; UpdateCurrentState_Font is
					// called in its place.
					this.UpdateCurrentState_Font();
				}
			}
		}
		
		/// <summary>
		/// event handler for the Increase/Decrease Font Size buttons
		/// </summary>
		private void OnFontSizingButtonClick( object sender, EventArgs e ) {
			IChangeCommand command = null;
			// The step starts from the combo box text, and from m_BackupFont.Size only when that
			// text is not a number. With "10" in the box, increase gives 11 and decrease gives 9.
			double parsedSize;
			// Here the text is parsed with the current culture and thousands separators are
			// allowed, while OnSelectFontSize parses the selected item with the invariant culture.
			float size = double.TryParse( this.m_FontSizeList.Text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out parsedSize )
				? (float)parsedSize : this.m_BackupFont.Size;
			// Increase has no upper limit. Decrease needs a size above 1, so 1 or 0.5 gives no
			// command, while 1.5 goes down to 0.5.
			if ( sender == this.m_BtFontSizeIncrease ) {
				this.SelectReportTableDataColumns();
				command = this.CreateFontCommand( new Font(this.m_BackupFont.Name, size + 1, this.m_BackupFont.Style, 
					this.m_BackupFont.Unit, this.m_BackupFont.GdiCharSet, this.m_BackupFont.GdiVerticalFont));
			}
			else if ( sender == this.m_BtFontSizeDecrease && size > 1 ) {
				this.SelectReportTableDataColumns();
				command = this.CreateFontCommand( new Font(this.m_BackupFont.Name, size -1, this.m_BackupFont.Style, 
					this.m_BackupFont.Unit, this.m_BackupFont.GdiCharSet, this.m_BackupFont.GdiVerticalFont));
			}

			if ( command != null && m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
			}
		}

		/// <summary>
		/// This is the event handler for the user selecting one of
		/// the items in the Cell Border SplitButton
		/// </summary>
		private void OnCellBorderItemClick( object sender, EventArgs e ) {
			// Only ToolStripMenuItem senders are accepted. Any other sender throws
			// ArgumentException before any command is built.
			ToolStripMenuItem menuItem = sender as ToolStripMenuItem;
			if ( menuItem == null ) {
				throw new ArgumentException( "Unexpected type", "sender" );
			}
			IChangeCommand command = null;
			CellBorderCommandValue commandValue;
			// Each preset pairs a CellBorderFormat (style, weight, colour) with the CellBorder
			// flags it applies to. The single-edge presets all use a thin, normal-weight black
			// line.
			if ( menuItem == this.m_BtBottomCellBorder ) {
				commandValue = new CellBorderCommandValue(
					new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Normal, System.Drawing.Color.Black),
					CellBorder.Bottom);
				command = this.CreateCellBorderCommand( commandValue );
			}
			else if ( menuItem == this.m_BtTopCellBorder ) {
				commandValue = new CellBorderCommandValue(
					new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Normal, System.Drawing.Color.Black),
					CellBorder.Top);
				command = this.CreateCellBorderCommand( commandValue );
			}
			else if ( menuItem == this.m_BtLeftCellBorder ) {
				commandValue = new CellBorderCommandValue(
					new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Normal, System.Drawing.Color.Black),
					CellBorder.Left);
				command = this.CreateCellBorderCommand( commandValue );
			}
			else if ( menuItem == this.m_BtRightCellBorder ) {
				commandValue = new CellBorderCommandValue(
					new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Normal, System.Drawing.Color.Black),
					CellBorder.Right);
				command = this.CreateCellBorderCommand( commandValue );
			}
			else if ( menuItem == this.m_BtNoCellBorders ) {
				// No Borders uses CellBorderStyle.None over the outline and the inner lines
				// together, so every border in the selection gets the None style.
				commandValue = new CellBorderCommandValue(
					new CellBorderFormat(CellBorderStyle.None, CellBorderWeight.Normal, System.Drawing.Color.Black),
					CellBorder.Outline | CellBorder.Inside );
				command = this.CreateCellBorderCommand( commandValue );
			}
			else if ( menuItem == this.m_BtAllCellBorders ) {
				// All Borders uses the same flags as No Borders, but with a thin line, so both the
				// outer and the inner edges get a border.
				commandValue = new CellBorderCommandValue(
					new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Normal, System.Drawing.Color.Black),
					CellBorder.Outline | CellBorder.Inside );
				command = this.CreateCellBorderCommand( commandValue );
			}
			else if ( menuItem == this.m_BtOutsideCellBorders ) {
				commandValue = new CellBorderCommandValue(
					new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Normal, System.Drawing.Color.Black),
					CellBorder.Outline );
				command = this.CreateCellBorderCommand( commandValue );
			}
			else if ( menuItem == this.m_BtThickBoxCellBorder ) {
				// Thick Box keeps the Thin style and raises the weight to Medium on the outline
				// only. Thick Bottom below does the same on the bottom edge.
				commandValue = new CellBorderCommandValue(
					new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Medium, System.Drawing.Color.Black),
					CellBorder.Outline );
				command = this.CreateCellBorderCommand( commandValue );
			}
			else if ( menuItem == this.m_BtBottomDoubleCellBorder ) {
				commandValue = new CellBorderCommandValue(
					new CellBorderFormat(CellBorderStyle.Double, CellBorderWeight.Normal, System.Drawing.Color.Black),
					CellBorder.Bottom);
				command = this.CreateCellBorderCommand( commandValue );
			}
			else if ( menuItem == this.m_BtThickBottomCellBorder ) {
				commandValue = new CellBorderCommandValue(
					new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Medium, System.Drawing.Color.Black),
					CellBorder.Bottom);
				command = this.CreateCellBorderCommand( commandValue );
			}
			else if ( menuItem == this.m_BtTopAndBottomCellBorder ) {
				commandValue = new CellBorderCommandValue(
					new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Normal, System.Drawing.Color.Black ),
					CellBorder.Top | CellBorder.Bottom );
				command = this.CreateCellBorderCommand( commandValue );
			}
			else if ( menuItem == this.m_BtTopAndDoubleBottomCellBorder ) {
				// The four-argument value carries two formats. In this case the top edge gets a
				// thin line and the bottom edge a double line.
				commandValue = new CellBorderCommandValue(
					new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Normal, System.Drawing.Color.Black),
					CellBorder.Top,
					new CellBorderFormat(CellBorderStyle.Double, CellBorderWeight.Normal, System.Drawing.Color.Black),
					CellBorder.Bottom );
				command = this.CreateCellBorderCommand( commandValue );
			}
			else if ( menuItem == this.m_BtTopAndThickBottomCellBorder ) {
				commandValue = new CellBorderCommandValue(
					new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Normal, System.Drawing.Color.Black),
					CellBorder.Top,
					new CellBorderFormat(CellBorderStyle.Thin, CellBorderWeight.Medium, System.Drawing.Color.Black),
					CellBorder.Bottom );
				command = this.CreateCellBorderCommand( commandValue );
			}
			else if ( menuItem == this.m_BtMoreCellBorders ) {
				// The full Format Cells dialog opens on its Borders page, and whatever command it
				// returns is used. A cancelled dialog is expected to give null, so nothing runs.
				command = ShowCellFormatDialog( FormatCellsDialogPages.FormatCellsAll, FormatCellsDialogPages.FormatCellsBorders );
			}
			else {
				// An unmatched menu item throws here, so the split button's image and default item
				// are left as they were.
				throw new NotSupportedException( "ToolStripMenuItem click was not handled" );
			}

			if ( command != null && m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
			}

			// Update the button after the method call returns
			// because the part of the method that changes the
			// button is also called during processing of the command
			// and it is the wrong image for the last item
			this.m_CellBorders.Image = menuItem.Image;
			// These two assignments run even when no command was executed, for example after More
			// Borders was cancelled, so the split button then shows that item.
			this.m_CellBorders.DefaultItem = menuItem;
		}

		/// <summary>
		/// For the CellColor SplitButon handles all the events
		/// </summary>
		private void OnColorButtonClicked( object sender, EventArgs e ) {

			IChangeCommand command = null;
			// The split button's current colour is applied, which is the colour shown on its
			// button part.
			if ( sender == this.m_SplitFontColor ) {
				this.SelectReportTableDataColumns();
				command = this.CreateFontColorCommand( this.m_SplitFontColor.Color );
			}
			else if ( sender == this.m_SplitBackColor  ) {
				this.SelectReportTableDataColumns();
				command = this.CreateBackColorCommand( this.m_SplitBackColor.Color );
				// Choosing a fill colour clears the No Fill check so the two controls do not both
				// look active.
				this.m_BtNoBackColor.Checked = false;
			}
			else if ( sender == this.m_BtNoBackColor ) {
				this.SelectReportTableDataColumns();
				// Color.Empty is sent as the back colour when No Fill is chosen.
				command = this.CreateBackColorCommand( System.Drawing.Color.Empty );
			}
			else if ( sender == this.m_BtMorePatterns  ) {
				this.SelectReportTableDataColumns();
				// The Format Cells dialog opens on its Fill page, and the command comes from the
				// dialog.
				command = this.ShowCellFormatDialog( FormatCellsDialogPages.FormatCellsAll, FormatCellsDialogPages.FormatCellsFill );
			}

			if ( command != null && m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
			}
		}
		/// <summary>
		/// Handles a colour picked from the drop-down picker of a split button. In this case the
		/// sender is the ColorPicker object, not the split button itself, and the picked colour
		/// comes from the event args.
		/// </summary>
		private void OnColorPicked( object sender, ColorPickedEventArgs args ) {
			IChangeCommand command = null;
			if ( sender == this.m_SplitFontColor.ColorPicker ) {
				this.SelectReportTableDataColumns();
				command = this.CreateFontColorCommand( args.Color );
			}
			else if ( sender == this.m_SplitBackColor.ColorPicker  ) {
				this.SelectReportTableDataColumns();
				command = this.CreateBackColorCommand( args.Color );
				// As with the button click, picking a fill colour clears the No Fill check.
				this.m_BtNoBackColor.Checked = false;
			}

			if ( command != null && m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
			}
		}

		/// <summary>
		/// This method handles the mouse button clicks for 
		/// Number Format Percentage
		/// Toggle Thousand Separator
		/// Increase Decimal Place
		/// Decrease Decimal Place Buttons
		/// </summary>
		private void OnNumberFormatButtonClick( object sender, EventArgs e ) {
			IChangeCommand command = null;
			// The selection is adjusted before the sender is checked, so it happens even when no
			// button matches and no command is built.
			this.SelectReportTableDataColumns();
			if ( sender == this.m_BtPercentNumberFormat ) {
				command = this.CreateNumberFormatCommand( NumberFormatType.Percent );
			}
			else if ( sender == this.m_BtUseThousandsSeparator ) {
				// The thousands-separator button passes its Checked state, so the command sets the
				// separator to match the button.
				command = this.CreateUseThousandsSeparatorCommand( this.m_BtUseThousandsSeparator.Checked );
			}
			else if ( sender == this.m_BtIncreaseDecimals ) {
				command = this.CreateIncreaseDecimalsCommand();
			}
			else if ( sender == this.m_BtDecreaseDecimals ) {
				command = this.CreateDecreaseDecimalsCommand();
			}

			if ( command != null && m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
				// The number format controls are refreshed only after a command has actually run.
				this.UpdateCurrentState_NumberFormat();
			}
		}
		
		/// <summary>
		/// Handles events for the number format dropdownlist
		/// </summary>
		private void OnNumberFormatSelectedIndexChanged( object sender, EventArgs e ) {
			// List changes are ignored while m_HandleControlEvents is false.
			if ( this.m_HandleControlEvents == false ) {
				return;
			}
			this.SelectReportTableDataColumns();

			// The enum's type converter turns the list text into a NumberFormatType by member
			// name. For example, "Percent" becomes NumberFormatType.Percent.
			TypeConverter converter = TypeDescriptor.GetConverter( typeof( NumberFormatType ) );
			IChangeCommand command = this.CreateNumberFormatCommand((NumberFormatType)converter.ConvertFromString(this.m_NumberFormatList.SelectedItem as string));

			if ( m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
				this.UpdateCurrentState_NumberFormat();
			}
		}

		/// <summary>
		/// This method handles the mouse button clicks for 
		/// Insert Cells
		/// Insert Rows
		/// Insert Columns
		/// Insert Worksheet
		/// Buttons
		/// </summary>
		private void OnInsertCellsButtonClick(object sender, EventArgs e) {
			IChangeCommand command = null;
			// If the user select from the cells command bar or from the ribbon control
			// instead of the dropdownbutton preset the row/cell selection
			if(sender == this.m_BtInsertCells || sender == this.barItemInsertCells) {
				// Both queries return boxed bools that are cast directly. Full-row selection is
				// checked first, so when rows and columns both report selected, rows are inserted.
				bool isRowSelected = (bool)this.m_CellFormatCommandTarget.QueryStatus("SheetIsRowSelected", null);
				bool isColSelected = (bool)this.m_CellFormatCommandTarget.QueryStatus("SheetIsColumnSelected", null);
				if(isRowSelected) {
					command = CreateInsertRowsCommand();
				} else if(isColSelected) {
					// The cells path passes true to CreateInsertColumnsCommand, while the Insert
					// Columns button below passes false.
					command = CreateInsertColumnsCommand(true);
				} else {
					// The shift dialog appears only when neither whole rows nor whole columns are
					// selected. Cancelling it, or choosing a shift type other than row or column,
					// leaves the command null.
					using(InsertDeleteCells ins = new InsertDeleteCells(InsertDeleteCells.Mode.Insert)) {
						if(ins.ShowDialog(this) == DialogResult.OK) {
							if(ins.ShiftType==ShiftType.ShiftRow) {
								command = CreateInsertRowsCommand();
							}
							else if(ins.ShiftType==ShiftType.ShiftColumn ) {
								command = CreateInsertColumnsCommand(true);
							}
						}
					}
				}
			} else if(sender == m_BtInsertRows) {
				command = this.CreateInsertRowsCommand();
			}
			else if ( sender == m_BtInsertColumns ) {
				command = this.CreateInsertColumnsCommand(false);
			}
			else if ( sender == m_BtInsertWorksheet) {
				// Inserting a worksheet is left to m_InsertionTab's dialog, so no command is built
				// here.
				this.m_InsertionTab.ShowInsertSheetDialog();
			}

			if ( command != null && m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
                m_CellFormatCommandTarget.Execute( command );
			}
		}

		/// <summary>
		/// This method handles the mouse button clicks for 
		/// Delete Cells
		/// Delete Rows
		/// Delete Columns
		/// Delete WorkSheet
		/// Buttons
		/// </summary>
		private void OnDeleteCellsButtonClick( object sender, EventArgs e ) {
			IChangeCommand command = null;
			// Mirrors the insert path: full rows win over full columns, and the dialog decides
			// only for a plain cell selection.
			if(sender == this.m_BtDeleteCells || sender == barItemDeleteCells) {
				bool isRowSelected = (bool)this.m_CellFormatCommandTarget.QueryStatus("SheetIsRowSelected", null);
				bool isColSelected = (bool)this.m_CellFormatCommandTarget.QueryStatus("SheetIsColumnSelected", null);
				if(isRowSelected) {
					command = CreateDeleteRowsCommand();
				} else if(isColSelected) {
					command = CreateDeleteColumnsCommand(true);
				} else {
					using(InsertDeleteCells del = new InsertDeleteCells(InsertDeleteCells.Mode.Delete)) {
						if(del.ShowDialog(this) == DialogResult.OK) {
							if(del.ShiftType==ShiftType.ShiftRow) {
								//  CommandManager will throw exception if the command added
								// with selection is not restored, so before deleting a 
								// single selected row about to be deleted
								// set mutiple(the full) selection
								IChangeCommand selcommand = this.CreateSelectRowCommand();
								// The selection command runs right away as a separate command. The
								// delete command is built afterwards whether or not the selection
								// command was allowed.
								if( m_CellFormatCommandTarget.MayExecute(selcommand) == MayExecuteResult.OK) {
									m_CellFormatCommandTarget.Execute(selcommand);
								}

								command = CreateDeleteRowsCommand();
							}
							else if(del.ShiftType==ShiftType.ShiftColumn ) {
								//  CommandManager will throw exception if the command added
								// with selection is not restored, so before deleting a 
								// single selected column about to be deleted
								// set mutiple(the full) selection
								IChangeCommand selcommand = this.CreateSelectColumnCommand();
								// The same steps as the row case, using a full-column selection
								// before the column delete.
								if( m_CellFormatCommandTarget.MayExecute(selcommand) == MayExecuteResult.OK) {
									m_CellFormatCommandTarget.Execute(selcommand);
								}

								command = CreateDeleteColumnsCommand(true);
							}
						}
					}
				}
			} else if(sender == m_BtDeleteRows) {
				command = this.CreateDeleteRowsCommand();
			} else if(sender == m_BtDeleteColumns ) {
				// The Delete Columns button passes false, while the cells path above passes true.
				command = this.CreateDeleteColumnsCommand(false);
			} else if(sender == m_BtDeleteWorksheet ) {
				// Deleting a sheet asks for confirmation with No as the default button. Only Yes
				// builds the command.
				if(MessageBox.Show(this, Resources.Quest_DeleteSheets, 
					Resources.CategoryName, MessageBoxButtons.YesNo, MessageBoxIcon.Question, 
					MessageBoxDefaultButton.Button2) == DialogResult.Yes) {
					command = this.CreateDeleteSheetCommand();
				}
			}
			if ( command != null && m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
			}
		}

		/// <summary>
		/// This method handles the mouse button clicks for 
		/// Format Cells
		/// Row Height
		/// Column Width
		/// Default Width
		/// Auto Fit Column Width
		/// Auto Fit RowHeight
		/// Rename Sheet
		/// Move or Copy Sheet
		/// Buttons
		/// </summary>
		private void OnFormatCellsButtonClick( object sender, EventArgs e ) {
			IChangeCommand command = null;
			// The selection is read once before the branch. Its Top row and Left column are the
			// indexes used for the height and width queries.
			CellRange cellSelection = this.CurrentCellSelection;
			if(sender == this.m_BtRowHeight) {
				this.SelectReportTableDataColumns();
				// Only the row height, auto-fit row height and Format Cells branches adjust the
				// selection first. The row height dialog starts from the current height of the top
				// selected row.
				double height = (double)this.m_CellFormatCommandTarget.QueryStatus("SheetCurrentRowHeight", cellSelection.Top);
				using(EditRowHeight erh = new EditRowHeight(height)) {
					if(erh.ShowDialog(this) == DialogResult.OK) {
						command = this.CreateRowHeightCommand(erh.RowHeight);
					}
				}
			} else if (sender == m_BtColumnWidth) {
				double width = (double)this.m_CellFormatCommandTarget.QueryStatus("SheetCurrentColumnWidth", cellSelection.Left);
				using(EditColumnWidth ecw = new EditColumnWidth(width, false)) {
					// The column width dialogs are owned by m_PrinterLayoutEditor, while the row
					// height dialog is owned by this control.
					if(ecw.ShowDialog(this.m_PrinterLayoutEditor) == DialogResult.OK) {
						command = this.CreateColumnWidthCommand(ecw.ColumnWidth);
					}
				}
			} else if (sender == this.defaultWidthToolStripMenuItem) {
				double width = (double)this.m_CellFormatCommandTarget.QueryStatus("SheetCurrentDefaultColumnWidth", cellSelection.Left);
				// The second EditColumnWidth argument is true here and false for the column width
				// branch above. The value returned goes to the default-width command.
				using(EditColumnWidth ecw = new EditColumnWidth(width, true)) {
					if(ecw.ShowDialog(this.m_PrinterLayoutEditor) == DialogResult.OK) {
						command = this.CreateDefaultColumnWidthCommand(ecw.ColumnWidth);
					}
				}
			} else if (sender == this.autoFitColumnWidthToolStripMenuItem) {
				command = this.CreateAutoFitColumnWidthCommand();
			} else if (sender == this.autoFitRowHeightToolStripMenuItem) {
				this.SelectReportTableDataColumns();
				command = this.CreateAutoFitRowHeightCommand();
			} else if (sender == this.renameSheetToolStripMenuItem) {
				command = this.ShowEditSheetNameDialog();
			} else if (sender == this.moveOrCopySheetToolStripMenuItem ) {
				// The sheet collection comes from QueryStatus through an as cast, so it is null
				// when the status returns another type.
				ISheetDescriptionCollection sheets = this.m_CellFormatCommandTarget.QueryStatus("ReportDefinitionSheetCollection", null) as ISheetDescriptionCollection;
				using( MoveCopySheetControl msc = new MoveCopySheetControl( sheets ) ) {
					if(msc.ShowDialog(this.m_PrinterLayoutEditor) == DialogResult.OK) {
						// The dialog's chosen position and its copy flag go into one move command.
						command = this.CreateMoveSheetCommand(msc.Index, msc.MakeCopy);
					}
				}
			} else if ( sender == m_BtCellFormat || sender == barItemFormatCells ) {
				this.SelectReportTableDataColumns();
				command = this.ShowCellFormatDialog( FormatCellsDialogPages.FormatCellsAll, FormatCellsDialogPages.FormatCellsCells);
				// When the dialog returns a command, the tab's state is refreshed before that
				// command is checked and executed below.
				if(command != null) {
					this.UpdateCurrentState();
				}
			} else if(sender == this.m_BtShowRows) {
				command = this.CreateShowRowsCommand();
			} else if(sender == this.m_BtHideRows) {
				command = this.CreateHideRowsCommand();
			} else if(sender == this.m_BtShowColumns) {
				command = this.CreateShowColumnsCommand();
			} else if(sender == this.m_BtHideColumns) {
				command = this.CreateHideColumnsCommand();
			}

			if ( command != null && m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
			}
		}

		/// <summary>
		/// This method handles the mouse button clicks for 
		/// SortAscending
		/// SortDescending
		/// Buttons
		/// </summary>
		private void OnSortButtonClick(object sender, EventArgs e) {
			// Sorting builds its command without calling SelectReportTableDataColumns, so it works
			// on the selection as it stands.
			IChangeCommand command = null;
			if(sender == this.m_BtSortAscending ) {
				command = this.CreateSortCommand(SortOrder.Ascending);
			}
			else if(sender == this.m_BtSortDescending ) {
				command = this.CreateSortCommand(SortOrder.Descending);
			}

			if ( command != null && m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
			}                        
		}
		/// <summary>
		/// This method handles the mouse button clicks for 
		/// Find 
		/// Replace
		/// Buttons
		/// </summary>		
		private void OnFindButtonClick(object sender, EventArgs e) {
			IChangeCommand command = null;

			// Find and Replace open their dialogs through m_SheetDialogs, and this handler builds
			// no command of its own.
			if(sender == m_BtFind) {
				m_SheetDialogs.ShowFindDialog();
			} else if(sender == m_BtReplace) {
				m_SheetDialogs.ShowReplaceDialog();
			}

			if ( command != null && m_CellFormatCommandTarget.MayExecute( command ) == MayExecuteResult.OK ) {
				m_CellFormatCommandTarget.Execute( command );
			}                        
		}
	}
}
