/*
 * Keeps the Formatting ribbon's buttons, drop-downs and groups in step with the current sheet and
 * selection, and forwards the clicks of a few of them back as commands. Each UpdateCurrentState_
 * method asks m_CellFormatCommandTarget whether one or more commands may run, enables the matching
 * controls, and sometimes reads a current value through QueryStatus. OnCommandTargetStatusChanged
 * maps each status id from the command target to the refresh it needs and sets m_ControlsOutdated
 * first. A refresh skipped while m_RibbonMergeContainer is hidden is then done by
 * OnRibbonMergeContainer_VisibleChanged. The click handlers build a change command and execute it
 * only when MayExecute answers No, the same answer that enables a control in the refresh methods.
 */
#region Using Header
using System;
using System.Drawing;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Tools;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Utilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Color = System.Drawing.Color;
#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	/// <summary>
	/// This control produces the GUI elements for the ribbon control for "Formatting" menu.
	/// </summary>
	public partial class FormattingTab : UserControl
	{
		#region UpdateCurrentState Methods

		/// <summary>
		/// Each indent button has its own check. When a command is allowed, its button and the
		/// whole alignment group are switched on directly. When it is refused, the group's state is
		/// recomputed from its child controls rather than switched off, so that other alignment
		/// controls stay reachable.
		/// </summary>
		private void UpdateCurrentState_Indent()
		{
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatIncreaseIndent")) == MayExecuteResult.No)
			{
				m_BtIncreaseIndent.Enabled = true;
				m_AlignmentGroup.Enabled = true;
			}
			else
			{
				m_BtIncreaseIndent.Enabled = false;
				UpdateCurrentState_AlignmentGroup();
			}
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatDecreaseIndent")) == MayExecuteResult.No)
			{
				m_BtDecreaseIndent.Enabled = true;
				m_AlignmentGroup.Enabled = true;
			}
			else
			{
				m_BtDecreaseIndent.Enabled = false;
				UpdateCurrentState_AlignmentGroup();
			}
		}

		/// <summary>
		/// The group is enabled when at least one of its five child controls is enabled. For
		/// example, with only wrap text enabled, the group stays enabled.
		/// </summary>
		private void UpdateCurrentState_AlignmentGroup()
		{
			m_AlignmentGroup.Enabled =
				m_VerticalAlignmentPanel.Enabled ||
				m_HorizontalAlignmentPanel.Enabled ||
				m_BtIncreaseIndent.Enabled ||
				m_BtDecreaseIndent.Enabled ||
				m_BtWrapText.Enabled;
		}

		/// <summary>
		/// MayExecuteResult.No counts as permission here and throughout the file: the control is
		/// enabled only for that answer.
		/// </summary>
		private void UpdateCurrentState_CellBorderFormat()
		{
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatCellBorder")) == MayExecuteResult.No)
			{
				m_CellBorders.Enabled = true;
			}
			else
			{
				m_CellBorders.Enabled = false;
			}
		}

		private void UpdateCurrentState_FontColor()
		{
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatFontColor")) == MayExecuteResult.No)
			{
				m_SplitFontColor.Enabled = true;
			}
			else
			{
				m_SplitFontColor.Enabled = false;
			}
		}

		private void UpdateCurrentState_BackColor()
		{
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatBackColor")) == MayExecuteResult.No)
			{
				// The current back color is read only when the command is allowed. An empty Color
				// marks the no-back-color button as checked.
				m_SplitBackColor.Enabled = true;

				Color cbc = (Color)m_CellFormatCommandTarget.QueryStatus("FormatCurrentBackColor", null);
				m_BtNoBackColor.Checked = cbc.IsEmpty;
			}
			else
			{
				m_SplitBackColor.Enabled = false;
			}
		}

		private void UpdateCurrentState_NumberFormat()
		{
			// m_HandleControlEvents stays false while NumberFormat and UseThousandsSeparator are
			// written from the command target, and is set back to true only at the end. An
			// exception in between leaves it false.
			m_HandleControlEvents = false;
			m_NumberFormatGroup.Enabled = IsFormulaCustomizationEnabledForCurrentSelection;
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatNumberFormatType")) == MayExecuteResult.No)
			{
				NumberFormat = (NumberFormatType)m_CellFormatCommandTarget.QueryStatus("FormatCurrentNumberFormatType", null);
				m_NumberFormatList.Enabled = true;
			}
			else
			{
				m_NumberFormatList.Enabled = false;
			}
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatUseThousandsSeparator")) == MayExecuteResult.No)
			{
				UseThousandsSeparator = (bool)m_CellFormatCommandTarget.QueryStatus("FormatCurrentUseThousandsSeparator", null);
				m_BtUseThousandsSeparator.Enabled = true;
			}
			else
			{
				m_BtUseThousandsSeparator.Enabled = false;
			}
			if (m_CellFormatCommandTarget.MayExecute(CreateMayExecuteNumberFormatCommand(NumberFormatType.Percentage)) == MayExecuteResult.No)
			{
				m_BtPercentNumberFormat.Enabled = true;
			}
			else
			{
				m_BtPercentNumberFormat.Enabled = false;
			}
			// A single check on FormatIncreaseDecimals decides both decimal buttons.
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("FormatIncreaseDecimals")) == MayExecuteResult.No)
			{
				m_BtIncreaseDecimals.Enabled = true;
				m_BtDecreaseDecimals.Enabled = true;
			}
			else
			{
				m_BtIncreaseDecimals.Enabled = false;
				m_BtDecreaseDecimals.Enabled = false;
			}
			// The group is enabled when any of its five controls ends up enabled.
			m_NumberFormatGroup.Enabled = m_NumberFormatList.Enabled ||
				m_BtUseThousandsSeparator.Enabled ||
				m_BtPercentNumberFormat.Enabled ||
				m_BtIncreaseDecimals.Enabled ||
				m_BtDecreaseDecimals.Enabled ;

			m_HandleControlEvents = true;
		}

		/// <summary>
		/// The first half sets the individual insert and delete buttons. The column-insert and
		/// cell-insert checks each govern both the insert and the delete button of their kind. The
		/// second half uses those flags to choose what the two split buttons show by default.
		/// </summary>
		private void UpdateCurrentState_InsertDelete()
		{
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetInsertRows")) != MayExecuteResult.No)
			{
				m_BtInsertRows.Enabled = false;
			}
			else
			{
				m_BtInsertRows.Enabled = true;
			}
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetRemoveRows")) != MayExecuteResult.No)
			{
				m_BtDeleteRows.Enabled = false;
			}
			else
			{
				m_BtDeleteRows.Enabled = true;
			}
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetInsertColumns")) != MayExecuteResult.No)
			{
				m_BtInsertColumns.Enabled = false;
				m_BtDeleteColumns.Enabled = false;
			}
			else
			{
				m_BtInsertColumns.Enabled = true;
				m_BtDeleteColumns.Enabled = true;
			}
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetInsertCells")) != MayExecuteResult.No)
			{
				m_BtInsertCells.Enabled = false;
				m_BtDeleteCells.Enabled = false;
			}
			else
			{
				m_BtInsertCells.Enabled = true;
				m_BtDeleteCells.Enabled = true;
			}
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("ReportDefinitionRemoveSheet")) != MayExecuteResult.No)
			{
				m_BtDeleteWorksheet.Enabled = false;
			}
			else
			{
				m_BtDeleteWorksheet.Enabled = true;
			}

			bool row = (bool)m_CellFormatCommandTarget.QueryStatus("SheetIsRowSelected", null);
			bool col = (bool)m_CellFormatCommandTarget.QueryStatus("SheetIsColumnSelected", null);

			// With rows and columns both selected, neither split button nor its bar item has a
			// meaningful default, so all four are disabled and the default items are left
			// unchanged.
			if (row && col)
			{
				m_SplitInsertCells.Enabled = false;
				m_SplitDeleteCells.Enabled = false;

				barItemInsertCells.Enabled = false;
				barItemDeleteCells.Enabled = false;
				return;
			}
			// Only one is true
			bool isInsertEnabled = true;
			bool isDeleteEnabled = true;

			// For a row selection, both split buttons stay enabled even if a row button is
			// disabled. In that case the previous default item and image are kept.
			if (row)
			{
				if (m_BtInsertRows.Enabled)
				{
					m_SplitInsertCells.DefaultItem = m_BtInsertRows;
					m_SplitInsertCells.Image = m_BtInsertRows.Image;
				}
				if (m_BtDeleteRows.Enabled)
				{
					m_SplitDeleteCells.DefaultItem = m_BtDeleteRows;
					m_SplitDeleteCells.Image = m_BtDeleteRows.Image;
				}
			}
			else
			{
				// Columns become the default only when both column buttons are enabled. Otherwise
				// the choice falls through to cells, then to deleting the worksheet. Example: no
				// row or column selected, cell buttons disabled, delete worksheet allowed, gives
				// insert split disabled and delete split showing delete worksheet.
				if (col && m_BtInsertColumns.Enabled && m_BtDeleteColumns.Enabled)
				{
					m_SplitInsertCells.DefaultItem = m_BtInsertColumns;
					m_SplitInsertCells.Image = m_BtInsertColumns.Image;
					m_SplitDeleteCells.DefaultItem = m_BtDeleteColumns;
					m_SplitDeleteCells.Image = m_BtDeleteColumns.Image;
				}
				else
				{
					if (m_BtInsertCells.Enabled && m_BtDeleteCells.Enabled)
					{
						m_SplitInsertCells.DefaultItem = m_BtInsertCells;
						m_SplitInsertCells.Image = m_BtInsertCells.Image;
						m_SplitDeleteCells.DefaultItem = m_BtDeleteCells;
						m_SplitDeleteCells.Image = m_BtDeleteCells.Image;
					}
					else
					{
						if (m_BtDeleteWorksheet.Enabled)
						{
							isInsertEnabled = false;
							m_SplitDeleteCells.DefaultItem = m_BtDeleteWorksheet;
							m_SplitDeleteCells.Image = m_BtDeleteWorksheet.Image;
						}
						else
						{
							isInsertEnabled = false;
							isDeleteEnabled = false;
						}
					}
				}
			}

			// The context bar items mirror the split buttons.
			m_SplitInsertCells.Enabled = isInsertEnabled;
			m_SplitDeleteCells.Enabled = isDeleteEnabled;
			barItemDeleteCells.Enabled = isDeleteEnabled;
			barItemInsertCells.Enabled = isInsertEnabled;
		}

		private void UpdateCurrentState_FormatCells()
		{
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetRowHeight")) != MayExecuteResult.No)
			{
				m_BtRowHeight.Enabled = false;
			}
			else
			{
				m_BtRowHeight.Enabled = true;
			}
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetColumnWidth")) != MayExecuteResult.No)
			{
				m_BtColumnWidth.Enabled = false;
			}
			else
			{
				m_BtColumnWidth.Enabled = true;
			}

			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetDefaultColumnWidth")) != MayExecuteResult.No)
			{
				defaultWidthToolStripMenuItem.Enabled = false;
			}
			else
			{
				defaultWidthToolStripMenuItem.Enabled = true;
			}
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetAutoFitColumnWidth")) != MayExecuteResult.No)
			{
				autoFitColumnWidthToolStripMenuItem.Enabled = false;
			}
			else
			{
				autoFitColumnWidthToolStripMenuItem.Enabled = true;
			}
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetAutoFitRowHeight")) != MayExecuteResult.No)
			{
				autoFitRowHeightToolStripMenuItem.Enabled = false;
			}
			else
			{
				autoFitRowHeightToolStripMenuItem.Enabled = true;
			}

			// Only the SheetHideColumns check decides the whole hide-and-show drop-down.
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetHideColumns")) != MayExecuteResult.No)
			{
				m_DropDownMenuHideAndShow.Enabled = false;
			}
			else
			{
				m_DropDownMenuHideAndShow.Enabled = true;
			}

			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("ReportDefinitionMoveSheet")) != MayExecuteResult.No)
			{
				moveOrCopySheetToolStripMenuItem.Enabled = false;
			}
			else
			{
				moveOrCopySheetToolStripMenuItem.Enabled = true;
			}
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetRenameSheet")) != MayExecuteResult.No)
			{
				renameSheetToolStripMenuItem.Enabled = false;
			}
			else
			{
				renameSheetToolStripMenuItem.Enabled = true;
			}

			// The cell format button follows the font group, so the font group must already be up
			// to date when this runs. The drop-down is enabled unless AreAllItemsDisabled reports
			// all its items as disabled, which means the item checks above have to come first.
			m_BtCellFormat.Enabled = m_FontGroup.Enabled;
			barItemFormatCells.Enabled = m_BtCellFormat.Enabled;
			m_DropDownFormatCells.Enabled = !AreAllItemsDisabled(m_DropDownFormatCells.DropDownItems);
		}

		private void UpdateCurrentState_Sort()
		{
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetSort")) != MayExecuteResult.No)
			{
				m_DropDownSort.Enabled = false;
			}
			else
			{
				m_DropDownSort.Enabled = true;
			}
		}

		private void UpdateCurrentState_Replace()
		{
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetReplace")) != MayExecuteResult.No)
			{
				m_BtReplace.Enabled = false;
			}
			else
			{
				m_BtReplace.Enabled = true;
			}
		}

		/// <summary>
		/// With checkItems false, only the drop-down is set, from the sheet's protection flag, and
		/// the items keep their previous state. With true, each item gets its own clear command
		/// check and the drop-down follows from the items.
		/// </summary>
		private void UpdateCurrentState_Clear(bool checkItems)
		{
			if (!checkItems)
			{
				var isProtected = (bool)m_CellFormatCommandTarget.QueryStatus("SheetIsProtected", null);
				m_DropDownClearCells.Enabled = isProtected ? false : true;
			}
			else
			{
				// The clear commands differ only in the ClearOption passed to
				// CreateMayClearCommand.
				if (m_CellFormatCommandTarget.MayExecute(CreateMayClearCommand(ClearOption.Everything)) == MayExecuteResult.No)
				{
					m_BtClearAll.Enabled = true;
				}
				else
				{
					m_BtClearAll.Enabled = false;
				}
				if (m_CellFormatCommandTarget.MayExecute(CreateMayClearCommand(ClearOption.Formatting)) == MayExecuteResult.No)
				{
					m_BtClearFormats.Enabled = true;
				}
				else
				{
					m_BtClearFormats.Enabled = false;
				}
				if (m_CellFormatCommandTarget.MayExecute(CreateMayClearCommand(ClearOption.Content)) == MayExecuteResult.No)
				{
					m_BtClearContents.Enabled = true;
					barItemClearContent.Enabled = true;
				}
				else
				{
					m_BtClearContents.Enabled = false;
					barItemClearContent.Enabled = false;
				}
				// This must run after the three item checks because it reads their Enabled values.
				m_DropDownClearCells.Enabled = !AreAllItemsDisabled(m_DropDownClearCells.DropDownItems);
			}
		}

		private void UpdateCurrentState_SheetProtection()
		{
			// Each toggle's Checked state is refreshed from QueryStatus only when its command is
			// allowed. A disabled toggle keeps whatever check it showed before.
			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetProtection")) == MayExecuteResult.No)
			{
				toolStripButtonProtectSheet.Checked = (bool)m_CellFormatCommandTarget.QueryStatus("SheetIsProtected", null);
				toolStripButtonProtectSheet.Enabled = true;
			}
			else
			{
				toolStripButtonProtectSheet.Enabled = false;
			}

			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetLockCell")) == MayExecuteResult.No)
			{
				toolStripButtonLockCell.Checked = (bool)m_CellFormatCommandTarget.QueryStatus("SheetCellsLocked", null);
				toolStripButtonLockCell.Enabled = true;
			}
			else
			{
				toolStripButtonLockCell.Enabled = false;
			}

			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("SheetLockGraphicalObject")) == MayExecuteResult.No)
			{
				toolStripButtonLockGraphicalObject.Checked = (bool)m_CellFormatCommandTarget.QueryStatus("SheetGraphicalObjectsLocked", null);
				toolStripButtonLockGraphicalObject.Enabled = true;
			}
			else
			{
				toolStripButtonLockGraphicalObject.Enabled = false;
			}
		}

		/// <summary>
		/// Without an environment there is no sample context, so both navigation buttons are
		/// disabled. Exceptions from the HasPreviousSample and HasNextSample properties are handed
		/// to the environment's HandleError instead of propagating to the event source.
		/// </summary>
		private void UpdateSampleContextButtons()
		{
			try
			{
				if (m_Environment == null)
				{
					toolStripButtonPreviousInjection.Enabled = false;
					toolStripButtonNextInjection.Enabled = false;
					return;
				}
				toolStripButtonPreviousInjection.Enabled = HasPreviousSample;
				toolStripButtonNextInjection.Enabled = HasNextSample;
			}
			catch (Exception ex)
			{
				m_Environment.HandleError(null, ex, true);
			}
		}

		/// <summary>
		/// Same pattern as the sample buttons, using the channel properties.
		/// </summary>
		private void UpdateChannelContextButtons()
		{
			try
			{
				if (m_Environment == null)
				{
					toolStripButtonPreviousChannel.Enabled = false;
					toolStripButtonNextChannel.Enabled = false;
					return;
				}
				toolStripButtonPreviousChannel.Enabled = HasPreviousChannel;
				toolStripButtonNextChannel.Enabled = HasNextChannel;
			}
			catch (Exception ex)
			{
				m_Environment.HandleError(null, ex, true);
			}
		}

		/// <summary>
		/// Same pattern as the sample buttons, using the peak (component) properties.
		/// </summary>
		private void UpdatePeakContextButtons()
		{
			try
			{
				if (m_Environment == null)
				{
					toolStripButtonPreviousComponent.Enabled = false;
					toolStripButtonNextComponent.Enabled = false;
					return;
				}
				toolStripButtonPreviousComponent.Enabled = HasPreviousPeak;
				toolStripButtonNextComponent.Enabled = HasNextPeak;
			}
			catch (Exception ex)
			{
				m_Environment.HandleError(null, ex, true);
			}
		}

		/// <summary>
		/// Event handling is suppressed while the automatic-update check box is written. Its
		/// Checked value is read every time, even when the check box is disabled.
		/// </summary>
		private void UpdateExternalReferencesButtons()
		{
			m_HandleControlEvents = false;

			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("ReportDefinitionUpdateExternalReferences")) == MayExecuteResult.No)
			{
				toolStripButtonUpdateExternalReferences.Enabled = true;
			}
			else
			{
				toolStripButtonUpdateExternalReferences.Enabled = false;
			}

			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("ReportDefinitionChangeAutoUpdateExternalReferences")) == MayExecuteResult.No)
			{
				toolStripCheckBoxAutomaticUpdate.Enabled = true;
			}
			else
			{
				toolStripCheckBoxAutomaticUpdate.Enabled = false;
			}

			toolStripCheckBoxAutomaticUpdate.Checked = m_CellFormatCommandTarget.QueryStatusBoolean("ReportDefinitionCurrentAutoUpdateExternalReferences");

			m_HandleControlEvents = true;
		}

		/// <summary>
		/// Same pattern as the external references buttons: Checked is always taken from the
		/// current show-formulas status.
		/// </summary>
		private void UpdateFormulasButtons()
		{
			m_HandleControlEvents = false;

			if (m_CellFormatCommandTarget.MayExecute(CommandHelper.CreateMayExecuteCommand("ReportDefinitionShowFormulas")) == MayExecuteResult.No)
			{
				toolStripButtonShowFormulas.Enabled = true;
			}
			else
			{
				toolStripButtonShowFormulas.Enabled = false;
			}

			toolStripButtonShowFormulas.Checked = m_CellFormatCommandTarget.QueryStatusBoolean("ReportDefinitionCurrentShowFormulas");

			m_HandleControlEvents = true;
		}

		#endregion

		/// <summary>
		/// m_ControlsOutdated is set before any early return, so a refresh skipped while the ribbon
		/// is hidden is made up on becoming visible.
		/// </summary>
		private void OnCommandTargetStatusChanged(object sender, StatusChangedEventArgs e)
		{
			m_ControlsOutdated = true;

			// A double-click on a sheet tab opens the rename dialog. The returned command runs
			// only when it is not null and the command target allows it.
			if (e.StatusId == "SheetTabDoubleClicked")
			{
				IChangeCommand renameCommand = ShowEditSheetNameDialog();
				if (renameCommand != null && m_CellFormatCommandTarget.MayExecute(renameCommand) == MayExecuteResult.No)
				{
					m_CellFormatCommandTarget.Execute(renameCommand);
				}
			}
			var sheet = CurrentSheet;
			var selection = CurrentCellSelection;
			// Check if we have a protected sheet to avoid this expensive update on protected sheets
			bool protect = sheet.Protected;
			// The short path handles selecting or mouse-up on an unprotected sheet with a
			// selection that is more than one cell but not exactly one whole column or one whole
			// row. For example, a 3 by 2 block takes this path, while a single cell or a full
			// column with Height equal to MaximumRow + 1 and Width 1 falls through to the full
			// refresh. Only copy, sort and link settings are refreshed here.
			if (!protect && (e.StatusId == "CurrentCellChanged" || e.StatusId == "MouseUp")
				&& selection != null
				&& (selection.Height != 1 || selection.Width != 1)
				&& (selection.Height != sheet.Renderer.CellRenderer.MaximumRow + 1 || selection.Width != 1)
				&& (selection.Width != sheet.Renderer.CellRenderer.MaximumColumn + 1 || selection.Height != 1))
			{
				// The format painter is applied on mouse-up before this path returns, since the
				// full refresh further down is skipped.
				if (e.StatusId == "MouseUp")
				{
					TryExecuteFormatPainter();
				}

				if (m_RibbonMergeContainer.Visible)
				{
					UpdateCurrentState_Copy();
					UpdateCurrentState_Sort();
					m_GeneralLinkSettingsRibbonToolStripControl.UpdateControls();
				}
				return;
			}

			// On the full path the painter is tried before the visibility check, so it still runs
			// while the ribbon is hidden.
			if (e.StatusId.Equals("MouseUp"))
			{
				TryExecuteFormatPainter();
			}

			if (!m_RibbonMergeContainer.Visible)
			{
				return; // Not active, we don't need to update, we will do it when activated
			}

			switch (e.StatusId)
			{
				// Selection, protection, format and sheet changes all need the full refresh.
				// m_SheetChanged is set only after that refresh has run.
				case "CurrentCellChanged":
				case "GraphicalObjectSelectionChanged":
				case "SheetObjectRemoved":
				case "ProtectionChanged":
				case "CellsLockChanged":
				case "CellFormatChanged":
				case "ReportDefinitionCurrentSheetChanged":
					UpdateCurrentState();
					if (e.StatusId == "ReportDefinitionCurrentSheetChanged")
					{
						m_SheetChanged = true;
					}
					break;
				// Narrower status ids refresh just the controls they affect.
				case "HorizontalAlignChanged":
					UpdateCurrentState_HorizontalAlignment();
					break;
				case "VerticalAlignChanged":
					UpdateCurrentState_VerticalAlignment();
					break;
				case "WordWrapChanged":
					UpdateCurrentState_WordWrap();
					break;
				case "FontChanged":
					UpdateCurrentState_Font();
					break;
				case "NumberFormatChanged":
					UpdateCurrentState_NumberFormat();
					break;
				case "GraphicalObjectLockChanged":
					UpdateCurrentState_SheetProtection();
					break;
				case "ReportDefinitionNeedUpdateExternalReferencesChanged":
				case "ReportDefinitionAutoUpdateExternalReferencesChanged":
					UpdateExternalReferencesButtons();
					break;
				case "ReportDefinitionShowFormulasChanged":
					UpdateFormulasButtons();
					break;
			}
		}

		/// <summary>
		/// Navigation context changes cascade downward: a new sample can change the available
		/// channels and peaks, and a new channel can change the peaks, so each level also refreshes
		/// the levels below it.
		/// </summary>
		private void OnContextHelper_StatusChanged(object sender, StatusChangedEventArgs e)
		{
			switch (e.StatusId)
			{
				case "ContextSample":
					UpdateSampleContextButtons();
					UpdateChannelContextButtons();
					UpdatePeakContextButtons();
					break;
				case "ContextChannel":
					UpdateChannelContextButtons();
					UpdatePeakContextButtons();
					break;
				case "ContextPeak":
					UpdatePeakContextButtons();
					break;
			}
		}

		/// <summary>
		/// The check on m_ControlsOutdated skips the full refresh when the ribbon is shown with
		/// nothing changed since the last update.
		/// </summary>
		private void OnRibbonMergeContainer_VisibleChanged(object sender, EventArgs e)
		{
			// Check if we have a change while this ribbon control has been inactive and update
			if (m_RibbonMergeContainer.Visible && m_ControlsOutdated)
			{
				UpdateCurrentState();
			}
		}

		/// <summary>
		/// The sender tells which group's launcher was clicked, and the dialog opens on the
		/// matching page: Font for the font group, NumberFormat and Alignment for the other two. A
		/// sender that is none of these builds no command and does nothing.
		/// </summary>
		private void OnLauncherClick(object sender, EventArgs e)
		{
			// Let's construct the right command
			IChangeCommand command = null;
			var selectedPage = FormatCellsDialogPages.Font;
			if (sender == m_FontGroup)
			{
				SelectReportTableDataColumns(); // if needed
				command = ShowCellFormatDialog(FormatCellsDialogPages.All, selectedPage);
			}
			if (sender == m_NumberFormatGroup)
			{
				SelectReportTableDataColumns(); // if needed
				selectedPage = FormatCellsDialogPages.NumberFormat;
				command = ShowCellFormatDialog(FormatCellsDialogPages.All, selectedPage);
			}
			if (sender == m_AlignmentGroup)
			{
				SelectReportTableDataColumns(); // if needed
				selectedPage = FormatCellsDialogPages.Alignment;
				command = ShowCellFormatDialog(FormatCellsDialogPages.All, selectedPage);
			}
			// The full refresh runs before the dialog's command is checked and executed, whatever
			// MayExecute then answers.
			if (command != null)
			{
				UpdateCurrentState();
				if (m_CellFormatCommandTarget.MayExecute(command) == MayExecuteResult.No)
				{
					m_CellFormatCommandTarget.Execute(command);
				}
			}
		}

		/// <summary>
		/// The clipboard refresh is deferred to the timer through m_UpdateClipboardControls. The
		/// flag is cleared even when the active category is not a PrinterLayoutCategory, so that
		/// pending refresh is dropped rather than retried.
		/// </summary>
		private void OnTimerTick(object sender, EventArgs e)
		{
			if (m_UpdateClipboardControls)
			{
				if (m_CellFormatCommandTarget != null && m_Environment != null &&
					m_Environment.ActiveCategory is PrinterLayoutCategory)
				{
					UpdateCurrentState_Clipboard();
				}
				m_UpdateClipboardControls = false;
			}
		}

		private void OnClickClipboardButton(object sender, EventArgs e)
		{
			IChangeCommand command = null;
			// The context bar's paste item is redirected to the split button's current default
			// item. The bar then performs whichever paste the split shows, for example a values
			// paste when m_BtPasteValues is the default.
			if (sender == barItemPaste)
			{
				sender = m_SplitPaste.DefaultItem;
			}
			if (sender == m_BtPasteAll || (sender == barItemPaste))
			{
				command = CreatePasteCommand(PasteOption.AllPasteOptions, CurrentSheet, CurrentCellSelection);
			}
			else
			{
				if (sender == m_BtPasteFormulas)
				{
					command = CreatePasteCommand(PasteOption.Formulas, CurrentSheet, CurrentCellSelection);
				}
				else
				{
					if (sender == m_BtPasteValues)
					{
						command = CreatePasteCommand(PasteOption.Values, CurrentSheet, CurrentCellSelection);
					}
					else
					{
						if (sender == m_BtPasteFormat)
						{
							command = CreatePasteCommand(PasteOption.Formats, CurrentSheet, CurrentCellSelection);
						}
						else
						{
							if (sender == m_BtCopy || (sender == barItemCopy))
							{
								command = CreateCopyCommand();
							}
							else
							{
								if (sender == m_BtCut || (sender == barItemCut))
								{
									command = CreateCutCommand(CurrentSheet);
								}
							}
						}
					}
				}
			}
			// Clipboard controls are refreshed after any recognised button, even when MayExecute
			// refuses the command.
			if (command != null)
			{
				if (m_CellFormatCommandTarget.MayExecute(command) == MayExecuteResult.No)
				{
					m_CellFormatCommandTarget.Execute(command);
				}
				UpdateCurrentState_Clipboard();
			}
		}

		private void OnMouseDownClipboardButton(object sender, MouseEventArgs e)
		{
			// Only a left press on the format painter button is handled here. A double press
			// selects Multiple mode. A single press switches to Single when the button is
			// unchecked and back to None when it is checked.
			if (sender == m_BtFormatPainter &&
				e.Button == MouseButtons.Left)
			{
				ISheetDescription sheet = CurrentSheet;
				if (sheet != null)
				{
					// Check if right behaviour on click
					if (e.Clicks == 2)
						PainterMode = FormatPainterMode.Multiple;
					else if (!m_BtFormatPainter.Checked)
						PainterMode = FormatPainterMode.Single;
					else
						PainterMode = FormatPainterMode.None;

					// If painter mode is activated then let's copy to clipboard what we want to paste
					if (PainterMode != FormatPainterMode.None)
					{
						// Turning the painter on copies the current selection first, so that a
						// later painting has a source format to take from.
						IChangeCommand command = CreateCopyCommand();
						if (m_CellFormatCommandTarget.MayExecute(command) == MayExecuteResult.No)
						{
							m_CellFormatCommandTarget.Execute(command);
						}
					}
				}
			}
		}
	}
}
