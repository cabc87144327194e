namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls
{
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Commands;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables;
    using Mivotor.Common.Controls;
    using Syncfusion.Windows.Forms.Tools;
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows.Forms;

    internal class RibbonTemplate : Form
    {
        #region Fields

        private IReportViewCommands m_ReportViewCommands;
        private ToolStripTabItem m_ToolStripTabReportVw;
        private ToolStripTabItem m_ToolStripTabFormat;

        private TableFormatData m_TableFormatData;
        private IDataPresentationEnvironment m_Environment;
        private DataPresentationContextHelper m_Context;

        private bool m_UpdatingFontControls;
        private bool m_UpdatingNumberFormatControls;
        private bool m_UpdatingViewOptionControls;
        private bool m_UpdatingFormulaControls;

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the commands
        /// </summary>
        internal IReportViewCommands ReportViewCommands
        {
            get
            {
                return m_ReportViewCommands;
            }

            set
            {
                if (m_ReportViewCommands != null)
                {
                    m_ReportViewCommands.CurrentViewOptionsChanged -= this.ReportViewCommands_CurrentViewOptionsChanged;
                    m_ReportViewCommands.CurrentShowFormulasChanged -= this.ReportViewCommands_CurrentShowFormulasChanged;
                    m_ReportViewCommands.TableListChanged -= this.ReportViewCommands_TableListChanged;
                }

                m_ReportViewCommands = value;

                if (m_ReportViewCommands != null)
                {
                    m_ReportViewCommands.CurrentViewOptionsChanged += this.ReportViewCommands_CurrentViewOptionsChanged;
                    m_ReportViewCommands.CurrentShowFormulasChanged += this.ReportViewCommands_CurrentShowFormulasChanged;
                    m_ReportViewCommands.TableListChanged += this.ReportViewCommands_TableListChanged;
                }
            }
        }

        /// <summary>
        /// Gets or sets the data presentation environment
        /// </summary>
        internal IDataPresentationEnvironment Environment
        {
            get
            {
                return m_Environment;
            }

            set
            {
                m_Environment = value;

                if (m_Environment == null)
                {
                    m_Context = null;
                }
                else
                {
                    m_Context = new DataPresentationContextHelper(m_Environment.Context);
                }
            }
        }

        /// <summary>
        /// Gets or sets the data to manipulate coming from the report view
        /// </summary>
        internal TableFormatData TableFormatData
        {
            get
            {
                return m_TableFormatData;
            }

            set
            {
                if (m_TableFormatData != null)
                {
                    m_TableFormatData.SelectionChanged -= this.TableFormatData_SelectionChanged;
                }

                m_TableFormatData = value;

                if (m_TableFormatData != null)
                {
                    m_TableFormatData.SelectionChanged += this.TableFormatData_SelectionChanged;
                }

                this.UpdateAllControls();

                this.UpdateColorPalette();
            }
        }

        /// <summary>
        /// Gets the tab item for the tables ribbon panel
        /// </summary>
        internal ToolStripTabItem TablesTabItem
        {
            get
            {
                if (m_ToolStripTabReportVw == null)
                {
                    m_ToolStripTabReportVw = new ToolStripTabItem();
                    m_ToolStripTabReportVw.Panel = this.ribbonPanelMergeContainerReportVw;
                    m_ToolStripTabReportVw.Text = this.ribbonPanelMergeContainerReportVw.Text;
                }

                return m_ToolStripTabReportVw;
            }
        }

        /// <summary>
        /// Gets the tab item for the format ribbon panel
        /// </summary>
        internal ToolStripTabItem FormatTabItem
        {
            get
            {
                if (m_ToolStripTabFormat == null)
                {
                    m_ToolStripTabFormat = new ToolStripTabItem();
                    m_ToolStripTabFormat.Panel = this.ribbonPanelMergeContainerFormat;
                    m_ToolStripTabFormat.Text = this.ribbonPanelMergeContainerFormat.Text;
                }

                return m_ToolStripTabFormat;
            }
        }

        private bool IsFormulaCustomizationAllowed => this.TableFormatData != null && this.TableFormatData.Table != null && this.TableFormatData.Table.IsFormulaCustomizationAllowed;

        #endregion Properties

        #region Constructor

        public RibbonTemplate()
            : base()
        {
            this.InitializeComponent();

            this.InitAllControls();

            this.fixedColumnsNumericUpDown.NumericUpDown.ValueChanged += this.FixedColumns_ValueChanged;
            this.fixedRowsNumericUpDown.NumericUpDown.ValueChanged += this.FixedRows_ValueChanged;

            this.InitCollapsedRibbonGroupText();
        }

        private void InitCollapsedRibbonGroupText()
        {
            this.toolStripExAlignment.CollapsedDropDownButtonText = this.toolStripExAlignment.Text;
            this.toolStripExAutoFormat.CollapsedDropDownButtonText = this.toolStripExAutoFormat.Text;
            this.toolStripExDelete.CollapsedDropDownButtonText = this.toolStripExDelete.Text;
            this.toolStripExFont.CollapsedDropDownButtonText = this.toolStripExFont.Text;
            this.toolStripExInsert.CollapsedDropDownButtonText = this.toolStripExInsert.Text;
            this.toolStripExNumber.CollapsedDropDownButtonText = this.toolStripExNumber.Text;
            this.toolStripExViewOptions.CollapsedDropDownButtonText = this.toolStripExViewOptions.Text;
            this.toolStripExZoom.CollapsedDropDownButtonText = this.toolStripExZoom.Text;
        }

        internal void InitAcceleratorKeys(IDataPresentationEnvironment environment)
        {
            if (environment == null || environment.FrameControls == null || environment.ActiveCategory == null)
            {
                return;
            }

            var accelerator = environment.FrameControls.GetKeyAccelerator(environment.ActiveCategory.ObjectTypeID);
            if (accelerator == null)
            {
                return;
            }

            accelerator.SetAccelerator(TablesTabItem, "TT");
            accelerator.SetAccelerator(FormatTabItem, "TF");
            accelerator.SetAccelerator(toolStripButtonInsertIntegrationTable, "I");
            accelerator.SetAccelerator(toolStripButtonInsertSummaryTable, "S");
            accelerator.SetAccelerator(toolStripButtonAllTables, "L");
            accelerator.SetAccelerator(toolStripButtonRemoveReportTable, "X");
            accelerator.SetAccelerator(toolStripComboBoxFont, "NF");
            accelerator.SetAccelerator(toolStripComboBoxFontSize, "NS");
            accelerator.SetAccelerator(toolStripButtonFontLarger, "NG");
            accelerator.SetAccelerator(toolStripButtonFontSmaller, "NK");
            accelerator.SetAccelerator(toolStripButtonFontBold, "4");
            accelerator.SetAccelerator(toolStripButtonFontItalic, "5");
            accelerator.SetAccelerator(toolStripButtonFontUnderline, "6");
            accelerator.SetAccelerator(toolStripSplitButtonChangeBorder, "B");
            accelerator.SetAccelerator(toolStripSplitButtonTextColor, "CT");
            accelerator.SetAccelerator(toolStripSplitButtonFillColor, "CF");
            accelerator.SetAccelerator(toolStripButtonAlignLeft, "AL");
            accelerator.SetAccelerator(toolStripButtonAlignCenter, "AC");
            accelerator.SetAccelerator(toolStripButtonAlignRight, "AR");
            accelerator.SetAccelerator(toolStripButtonWordWrap, "W");
            accelerator.SetAccelerator(toolStripButtonAlignTop, "AT");
            accelerator.SetAccelerator(toolStripButtonAlignMiddle, "AM");
            accelerator.SetAccelerator(toolStripButtonAlignBottom, "AB");
            accelerator.SetAccelerator(toolStripButtonIncreaseIntend, "7");
            accelerator.SetAccelerator(toolStripButtonDecreaseIntend, "8");
            accelerator.SetAccelerator(toolStripComboBoxNumberFormat, "N");
            accelerator.SetAccelerator(toolStripButtonFormatPercent, "P");
            accelerator.SetAccelerator(toolStripButtonFormatThousands, "K");
            accelerator.SetAccelerator(toolStripButtonIncreaseDecimals, "0");
            accelerator.SetAccelerator(toolStripButtonDecreaseDecimals, "9");
            accelerator.SetAccelerator(toolStripGalleryAutoFormat, "AF");
            accelerator.SetAccelerator(m_DropDownZoomFactor, "ZM");
            accelerator.SetAccelerator(m_BtZoomIn, "+");
            accelerator.SetAccelerator(m_BtZoom100, "Z1");
            accelerator.SetAccelerator(m_BtZoomOut, "-");
            accelerator.SetAccelerator(fixedColumnsCheckBox, "VC");
            accelerator.SetAccelerator(fixedColumnsNumericUpDown, "VNC");
            accelerator.SetAccelerator(fixedRowsCheckBox, "VR");
            accelerator.SetAccelerator(fixedRowsNumericUpDown, "VNR");
            accelerator.SetAccelerator(formulaBarCheckBox, "VF");
            accelerator.SetAccelerator(gridlinesCheckBox, "VG");
            accelerator.SetAccelerator(headingsCheckBox, "VH");
        }

        private void InitAllControls()
        {
            // Note: AutoFormat
            this.FillAutoFormatGallery();

            // Note: Borders
            this.SetDefaultBorderItem(this.toolStripMenuItemAllCellBorders);

            // Note: Fonts
            this.InitFontControls();

            // Note: Number format
            this.FillNumberFormatList();

            // Note: Colors
            this.InitColorControls();
        }

        private void UpdateAllControls()
        {
            // Note: Alignment
            this.UpdateAlignmentControls();

            // Note: Fonts
            this.UpdateFontControls();

            // Note: Number format
            this.UpdateNumberFormatControls();

            // Note: Zoom factor
            this.UpdateViewOptionsControls();

            // Note: Formulas
            this.UpdateFormulaControls();

            // Note: Tables
            this.UpdateTableManagementControls();
        }

        /// <summary>
        /// Opens the 'FormatCells' dialog.
        /// Returns 'true' if 'Ok' has been pressed.
        /// </summary>
        /// <param name="pages">Pages that should be shown in the dialog</param>
        /// <param name="selectPage">Specifies which page will be preselected</param>
        /// <param name="commandName">Name of the command</param>
        /// <param name="inverseCommandName">Inverse name of the command</param>
        private bool OpenFormatDialog(FormatCellsDialogPages pages, FormatCellsDialogPages selectPage, string commandName, string inverseCommandName)
        {
            if (this.ReportViewCommands == null)
            {
                return false;
            }

            if (!this.IsFormulaCustomizationAllowed)
            {
                pages &= ~FormatCellsDialogPages.NumberFormatting;
                pages &= ~FormatCellsDialogPages.Fonts;
                pages &= ~FormatCellsDialogPages.CellProtection;
            }

            return this.ReportViewCommands.OpenFormatDialog(pages, selectPage, commandName, inverseCommandName);
        }

        public void SetCommandControlsDisplayOptions(IReportViewCommandsDisplayOptions options)
        {
            if (options == null)
            {
                this.toolStripExInsert.Visible = true;
                this.toolStripExDelete.Visible = true;
                return;
            }

            this.toolStripExInsert.Visible = options.EnableInsertTable;
            this.toolStripExDelete.Visible = options.EnableDeleteTable;
        }

        /// <summary>
        /// Event handler that is connected to the selection change event of the table format object
        /// </summary>
        private void TableFormatData_SelectionChanged(System.Object sender, System.EventArgs e)
        {
            if (this.TableFormatData.Table == null)
            {
                return;
            }

            this.UpdateAllControls();
        }

        /// <summary>
        /// Updates the controls related to table management.
        /// </summary>
        private void UpdateTableManagementControls()
        {
            var commandsExist = this.ReportViewCommands != null;

            var canDeleteTable = commandsExist && this.ReportViewCommands.CanDeleteTable;
            this.toolStripButtonRemoveReportTable.Enabled = canDeleteTable;
            if (!canDeleteTable && commandsExist)
            {
                this.toolStripButtonRemoveReportTable.ToolTipText = ReportViewResources.ERR_CANNOT_REMOVE_LAST_TABLE;
            }
            else
            {
                this.toolStripButtonRemoveReportTable.ToolTipText = null;
            }
        }

        /// <summary>
        /// Inserts a table with the specified id. <see cref="ReportViewCommands.InsertTable(string)"/>
        /// </summary>
        /// <param name="id">Type id of the table to be inserted</param>
        private void InsertTable(string id)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            try
            {
                this.ReportViewCommands.InsertTable(id);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        /// <summary>
        /// Deletes the current table. <see cref="ReportViewCommands.DeleteTable"/>
        /// </summary>
        private void DeleteCurrentTable()
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            try
            {
                this.ReportViewCommands.DeleteTable();
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        /// <summary>
        /// Event handler for the 'Insert Integration Table' button click event.
        /// </summary>
        private void toolStripButtonInsertIntegrationTable_Click(System.Object sender, System.EventArgs e)
        {
            this.InsertTable("integration");
        }

        /// <summary>
        /// Event handler for the 'Insert Summary Table' button click event.
        /// </summary>
        private void toolStripButtonInsertSummaryTable_Click(System.Object sender, System.EventArgs e)
        {
            this.InsertTable("peak_summary");
        }

        /// <summary>
        /// Event handler for the 'Remove Report Table' button click event.
        /// </summary>
        private void toolStripButtonRemoveReportTable_Click(object sender, EventArgs e)
        {
            this.DeleteCurrentTable();
        }

        /// <summary>
        /// Event handler for the 'All Tables' button click event.
        /// </summary>
        private void toolStripButtonAllTables_Click(object sender, EventArgs e)
        {
            Chromeleon.Data.IDataItem reportOwner = null;
            if (m_Context != null)
            {
                reportOwner = m_Context.CurrentSequence;
                if (reportOwner == null)
                {
                    reportOwner = m_Context.CurrentInjectionQuery;
                }
            }

            var type = UserInterface.VisualComponents.DataPresentation.ReportView.Dialogs.InsertReportDialog.SelectTableType(reportOwner);

            if (!String.IsNullOrEmpty(type))
            {
                this.InsertTable(type);
            }
        }

        /// <summary>
        /// Reacts on updates of the current options selected in the ReportViewCommands.
        /// </summary>
        private void ReportViewCommands_CurrentViewOptionsChanged(object sender, EventArgs e)
        {
            this.UpdateViewOptionsControls();
        }

        /// <summary>
        /// Reacts on updates of the CurrentShowFormulas option selected in the ReportViewCommands.
        /// </summary>
        private void ReportViewCommands_CurrentShowFormulasChanged(object sender, EventArgs eventArgs)
        {
            this.UpdateFormulaControls();
        }

        /// <summary>
        /// Callback if the available tables have changed.
        /// </summary>
        private void ReportViewCommands_TableListChanged(object sender, EventArgs e)
        {
            this.UpdateTableManagementControls();
        }

        #endregion Constructor

        #region Auto Format

        /// <summary>
        /// Adds a gallery item for the given TableAutoFormatStyle.
        /// </summary>
        private void AddAutoFormatGalleryItem(TableAutoFormatStyle style)
        {
            ToolStripGalleryItem item = new ToolStripGalleryItem();
            item.Image = style.Image;
            item.Text = style.Name;
            item.Tag = style;
            this.toolStripGalleryAutoFormat.Items.Add(item);
        }

        private void FillAutoFormatGallery()
        {
            this.toolStripGalleryAutoFormat.Items.Clear();
            var styles = TableAutoFormatStyle.GetDefaultAutoFormatStyles(out var error);

            foreach (var v in styles)
            {
                this.AddAutoFormatGalleryItem(v);
            }

            if (!String.IsNullOrEmpty(error))
            {
                MessageBox.Show(error);
            }
        }

        private void toolStripGalleryAutoFormat_GalleryItemClicked(object sender, ToolStripGalleryItemEventArgs args)
        {
            if (!(args.GalleryItem.Tag is TableAutoFormatStyle))
            {
                return;
            }
            var style = (TableAutoFormatStyle)args.GalleryItem.Tag;

            if (this.ReportViewCommands == null)
            {
                return;
            }

            try
            {
                this.ReportViewCommands.AutoformatTable(style);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        #endregion AutoFormat

        #region Alignment

        private void SetHorizontalAlignment(CellHorizontalAlign align)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            this.ReportViewCommands.ChangeHorizontalAlignment(align);
            this.UpdateAlignmentControls();
        }

        private void SetVerticalAlignment(CellVerticalAlign align)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            this.ReportViewCommands.ChangeVerticalAlignment(align);
            this.UpdateAlignmentControls();
        }

        private void SetWordWrap(bool wrap)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            this.ReportViewCommands.ChangeWordWrap(wrap);
            this.UpdateAlignmentControls();
        }

        private void ChangeIndention(bool increase)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            this.ReportViewCommands.ChangeIndention(increase);
        }

        private void UpdateAlignmentControls()
        {
            if (this.TableFormatData == null)
            {
                return;
            }

            if (this.TableFormatData.Table == null)
            {
                return;
            }

            var horAlign = this.TableFormatData.HorizontalAlign;

            this.toolStripButtonAlignLeft.Checked = horAlign == CellHorizontalAlign.Left;
            this.toolStripButtonAlignCenter.Checked = horAlign == CellHorizontalAlign.Center;
            this.toolStripButtonAlignRight.Checked = horAlign == CellHorizontalAlign.Right;

            var verAlign = this.TableFormatData.VerticalAlign;

            this.toolStripButtonAlignTop.Checked = verAlign == CellVerticalAlign.Top;
            this.toolStripButtonAlignMiddle.Checked = verAlign == CellVerticalAlign.Middle;
            this.toolStripButtonAlignBottom.Checked = verAlign == CellVerticalAlign.Bottom;

            var wordWrap = this.TableFormatData.WordWrap;
            this.toolStripButtonWordWrap.Checked = wordWrap;
        }

        private void toolStripButtonAlignLeft_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetHorizontalAlignment(CellHorizontalAlign.Left);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonAlignCenter_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetHorizontalAlignment(CellHorizontalAlign.Center);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonAlignRight_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetHorizontalAlignment(CellHorizontalAlign.Right);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonAlignTop_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetVerticalAlignment(CellVerticalAlign.Top);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonAlignMiddle_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetVerticalAlignment(CellVerticalAlign.Middle);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonAlignBottom_Click(object sender, EventArgs e)
        {
            try
            {
                this.SetVerticalAlignment(CellVerticalAlign.Bottom);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonDecreaseIntend_Click(object sender, EventArgs e)
        {
            try
            {
                this.ChangeIndention(false);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonIncreaseIntend_Click(object sender, EventArgs e)
        {
            try
            {
                this.ChangeIndention(true);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonWordWrap_Click(object sender, EventArgs e)
        {
            this.SetWordWrap(!this.toolStripButtonWordWrap.Checked);
        }

        #endregion Alignment

        #region Borders

        private void ChangeBorder(string name, CellBorder border, CellBorderFormat format)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            this.ReportViewCommands.ChangeCellBorder(name, border, format);
        }

        private void ChangeBorder(string name, CellBorder border1, CellBorderFormat format1, CellBorder border2, CellBorderFormat format2)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            this.ReportViewCommands.ChangeCellBorder(name, border1, format1, border2, format2);
        }

        private void ChangeBorder(string name, CellBorder border, CellBorderStyle style, CellBorderWeight weight)
        {
            this.ChangeBorder(name, border, new CellBorderFormat(style, weight, System.Drawing.Color.Black));
        }

        private void ChangeBorder(string name, CellBorder border, CellBorderStyle style)
        {
            this.ChangeBorder(name, border, new CellBorderFormat(style, CellBorderWeight.Thin, System.Drawing.Color.Black));
        }

        private void ChangeBorder(string name, CellBorder border1, CellBorderStyle style1, CellBorderWeight weight1, CellBorder border2, CellBorderStyle style2, CellBorderWeight weight2)
        {
            this.ChangeBorder(
                name,
                border1,
                new CellBorderFormat(style1, weight1, System.Drawing.Color.Black),
                border2,
                new CellBorderFormat(style2, weight2, System.Drawing.Color.Black));
        }

        private void ChangeBorder(string name, CellBorder border1, CellBorderStyle style1, CellBorder border2, CellBorderStyle style2)
        {
            this.ChangeBorder(name, border1, new CellBorderFormat(style1, CellBorderWeight.Thin, System.Drawing.Color.Black), border2, new CellBorderFormat(style2, CellBorderWeight.Thin, System.Drawing.Color.Black));
        }

        private void ChangeToSolidThinBorder(string name, CellBorder border)
        {
            this.ChangeBorder(name, border, new CellBorderFormat(CellBorderStyle.Solid, CellBorderWeight.Thin, System.Drawing.Color.Black));
        }

        private void ChangeBorder(ToolStripMenuItem borderItem)
        {
            var name = borderItem.Text;

            if (borderItem == this.toolStripMenuItemBottomCellBorder)
            {
                this.ChangeToSolidThinBorder(name, CellBorder.Bottom);
            }
            else if (borderItem == this.toolStripMenuItemTopCellBorder)
            {
                this.ChangeToSolidThinBorder(name, CellBorder.Top);
            }
            else if (borderItem == this.toolStripMenuItemLeftCellBorder)
            {
                this.ChangeToSolidThinBorder(name, CellBorder.Left);
            }
            else if (borderItem == this.toolStripMenuItemRightCellBorder)
            {
                this.ChangeToSolidThinBorder(name, CellBorder.Right);
            }
            else if (borderItem == this.toolStripMenuItemNoCellBorders)
            {
                this.ChangeBorder(name, CellBorder.All, CellBorderStyle.None);
            }
            else if (borderItem == this.toolStripMenuItemAllCellBorders)
            {
                this.ChangeBorder(name, CellBorder.All, CellBorderStyle.Solid);
            }
            else if (borderItem == this.toolStripMenuItemOutsideCellBorders)
            {
                this.ChangeBorder(name, CellBorder.OutsideBorders, CellBorderStyle.Solid);
            }
            else if (borderItem == this.toolStripMenuItemThickBoxCellBorder)
            {
                this.ChangeBorder(name, CellBorder.OutsideBorders, CellBorderStyle.Solid, CellBorderWeight.Thick);
            }
            else if (borderItem == this.toolStripMenuItemBottomDoubleCellBorder)
            {
                this.ChangeBorder(name, CellBorder.Bottom, CellBorderStyle.Double);
            }
            else if (borderItem == this.toolStripMenuItemThickBottomCellBorder)
            {
                this.ChangeBorder(name, CellBorder.Bottom, CellBorderStyle.Solid, CellBorderWeight.Thick);
            }
            else if (borderItem == this.toolStripMenuItemTopAndBottomCellBorder)
            {
                this.ChangeBorder(name, CellBorder.TopBottom, CellBorderStyle.Solid);
            }
            else if (borderItem == this.toolStripMenuItemTopAndThickBottomCellBorder)
            {
                this.ChangeBorder(name, CellBorder.Top, CellBorderStyle.Solid, CellBorderWeight.Thin, CellBorder.Bottom, CellBorderStyle.Solid, CellBorderWeight.Thick);
            }
            else if (borderItem == this.toolStripMenuItemTopAndDoubleBottomCellBorder)
            {
                this.ChangeBorder(name, CellBorder.Top, CellBorderStyle.Solid, CellBorder.Bottom, CellBorderStyle.Double);
            }
            else if (borderItem == this.toolStripMenuItemMoreCellBorders)
            {
                // Note: We change borders via dialog.
                this.OpenFormatDialog(FormatCellsDialogPages.All, FormatCellsDialogPages.Borders, borderItem.Name, Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.COMMAND_NAME_RESTORE_CELL_BORDERS);
            }
        }

        private void SetDefaultBorderItem(ToolStripMenuItem item)
        {
            this.toolStripSplitButtonChangeBorder.DefaultItem = item;

            if (item == null)
            {
                this.toolStripSplitButtonChangeBorder.Image = null;
            }
            else
            {
                this.toolStripSplitButtonChangeBorder.Image = item.Image;
            }
        }

        private void OnCellBorderItemClick(System.Object sender, System.EventArgs e)
        {
            try
            {
                var item = sender as ToolStripMenuItem;
                if (item == null)
                {
                    return;
                }

                this.ChangeBorder(item);
                this.SetDefaultBorderItem(item);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        #endregion Borders

        #region Fonts

        private System.Drawing.Font CurrentFont
        {
            get
            {
                if (this.TableFormatData == null)
                {
                    return System.Drawing.SystemFonts.DefaultFont;
                }

                return this.TableFormatData.Font;
            }

            set
            {
                if (this.ReportViewCommands == null)
                {
                    return;
                }

                this.ReportViewCommands.ChangeFont(value);
                this.UpdateFontControls(value);
            }
        }

        private void InitFontControls()
        {
            this.FillFontCombobox();
        }

        private void UpdateFontControls()
        {
            if (this.TableFormatData == null)
            {
                return;
            }

            if (this.TableFormatData.Table == null)
            {
                return;
            }

            this.UpdateFontControls(this.CurrentFont);
        }

        private void UpdateFontControls(System.Drawing.Font font)
        {
            this.m_UpdatingFontControls = true;
            try
            {
                this.toolStripExFont.Enabled = this.IsFormulaCustomizationAllowed;

                this.toolStripComboBoxFont.Text = font.Name;
                this.toolStripComboBoxFontSize.Text = font.Size.ToString(CultureInfo.CurrentCulture);
                this.toolStripButtonFontBold.Checked = font.Bold;
                this.toolStripButtonFontItalic.Checked = font.Italic;
                this.toolStripButtonFontUnderline.Checked = font.Underline;
            }
            finally
            {
                this.m_UpdatingFontControls = false;
            }
        }

        private void FillFontCombobox()
        {
            this.toolStripComboBoxFont.Items.Clear();

            var fonts = new System.Drawing.Text.InstalledFontCollection();
            foreach (var family in fonts.Families)
            {
                this.toolStripComboBoxFont.Items.Add(family.Name);
            }
        }

        private static System.Drawing.FontStyle GetAvailableFontStyle(string fontFamilyName, bool bold, bool italic, bool underline)
        {
            var family = new System.Drawing.FontFamily(fontFamilyName);

            System.Drawing.FontStyle defaultStyle;
            if (family.IsStyleAvailable(System.Drawing.FontStyle.Regular))
            {
                defaultStyle = System.Drawing.FontStyle.Regular;
            }
            else if (family.IsStyleAvailable(System.Drawing.FontStyle.Bold))
            {
                defaultStyle = System.Drawing.FontStyle.Bold;
            }
            else if (family.IsStyleAvailable(System.Drawing.FontStyle.Italic))
            {
                defaultStyle = System.Drawing.FontStyle.Italic;
            }
            else if (family.IsStyleAvailable(System.Drawing.FontStyle.Strikeout))
            {
                defaultStyle = System.Drawing.FontStyle.Strikeout;
            }
            else
            {
                defaultStyle = System.Drawing.FontStyle.Underline;
            }

            if (family.IsStyleAvailable(System.Drawing.FontStyle.Bold))
            {
                if (bold)
                {
                    defaultStyle |= System.Drawing.FontStyle.Bold;
                }
            }

            if (family.IsStyleAvailable(System.Drawing.FontStyle.Italic))
            {
                if (italic)
                {
                    defaultStyle |= System.Drawing.FontStyle.Italic;
                }
            }

            if (family.IsStyleAvailable(System.Drawing.FontStyle.Underline))
            {
                if (underline)
                {
                    defaultStyle |= System.Drawing.FontStyle.Underline;
                }
            }

            return defaultStyle;
        }

        private void ChangeFontName(string newFontName)
        {
            var currentFont = this.CurrentFont;
            var style = GetAvailableFontStyle(newFontName, currentFont.Bold, currentFont.Italic, currentFont.Underline);
            var font = new System.Drawing.Font(newFontName, currentFont.Size, style, currentFont.Unit, currentFont.GdiCharSet, currentFont.GdiVerticalFont);

            this.CurrentFont = font;
        }

        private void ChangeFontSize(string newFontSize)
        {
            this.ChangeFontSize(float.Parse(newFontSize, CultureInfo.CurrentCulture));
        }

        private void ChangeFontSize(float newFontSize)
        {
            var currentFont = this.CurrentFont;
            var style = GetAvailableFontStyle(currentFont.Name, currentFont.Bold, currentFont.Italic, currentFont.Underline);
            var font = new System.Drawing.Font(currentFont.Name, newFontSize, style, currentFont.Unit, currentFont.GdiCharSet, currentFont.GdiVerticalFont);

            this.CurrentFont = font;
        }

        private void ChangeFontStyle(bool bold, bool italic, bool underline)
        {
            var currentFont = this.CurrentFont;
            var style = GetAvailableFontStyle(currentFont.Name, bold, italic, underline);
            var font = new System.Drawing.Font(currentFont.Name, currentFont.Size, style, currentFont.Unit, currentFont.GdiCharSet, currentFont.GdiVerticalFont);

            this.CurrentFont = font;
        }

        private void toolStripComboBoxFont_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            if (this.m_UpdatingFontControls)
            {
                return;
            }

            try
            {
                var s = this.toolStripComboBoxFont.SelectedItem as string;

                if (s == null)
                {
                    return;
                }

                this.ChangeFontName(s);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripComboBoxFontSize_SelectedIndexChanged(System.Object sender, System.EventArgs e)
        {
            if (this.m_UpdatingFontControls)
            {
                return;
            }

            try
            {
                var s = this.toolStripComboBoxFontSize.SelectedItem as string;

                if (!String.IsNullOrEmpty(s))
                {
                    this.ChangeFontSize(this.toolStripComboBoxFontSize.Text);
                }
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripComboBoxFontSize_KeyDown(System.Object sender, System.Windows.Forms.KeyEventArgs e)
        {
            try
            {
                if (e.KeyCode == Keys.Return)
                {
                    var s = this.toolStripComboBoxFontSize.Text;

                    if (!String.IsNullOrEmpty(s))
                    {
                        this.ChangeFontSize(this.toolStripComboBoxFontSize.Text);
                    }
                }
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonFontLarger_Click(object sender, EventArgs e)
        {
            try
            {
                this.ChangeFontSize(this.CurrentFont.Size + 1);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonFontSmaller_Click(object sender, EventArgs e)
        {
            try
            {
                this.ChangeFontSize(this.CurrentFont.Size - 1);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonFontBold_Click(object sender, EventArgs e)
        {
            try
            {
                this.ChangeFontStyle(!this.toolStripButtonFontBold.Checked, this.toolStripButtonFontItalic.Checked, this.toolStripButtonFontUnderline.Checked);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonFontItalic_Click(object sender, EventArgs e)
        {
            try
            {
                this.ChangeFontStyle(this.toolStripButtonFontBold.Checked, !this.toolStripButtonFontItalic.Checked, this.toolStripButtonFontUnderline.Checked);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonFontUnderline_Click(object sender, EventArgs e)
        {
            try
            {
                this.ChangeFontStyle(this.toolStripButtonFontBold.Checked, this.toolStripButtonFontItalic.Checked, !this.toolStripButtonFontUnderline.Checked);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        #endregion Fonts

        #region Colors

        private void InitColorControls()
        {
            this.toolStripSplitButtonFillColor.ColorPicker.AutomaticColor = System.Drawing.Color.Empty;
            this.toolStripSplitButtonFillColor.ColorPicker.Picked += this.OnFillColorPicked;
            this.toolStripSplitButtonFillColor.Click += this.OnApplyFillColor;

            this.toolStripSplitButtonTextColor.ColorPicker.Picked += this.OnTextColorPicked;
            this.toolStripSplitButtonTextColor.Click += this.OnApplyTextColor;

            this.UpdateColorPalette();
        }

        private void UpdateColorPalette()
        {
            System.Drawing.Color[] colorPalette = null;

            if (this.TableFormatData != null)
            {
                colorPalette = this.TableFormatData.ColorPalette;
            }

            if (colorPalette != null)
            {
                this.toolStripSplitButtonFillColor.InitializeColorPalette(colorPalette);
                this.toolStripSplitButtonFillColor.DropDown.Refresh();

                this.toolStripSplitButtonTextColor.InitializeColorPalette(colorPalette);
                this.toolStripSplitButtonTextColor.DropDown.Refresh();
            }
        }

        private void SetTextColor(System.Drawing.Color color)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            this.ReportViewCommands.ChangeTextColor(color);
        }

        private void SetFillColor(System.Drawing.Color color)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            this.ReportViewCommands.ChangeFillColor(color);
        }

        private void OnTextColorPicked(object sender, ColorPickerUIAdv.ColorPickedEventArgs args)
        {
            DoExceptionSafe(() =>
            {
                SetTextColor(args.Color);
            });
        }

        private void OnFillColorPicked(object sender, ColorPickerUIAdv.ColorPickedEventArgs args)
        {
            DoExceptionSafe(() =>
            {
                SetFillColor(args.Color);
            });
        }

        private void OnApplyTextColor(object sender, EventArgs e)
        {
            DoExceptionSafe(() =>
            {
                SetTextColor(this.toolStripSplitButtonTextColor.Color);
            });
        }

        private void OnApplyFillColor(object sender, EventArgs e)
        {
            DoExceptionSafe(() =>
            {
                SetFillColor(this.toolStripSplitButtonFillColor.Color);
            });
        }

        private static void DoExceptionSafe(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        #endregion Colors

        #region NumberFormat

        private NumberFormatType CurrentNumberFormatType
        {
            get
            {
                if (this.TableFormatData == null)
                {
                    return NumberFormatType.General;
                }

                return this.TableFormatData.NumberFormatType;
            }

            set
            {
                if (this.ReportViewCommands == null)
                {
                    return;
                }

                this.ReportViewCommands.ChangeNumberFormat(value);
                this.UpdateNumberFormatControls();
            }
        }

        private string CurrentNumberFormat
        {
            get
            {
                if (this.TableFormatData == null)
                {
                    return String.Empty;
                }

                return this.TableFormatData.NumberFormat;
            }

            set
            {
                if (this.ReportViewCommands == null)
                {
                    return;
                }

                this.ReportViewCommands.ChangeNumberFormat(value);
                this.UpdateNumberFormatControls();
            }
        }

        private void UpdateNumberFormatControls()
        {
            if (this.TableFormatData == null)
            {
                return;
            }

            if (this.TableFormatData.Table == null)
            {
                return;
            }

            this.toolStripExNumber.Enabled = this.IsFormulaCustomizationAllowed;

            this.m_UpdatingNumberFormatControls = true;
            try
            {
                // Note: Number format type
                var format = this.CurrentNumberFormatType;
                var c = TypeDescriptor.GetConverter(typeof(NumberFormatType));
                var s = c.ConvertToString(format);
                this.toolStripComboBoxNumberFormat.SelectedItem = s;

                // Note: Percent
                this.toolStripButtonFormatPercent.Checked = format == NumberFormatType.Percent;

                // Note: Thousand separator
                this.toolStripButtonFormatThousands.Checked = this.TableFormatData.UseThousandsSeparator;
            }
            finally
            {
                this.m_UpdatingNumberFormatControls = false;
            }
        }

        private void FillNumberFormatList()
        {
            this.toolStripComboBoxNumberFormat.Items.Clear();

            var c = TypeDescriptor.GetConverter(typeof(NumberFormatType));
            var e = Enum.GetValues(typeof(NumberFormatType));
            foreach (NumberFormatType f in e)
            {
                if (f != NumberFormatType.Special)
                {
                    this.toolStripComboBoxNumberFormat.Items.Add(c.ConvertToString(f));
                }
            }
        }

        private void ChangeNumberFormat(string newFormat)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            this.ReportViewCommands.ChangeNumberFormat(newFormat);
            this.UpdateNumberFormatControls();
        }

        private void ChangeNumberFormat(NumberFormatType newFormat)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            this.ReportViewCommands.ChangeNumberFormat(newFormat);
            this.UpdateNumberFormatControls();
        }

        private bool ShowThousandsSeparator
        {
            get
            {
                if (this.TableFormatData == null)
                {
                    return false;
                }

                return this.ShowThousandsSeparator;
            }

            set
            {
                if (this.ReportViewCommands == null)
                {
                    return;
                }

                this.ReportViewCommands.ShowThousandsSeparator(value);
                this.UpdateNumberFormatControls();
            }
        }

        private void IncreaseDecimals()
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            this.ReportViewCommands.IncreaseDecimals();
        }

        private void DecreaseDecimals()
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            this.ReportViewCommands.DecreaseDecimals();
        }

        private void toolStripComboBoxNumberFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.m_UpdatingNumberFormatControls)
            {
                return;
            }

            try
            {
                var c = TypeDescriptor.GetConverter(typeof(NumberFormatType));

                var s = this.toolStripComboBoxNumberFormat.SelectedItem as string;

                if (String.IsNullOrEmpty(s))
                {
                    return;
                }

                var format = (NumberFormatType)(c.ConvertFromString(s));

                this.ChangeNumberFormat(format);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonFormatPercent_Click(object sender, EventArgs e)
        {
            try
            {
                if (this.toolStripButtonFormatPercent.Checked)
                {
                    this.ChangeNumberFormat(NumberFormatType.General);
                }
                else
                {
                    this.ChangeNumberFormat(NumberFormatType.Percent);
                }
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonFormatThousands_Click(object sender, EventArgs e)
        {
            try
            {
                this.ShowThousandsSeparator = !this.toolStripButtonFormatThousands.Checked;
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonIncreaseDecimals_Click(object sender, EventArgs e)
        {
            try
            {
                this.IncreaseDecimals();
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void toolStripButtonDecreaseDecimals_Click(object sender, EventArgs e)
        {
            try
            {
                this.DecreaseDecimals();
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        #endregion NumberFormat

        #region Dialog& Collapsed Button

        private bool OpenFormatDialogAndUpdateControls(FormatCellsDialogPages pages, FormatCellsDialogPages selectPage, string commandName, string inverseCommandName)
        {
            var dialogOk = this.OpenFormatDialog(pages, selectPage, commandName, inverseCommandName);
            if (dialogOk)
            {
                // Note: Fonts
                this.UpdateFontControls();

                // Note: Alignment
                this.UpdateAlignmentControls();

                // Note: Number format
                this.UpdateNumberFormatControls();
            }

            return dialogOk;
        }

        private void OnDialogBoxLauncherClicked(object sender, EventArgs e)
        {
            if (sender == this.toolStripExNumber)
            {
                this.OpenFormatDialogAndUpdateControls(
                    FormatCellsDialogPages.All,
                    FormatCellsDialogPages.NumberFormatting,
                    Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.COMMAND_NAME_CHANGE_NUMBER_FORMAT,
                    Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.COMMAND_NAME_RESTORE_NUMBER_FORMAT);
            }
            else if (sender == this.toolStripExFont)
            {
                this.OpenFormatDialogAndUpdateControls(
                    FormatCellsDialogPages.All,
                    FormatCellsDialogPages.Fonts,
                    Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.COMMAND_NAME_CHANGE_FONT,
                    Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.COMMAND_NAME_RESTORE_FONT);
            }
            else if (sender == this.toolStripExAlignment)
            {
                this.OpenFormatDialogAndUpdateControls(
                    FormatCellsDialogPages.All,
                    FormatCellsDialogPages.Alignment,
                    Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.COMMAND_NAME_CHANGE_ALIGNMENT,
                    Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.COMMAND_NAME_RESTORE_ALIGNMENT);
            }
        }

        #endregion Dialog Box Launcher & Collapsed Button

        #region Zoom Factor

        private void UpdateViewOptionsControls()
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            try
            {
                this.m_UpdatingViewOptionControls = true;

                var viewOptions = this.ReportViewCommands.CurrentViewOptions;
                if (viewOptions == null)
                {
                    this.m_ZoomPanel.Enabled = false;
                    this.toolStripExViewOptions.Enabled = false;
                }
                else
                {
                    this.m_ZoomPanel.Enabled = true;
                    this.toolStripExViewOptions.Enabled = true;
                    var currentZoomFactor = viewOptions.ViewScale;
                    this.m_BtZoomIn.Enabled = currentZoomFactor < 400;
                    this.m_BtZoom100.Enabled = currentZoomFactor != 100;
                    this.m_BtZoomOut.Enabled = currentZoomFactor > 10;

                    this.fixedRowsCheckBox.Checked = viewOptions.EnableFixedRows;
                    this.fixedRowsCheckBox.Enabled = viewOptions.NumberOfFixedRows != 0;
                    this.fixedColumnsCheckBox.Checked = viewOptions.EnableFixedColumns;
                    this.fixedColumnsCheckBox.Enabled = viewOptions.NumberOfFixedColumns != 0;
                    this.fixedColumnsNumericUpDown.NumericUpDown.Value = viewOptions.NumberOfFixedColumns;
                    this.fixedRowsNumericUpDown.NumericUpDown.Value = viewOptions.NumberOfFixedRows;

                    this.formulaBarCheckBox.Checked = viewOptions.DisplayFormulaBar;
                    this.gridlinesCheckBox.Checked = viewOptions.DisplayGridlines;
                    this.headingsCheckBox.Checked = viewOptions.DisplayHeadings;
                }
            }
            finally
            {
                this.m_UpdatingViewOptionControls = false;
            }
        }

        private void m_DropDownZoomFactor_DropDownOpening(object sender, EventArgs e)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            var viewOptions = this.ReportViewCommands.CurrentViewOptions;
            if (viewOptions != null)
            {
                var currentZoomFactor = viewOptions.ViewScale;
                foreach (var o in this.m_DropDownZoomFactor.DropDownItems)
                {
                    var item = o as ToolStripMenuItem;
                    if (item != null)
                    {
                        item.Checked = GetZoomFactorOfMenuItem(item) == currentZoomFactor;
                    }
                }
            }
        }

        private void OnViewButtonClicked(object sender, EventArgs e)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            var menuItem = sender as ToolStripMenuItem;
            if (menuItem != null)
            {
                if (menuItem.Tag != null)
                {
                    var v = GetZoomFactorOfMenuItem(menuItem);

                    this.ReportViewCommands.ChangeViewScaleAbsolute(v);
                }
            }
            else
            {
                if (sender == this.m_BtZoomIn)
                {
                    this.ReportViewCommands.ChangeViewScaleRelative(+5);
                }
                else if (sender == this.m_BtZoom100)
                {
                    this.ReportViewCommands.ChangeViewScaleAbsolute(100);
                }
                else if (sender == this.m_BtZoomOut)
                {
                    this.ReportViewCommands.ChangeViewScaleRelative(-5);
                }
            }
        }

        private void formulaBarCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.ExecutedViewOptionsCommand(r => r.ChangeDisplayFormulaBar(this.formulaBarCheckBox.Checked));
        }

        private void headingsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.ExecutedViewOptionsCommand(r => r.ChangeDisplayHeadings(this.headingsCheckBox.Checked));
        }

        private void gridlinesCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.ExecutedViewOptionsCommand(r => r.ChangeDisplayGridlines(this.gridlinesCheckBox.Checked));
        }

        private void fixedRowsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.ExecutedViewOptionsCommand(r => r.ChangeEnableFixedRows(this.fixedRowsCheckBox.Checked));
        }

        private void fixedColumnsCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.ExecutedViewOptionsCommand(r => r.ChangeEnableFixedColumns(this.fixedColumnsCheckBox.Checked));
        }

        private void FixedRows_ValueChanged(object sender, EventArgs e)
        {
            this.ExecutedViewOptionsCommand(r => r.ChangeNumberOfFixedRows((int) this.fixedRowsNumericUpDown.NumericUpDown.Value));
        }

        private void FixedColumns_ValueChanged(object sender, EventArgs e)
        {
            this.ExecutedViewOptionsCommand(r => r.ChangeNumberOfFixedColumns((int) this.fixedColumnsNumericUpDown.NumericUpDown.Value));
        }

        private void ExecutedViewOptionsCommand(Action<IReportViewCommands> action)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            if (!this.m_UpdatingViewOptionControls)
            {
                action.Invoke(this.ReportViewCommands);
            }
        }

        private static int GetZoomFactorOfMenuItem(ToolStripMenuItem menuItem)
        {
            var result = Convert.ToInt32(menuItem.Tag, CultureInfo.InvariantCulture);
            return result;
        }

        #endregion Zoom Factor

        #region Formula

        private void UpdateFormulaControls()
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            try
            {
                this.m_UpdatingFormulaControls = true;

                this.toolStripButtonShowFormulas.Checked = this.ReportViewCommands.CurrentShowFormulas;
            }
            finally
            {
                this.m_UpdatingFormulaControls = false;
            }
        }

        private void OnCheckFormulasDialogButtonClicked(object sender, EventArgs e)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            try
            {
                this.ReportViewCommands.ShowCheckFormulasDialog();
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void OnShowFormulasCheckedChanged(object sender, EventArgs e)
        {
            if (this.ReportViewCommands == null)
            {
                return;
            }

            if (this.m_UpdatingFormulaControls)
            {
                return;
            }

            try
            {
                this.ReportViewCommands.ChangeShowFormulas(this.toolStripButtonShowFormulas.Checked);
            }
            catch (Exception exception)
            {
                ChromeleonExceptionHandler.ReportError(exception);
            }
        }

        private void OnToolStripButtonCustomFormulasClick(object sender, EventArgs e)
        {
            var formulaSupportObject = this.ReportViewCommands.CurrentReportTable as Mivotor.Chromeleon.CommonControls.FormulaManager.IFormulaSupportObject;
            if (formulaSupportObject != null)
            {
                var reportObject = formulaSupportObject.CurrentReportContext;
                var manager = Common.ServiceLocator.GetService<ICustomFormulasManagerCreator>();
                manager.ShowDialog(reportObject, this.m_Environment);
            }
        }

        #endregion Formula

        #region Cleanup & Initialization

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }

                this.ReportViewCommands = null;
            }

            base.Dispose(disposing);
        }
        #endregion Cleanup & Initialization

        #region Initialization

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RibbonTemplate));
			Syncfusion.Windows.Forms.Tools.ToolStripGalleryItem toolStripGalleryItem1 = new Syncfusion.Windows.Forms.Tools.ToolStripGalleryItem();
			this.ribbonPanelMergeContainerReportVw = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
			this.toolStripExInsert = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.toolStripButtonInsertIntegrationTable = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonInsertSummaryTable = new System.Windows.Forms.ToolStripButton();
			this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripButtonAllTables = new System.Windows.Forms.ToolStripButton();
			this.toolStripExDelete = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.toolStripButtonRemoveReportTable = new System.Windows.Forms.ToolStripButton();
			this.toolStripExZoom = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.m_DropDownZoomFactor = new System.Windows.Forms.ToolStripDropDownButton();
			this.m_DropDownBtZoom25 = new System.Windows.Forms.ToolStripMenuItem();
			this.m_DropDownBtZoom50 = new System.Windows.Forms.ToolStripMenuItem();
			this.m_DropDownBtZoom75 = new System.Windows.Forms.ToolStripMenuItem();
			this.m_DropDownBtZoom100 = new System.Windows.Forms.ToolStripMenuItem();
			this.m_DropDownBtZoom125 = new System.Windows.Forms.ToolStripMenuItem();
			this.m_DropDownBtZoom150 = new System.Windows.Forms.ToolStripMenuItem();
			this.m_DropDownBtZoom175 = new System.Windows.Forms.ToolStripMenuItem();
			this.m_DropDownBtZoom200 = new System.Windows.Forms.ToolStripMenuItem();
			this.m_ZoomPanel = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.m_BtZoomIn = new System.Windows.Forms.ToolStripButton();
			this.m_BtZoom100 = new System.Windows.Forms.ToolStripButton();
			this.m_BtZoomOut = new System.Windows.Forms.ToolStripButton();
			this.toolStripExViewOptions = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.toolStripPanelItem15 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.formulaBarCheckBox = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
			this.headingsCheckBox = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
			this.gridlinesCheckBox = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
			this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripPanelItem16 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.fixedColumnsCheckBox = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
			this.fixedRowsCheckBox = new Syncfusion.Windows.Forms.Tools.ToolStripCheckBox();
			this.fixedColumnsNumericUpDown = new Mivotor.Common.Controls.ToolStripNumericUpDownExt();
			this.fixedRowsNumericUpDown = new Mivotor.Common.Controls.ToolStripNumericUpDownExt();
			this.toolStripExFormulas = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.toolStripPanelItem17 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.toolStripButtonShowFormulas = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonCheckForErrors = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonCustomFormulas = new System.Windows.Forms.ToolStripButton();
			this.toolStripExFont = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.toolStripComboBoxFont = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripComboBoxFontSize = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripPanelItem8 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.toolStripButtonFontLarger = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonFontSmaller = new System.Windows.Forms.ToolStripButton();
			this.toolStripPanelItem9 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.toolStripButtonFontBold = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonFontItalic = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonFontUnderline = new System.Windows.Forms.ToolStripButton();
			this.toolStripPanelItem10 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.toolStripSplitButtonChangeBorder = new System.Windows.Forms.ToolStripSplitButton();
			this.toolStripMenuItemBottomCellBorder = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemTopCellBorder = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemLeftCellBorder = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemRightCellBorder = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemNoCellBorders = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemAllCellBorders = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemOutsideCellBorders = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemThickBoxCellBorder = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemBottomDoubleCellBorder = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemThickBottomCellBorder = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemTopAndBottomCellBorder = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemTopAndThickBottomCellBorder = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuItemTopAndDoubleBottomCellBorder = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
			this.toolStripMenuItemMoreCellBorders = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripPanelItem11 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.toolStripSplitButtonTextColor = new Mivotor.Common.Controls.ToolStripSplitButtonColorPicker();
			this.toolStripPanelItem12 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.toolStripSplitButtonFillColor = new Mivotor.Common.Controls.ToolStripSplitButtonColorPicker();
			this.toolStripExAlignment = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.toolStripPanelItem1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.toolStripButtonAlignLeft = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonAlignCenter = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonAlignRight = new System.Windows.Forms.ToolStripButton();
			this.toolStripPanelItem2 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.toolStripButtonWordWrap = new System.Windows.Forms.ToolStripButton();
			this.toolStripPanelItem6 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.toolStripButtonAlignTop = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonAlignMiddle = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonAlignBottom = new System.Windows.Forms.ToolStripButton();
			this.toolStripPanelItem7 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.toolStripButtonDecreaseIntend = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonIncreaseIntend = new System.Windows.Forms.ToolStripButton();
			this.toolStripExNumber = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.toolStripComboBoxNumberFormat = new System.Windows.Forms.ToolStripComboBox();
			this.toolStripPanelItem13 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.toolStripButtonFormatPercent = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonFormatThousands = new System.Windows.Forms.ToolStripButton();
			this.toolStripPanelItem14 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.toolStripButtonIncreaseDecimals = new System.Windows.Forms.ToolStripButton();
			this.toolStripButtonDecreaseDecimals = new System.Windows.Forms.ToolStripButton();
			this.toolStripExAutoFormat = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.toolStripGalleryAutoFormat = new Syncfusion.Windows.Forms.Tools.ToolStripGallery();
			this.ribbonPanelMergeContainerFormat = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
			this.ribbonPanelMergeContainerReportVw.SuspendLayout();
			this.toolStripExInsert.SuspendLayout();
			this.toolStripExDelete.SuspendLayout();
			this.toolStripExZoom.SuspendLayout();
			this.toolStripExViewOptions.SuspendLayout();
			this.toolStripExFormulas.SuspendLayout();
			this.toolStripExFont.SuspendLayout();
			this.toolStripExAlignment.SuspendLayout();
			this.toolStripExNumber.SuspendLayout();
			this.toolStripExAutoFormat.SuspendLayout();
			this.ribbonPanelMergeContainerFormat.SuspendLayout();
			this.SuspendLayout();
			// 
			// ribbonPanelMergeContainerReportVw
			// 
			this.ribbonPanelMergeContainerReportVw.Controls.Add(this.toolStripExInsert);
			this.ribbonPanelMergeContainerReportVw.Controls.Add(this.toolStripExDelete);
			this.ribbonPanelMergeContainerReportVw.Controls.Add(this.toolStripExZoom);
			this.ribbonPanelMergeContainerReportVw.Controls.Add(this.toolStripExViewOptions);
			this.ribbonPanelMergeContainerReportVw.Controls.Add(this.toolStripExFormulas);
			resources.ApplyResources(this.ribbonPanelMergeContainerReportVw, "ribbonPanelMergeContainerReportVw");
			this.ribbonPanelMergeContainerReportVw.Name = "ribbonPanelMergeContainerReportVw";
			this.ribbonPanelMergeContainerReportVw.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
			this.ribbonPanelMergeContainerReportVw.ScrollPosition = 0;
			// 
			// toolStripExInsert
			// 
			this.toolStripExInsert.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
			resources.ApplyResources(this.toolStripExInsert, "toolStripExInsert");
			this.toolStripExInsert.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripExInsert.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripExInsert.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InsertTable_32x23;
			this.toolStripExInsert.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonInsertIntegrationTable,
            this.toolStripButtonInsertSummaryTable,
            this.toolStripSeparator4,
            this.toolStripButtonAllTables});
			this.toolStripExInsert.Name = "toolStripExInsert";
			this.toolStripExInsert.ShowItemToolTips = true;
			this.toolStripExInsert.ShowLauncher = false;
			// 
			// toolStripButtonInsertIntegrationTable
			// 
			this.toolStripButtonInsertIntegrationTable.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.integration;
			resources.ApplyResources(this.toolStripButtonInsertIntegrationTable, "toolStripButtonInsertIntegrationTable");
			this.toolStripButtonInsertIntegrationTable.Name = "toolStripButtonInsertIntegrationTable";
			this.toolStripButtonInsertIntegrationTable.Click += new System.EventHandler(this.toolStripButtonInsertIntegrationTable_Click);
			// 
			// toolStripButtonInsertSummaryTable
			// 
			this.toolStripButtonInsertSummaryTable.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.peak_summary;
			resources.ApplyResources(this.toolStripButtonInsertSummaryTable, "toolStripButtonInsertSummaryTable");
			this.toolStripButtonInsertSummaryTable.Name = "toolStripButtonInsertSummaryTable";
			this.toolStripButtonInsertSummaryTable.Click += new System.EventHandler(this.toolStripButtonInsertSummaryTable_Click);
			// 
			// toolStripSeparator4
			// 
			this.toolStripSeparator4.Name = "toolStripSeparator4";
			resources.ApplyResources(this.toolStripSeparator4, "toolStripSeparator4");
			// 
			// toolStripButtonAllTables
			// 
			this.toolStripButtonAllTables.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.ReportTablesAll_32x32;
			resources.ApplyResources(this.toolStripButtonAllTables, "toolStripButtonAllTables");
			this.toolStripButtonAllTables.Name = "toolStripButtonAllTables";
			this.toolStripButtonAllTables.Click += new System.EventHandler(this.toolStripButtonAllTables_Click);
			// 
			// toolStripExDelete
			// 
			this.toolStripExDelete.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
			resources.ApplyResources(this.toolStripExDelete, "toolStripExDelete");
			this.toolStripExDelete.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripExDelete.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripExDelete.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.DeleteTable_32x32;
			this.toolStripExDelete.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonRemoveReportTable});
			this.toolStripExDelete.Name = "toolStripExDelete";
			this.toolStripExDelete.ShowItemToolTips = true;
			this.toolStripExDelete.ShowLauncher = false;
			// 
			// toolStripButtonRemoveReportTable
			// 
			this.toolStripButtonRemoveReportTable.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.DeleteTable_32x32;
			resources.ApplyResources(this.toolStripButtonRemoveReportTable, "toolStripButtonRemoveReportTable");
			this.toolStripButtonRemoveReportTable.Name = "toolStripButtonRemoveReportTable";
			this.toolStripButtonRemoveReportTable.Padding = new System.Windows.Forms.Padding(4, 4, 0, 0);
			this.toolStripButtonRemoveReportTable.Click += new System.EventHandler(this.toolStripButtonRemoveReportTable_Click);
			// 
			// toolStripExZoom
			// 
			this.toolStripExZoom.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
			resources.ApplyResources(this.toolStripExZoom, "toolStripExZoom");
			this.toolStripExZoom.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripExZoom.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripExZoom.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Zoom_32x32;
			this.toolStripExZoom.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_DropDownZoomFactor,
            this.m_ZoomPanel});
			this.toolStripExZoom.Name = "toolStripExZoom";
			this.toolStripExZoom.ShowItemToolTips = true;
			this.toolStripExZoom.ShowLauncher = false;
			// 
			// m_DropDownZoomFactor
			// 
			this.m_DropDownZoomFactor.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_DropDownBtZoom25,
            this.m_DropDownBtZoom50,
            this.m_DropDownBtZoom75,
            this.m_DropDownBtZoom100,
            this.m_DropDownBtZoom125,
            this.m_DropDownBtZoom150,
            this.m_DropDownBtZoom175,
            this.m_DropDownBtZoom200});
			this.m_DropDownZoomFactor.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Zoom_32x32;
			resources.ApplyResources(this.m_DropDownZoomFactor, "m_DropDownZoomFactor");
			this.m_DropDownZoomFactor.Margin = new System.Windows.Forms.Padding(5, 1, 0, 2);
			this.m_DropDownZoomFactor.Name = "m_DropDownZoomFactor";
			this.m_DropDownZoomFactor.DropDownOpening += new System.EventHandler(this.m_DropDownZoomFactor_DropDownOpening);
			// 
			// m_DropDownBtZoom25
			// 
			this.m_DropDownBtZoom25.Name = "m_DropDownBtZoom25";
			resources.ApplyResources(this.m_DropDownBtZoom25, "m_DropDownBtZoom25");
			this.m_DropDownBtZoom25.Tag = "25";
			this.m_DropDownBtZoom25.Click += new System.EventHandler(this.OnViewButtonClicked);
			// 
			// m_DropDownBtZoom50
			// 
			this.m_DropDownBtZoom50.Name = "m_DropDownBtZoom50";
			resources.ApplyResources(this.m_DropDownBtZoom50, "m_DropDownBtZoom50");
			this.m_DropDownBtZoom50.Tag = "50";
			this.m_DropDownBtZoom50.Click += new System.EventHandler(this.OnViewButtonClicked);
			// 
			// m_DropDownBtZoom75
			// 
			this.m_DropDownBtZoom75.Name = "m_DropDownBtZoom75";
			resources.ApplyResources(this.m_DropDownBtZoom75, "m_DropDownBtZoom75");
			this.m_DropDownBtZoom75.Tag = "75";
			this.m_DropDownBtZoom75.Click += new System.EventHandler(this.OnViewButtonClicked);
			// 
			// m_DropDownBtZoom100
			// 
			resources.ApplyResources(this.m_DropDownBtZoom100, "m_DropDownBtZoom100");
			this.m_DropDownBtZoom100.Name = "m_DropDownBtZoom100";
			this.m_DropDownBtZoom100.Tag = "100";
			this.m_DropDownBtZoom100.Click += new System.EventHandler(this.OnViewButtonClicked);
			// 
			// m_DropDownBtZoom125
			// 
			this.m_DropDownBtZoom125.Name = "m_DropDownBtZoom125";
			resources.ApplyResources(this.m_DropDownBtZoom125, "m_DropDownBtZoom125");
			this.m_DropDownBtZoom125.Tag = "125";
			this.m_DropDownBtZoom125.Click += new System.EventHandler(this.OnViewButtonClicked);
			// 
			// m_DropDownBtZoom150
			// 
			this.m_DropDownBtZoom150.Name = "m_DropDownBtZoom150";
			resources.ApplyResources(this.m_DropDownBtZoom150, "m_DropDownBtZoom150");
			this.m_DropDownBtZoom150.Tag = "150";
			this.m_DropDownBtZoom150.Click += new System.EventHandler(this.OnViewButtonClicked);
			// 
			// m_DropDownBtZoom175
			// 
			this.m_DropDownBtZoom175.Name = "m_DropDownBtZoom175";
			resources.ApplyResources(this.m_DropDownBtZoom175, "m_DropDownBtZoom175");
			this.m_DropDownBtZoom175.Tag = "175";
			this.m_DropDownBtZoom175.Click += new System.EventHandler(this.OnViewButtonClicked);
			// 
			// m_DropDownBtZoom200
			// 
			this.m_DropDownBtZoom200.Name = "m_DropDownBtZoom200";
			resources.ApplyResources(this.m_DropDownBtZoom200, "m_DropDownBtZoom200");
			this.m_DropDownBtZoom200.Tag = "200";
			this.m_DropDownBtZoom200.Click += new System.EventHandler(this.OnViewButtonClicked);
			// 
			// m_ZoomPanel
			// 
			this.m_ZoomPanel.CausesValidation = false;
			this.m_ZoomPanel.ForeColor = System.Drawing.Color.MidnightBlue;
			this.m_ZoomPanel.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_BtZoomIn,
            this.m_BtZoom100,
            this.m_BtZoomOut});
			this.m_ZoomPanel.Name = "m_ZoomPanel";
			this.m_ZoomPanel.ShowItemToolTips = true;
			resources.ApplyResources(this.m_ZoomPanel, "m_ZoomPanel");
			this.m_ZoomPanel.Transparent = true;
			// 
			// m_BtZoomIn
			// 
			this.m_BtZoomIn.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.ZoomIn_16x16;
			resources.ApplyResources(this.m_BtZoomIn, "m_BtZoomIn");
			this.m_BtZoomIn.Name = "m_BtZoomIn";
			this.m_BtZoomIn.Click += new System.EventHandler(this.OnViewButtonClicked);
			// 
			// m_BtZoom100
			// 
			this.m_BtZoom100.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Zoom100_16x16;
			resources.ApplyResources(this.m_BtZoom100, "m_BtZoom100");
			this.m_BtZoom100.Name = "m_BtZoom100";
			this.m_BtZoom100.Click += new System.EventHandler(this.OnViewButtonClicked);
			// 
			// m_BtZoomOut
			// 
			this.m_BtZoomOut.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.ZoomOut_16x16;
			resources.ApplyResources(this.m_BtZoomOut, "m_BtZoomOut");
			this.m_BtZoomOut.Name = "m_BtZoomOut";
			this.m_BtZoomOut.Click += new System.EventHandler(this.OnViewButtonClicked);
			// 
			// toolStripExViewOptions
			// 
			this.toolStripExViewOptions.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
			resources.ApplyResources(this.toolStripExViewOptions, "toolStripExViewOptions");
			this.toolStripExViewOptions.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripExViewOptions.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripExViewOptions.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Sheet_32x32;
			this.toolStripExViewOptions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem15,
            this.toolStripSeparator5,
            this.toolStripPanelItem16});
			this.toolStripExViewOptions.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.toolStripExViewOptions.Name = "toolStripExViewOptions";
			this.toolStripExViewOptions.ShowItemToolTips = true;
			this.toolStripExViewOptions.ShowLauncher = false;
			// 
			// toolStripPanelItem15
			// 
			this.toolStripPanelItem15.CausesValidation = false;
			this.toolStripPanelItem15.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem15.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.formulaBarCheckBox,
            this.headingsCheckBox,
            this.gridlinesCheckBox});
			this.toolStripPanelItem15.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.toolStripPanelItem15.Name = "toolStripPanelItem15";
			this.toolStripPanelItem15.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem15, "toolStripPanelItem15");
			this.toolStripPanelItem15.Transparent = true;
			// 
			// formulaBarCheckBox
			// 
			this.formulaBarCheckBox.Name = "formulaBarCheckBox";
			resources.ApplyResources(this.formulaBarCheckBox, "formulaBarCheckBox");
			this.formulaBarCheckBox.CheckedChanged += new System.EventHandler(this.formulaBarCheckBox_CheckedChanged);
			// 
			// headingsCheckBox
			// 
			this.headingsCheckBox.Name = "headingsCheckBox";
			resources.ApplyResources(this.headingsCheckBox, "headingsCheckBox");
			this.headingsCheckBox.CheckedChanged += new System.EventHandler(this.headingsCheckBox_CheckedChanged);
			// 
			// gridlinesCheckBox
			// 
			this.gridlinesCheckBox.Name = "gridlinesCheckBox";
			resources.ApplyResources(this.gridlinesCheckBox, "gridlinesCheckBox");
			this.gridlinesCheckBox.CheckedChanged += new System.EventHandler(this.gridlinesCheckBox_CheckedChanged);
			// 
			// toolStripSeparator5
			// 
			this.toolStripSeparator5.Name = "toolStripSeparator5";
			resources.ApplyResources(this.toolStripSeparator5, "toolStripSeparator5");
			// 
			// toolStripPanelItem16
			// 
			this.toolStripPanelItem16.CausesValidation = false;
			this.toolStripPanelItem16.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem16.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fixedColumnsCheckBox,
            this.fixedRowsCheckBox,
            this.fixedColumnsNumericUpDown,
            this.fixedRowsNumericUpDown});
			this.toolStripPanelItem16.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
			this.toolStripPanelItem16.Name = "toolStripPanelItem16";
			this.toolStripPanelItem16.RowCount = 2;
			this.toolStripPanelItem16.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem16, "toolStripPanelItem16");
			this.toolStripPanelItem16.Transparent = true;
			// 
			// fixedColumnsCheckBox
			// 
			this.fixedColumnsCheckBox.Name = "fixedColumnsCheckBox";
			resources.ApplyResources(this.fixedColumnsCheckBox, "fixedColumnsCheckBox");
			this.fixedColumnsCheckBox.CheckedChanged += new System.EventHandler(this.fixedColumnsCheckBox_CheckedChanged);
			// 
			// fixedRowsCheckBox
			// 
			this.fixedRowsCheckBox.Name = "fixedRowsCheckBox";
			resources.ApplyResources(this.fixedRowsCheckBox, "fixedRowsCheckBox");
			this.fixedRowsCheckBox.CheckedChanged += new System.EventHandler(this.fixedRowsCheckBox_CheckedChanged);
			// 
			// fixedColumnsNumericUpDown
			// 
			this.fixedColumnsNumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (234)))), ((int) (((byte) (242)))), ((int) (((byte) (251)))));
			this.fixedColumnsNumericUpDown.Margin = new System.Windows.Forms.Padding(0);
			this.fixedColumnsNumericUpDown.Name = "fixedColumnsNumericUpDown";
			resources.ApplyResources(this.fixedColumnsNumericUpDown, "fixedColumnsNumericUpDown");
			// 
			// fixedRowsNumericUpDown
			// 
			this.fixedRowsNumericUpDown.BackColor = System.Drawing.Color.FromArgb(((int) (((byte) (234)))), ((int) (((byte) (242)))), ((int) (((byte) (251)))));
			this.fixedRowsNumericUpDown.Name = "fixedRowsNumericUpDown";
			resources.ApplyResources(this.fixedRowsNumericUpDown, "fixedRowsNumericUpDown");
			// 
			// toolStripExFormulas
			// 
			this.toolStripExFormulas.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
			resources.ApplyResources(this.toolStripExFormulas, "toolStripExFormulas");
			this.toolStripExFormulas.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripExFormulas.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripExFormulas.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Check_16x16;
			this.toolStripExFormulas.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem17});
			this.toolStripExFormulas.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
			this.toolStripExFormulas.Name = "toolStripExFormulas";
			this.toolStripExFormulas.ShowCaption = true;
			this.toolStripExFormulas.ShowLauncher = false;
			// 
			// toolStripPanelItem17
			// 
			this.toolStripPanelItem17.CausesValidation = false;
			this.toolStripPanelItem17.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem17.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonShowFormulas,
            this.toolStripButtonCheckForErrors,
            this.toolStripButtonCustomFormulas});
			this.toolStripPanelItem17.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.VerticalStackWithOverflow;
			this.toolStripPanelItem17.Name = "toolStripPanelItem17";
			resources.ApplyResources(this.toolStripPanelItem17, "toolStripPanelItem17");
			this.toolStripPanelItem17.Transparent = true;
			// 
			// toolStripButtonShowFormulas
			// 
			this.toolStripButtonShowFormulas.CheckOnClick = true;
			this.toolStripButtonShowFormulas.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.ShowFormulas_16x16;
			resources.ApplyResources(this.toolStripButtonShowFormulas, "toolStripButtonShowFormulas");
			this.toolStripButtonShowFormulas.Name = "toolStripButtonShowFormulas";
			this.toolStripButtonShowFormulas.CheckedChanged += new System.EventHandler(this.OnShowFormulasCheckedChanged);
			// 
			// toolStripButtonCheckForErrors
			// 
			this.toolStripButtonCheckForErrors.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Check_16x16;
			resources.ApplyResources(this.toolStripButtonCheckForErrors, "toolStripButtonCheckForErrors");
			this.toolStripButtonCheckForErrors.Name = "toolStripButtonCheckForErrors";
			this.toolStripButtonCheckForErrors.Click += new System.EventHandler(this.OnCheckFormulasDialogButtonClicked);
			// 
			// toolStripButtonCustomFormulas
			// 
			this.toolStripButtonCustomFormulas.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Custom_Formulas_Manager_16x16;
			resources.ApplyResources(this.toolStripButtonCustomFormulas, "toolStripButtonCustomFormulas");
			this.toolStripButtonCustomFormulas.Name = "toolStripButtonCustomFormulas";
			this.toolStripButtonCustomFormulas.Click += new System.EventHandler(this.OnToolStripButtonCustomFormulasClick);
			// 
			// toolStripExFont
			// 
			resources.ApplyResources(this.toolStripExFont, "toolStripExFont");
			this.toolStripExFont.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
			this.toolStripExFont.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripExFont.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripExFont.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Font_16x16;
			this.toolStripExFont.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBoxFont,
            this.toolStripComboBoxFontSize,
            this.toolStripPanelItem8,
            this.toolStripPanelItem9,
            this.toolStripPanelItem10,
            this.toolStripPanelItem11,
            this.toolStripPanelItem12});
			this.toolStripExFont.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.toolStripExFont.Name = "toolStripExFont";
			this.toolStripExFont.ShowItemToolTips = true;
			this.toolStripExFont.LauncherClick += new System.EventHandler(this.OnDialogBoxLauncherClicked);
			// 
			// toolStripComboBoxFont
			// 
			this.toolStripComboBoxFont.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.toolStripComboBoxFont.Name = "toolStripComboBoxFont";
			resources.ApplyResources(this.toolStripComboBoxFont, "toolStripComboBoxFont");
			this.toolStripComboBoxFont.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxFont_SelectedIndexChanged);
			// 
			// toolStripComboBoxFontSize
			// 
			resources.ApplyResources(this.toolStripComboBoxFontSize, "toolStripComboBoxFontSize");
			this.toolStripComboBoxFontSize.DropDownWidth = 75;
			this.toolStripComboBoxFontSize.Items.AddRange(new object[] {
            resources.GetString("toolStripComboBoxFontSize.Items"),
            resources.GetString("toolStripComboBoxFontSize.Items1"),
            resources.GetString("toolStripComboBoxFontSize.Items2"),
            resources.GetString("toolStripComboBoxFontSize.Items3"),
            resources.GetString("toolStripComboBoxFontSize.Items4"),
            resources.GetString("toolStripComboBoxFontSize.Items5"),
            resources.GetString("toolStripComboBoxFontSize.Items6"),
            resources.GetString("toolStripComboBoxFontSize.Items7"),
            resources.GetString("toolStripComboBoxFontSize.Items8"),
            resources.GetString("toolStripComboBoxFontSize.Items9"),
            resources.GetString("toolStripComboBoxFontSize.Items10"),
            resources.GetString("toolStripComboBoxFontSize.Items11"),
            resources.GetString("toolStripComboBoxFontSize.Items12"),
            resources.GetString("toolStripComboBoxFontSize.Items13"),
            resources.GetString("toolStripComboBoxFontSize.Items14")});
			this.toolStripComboBoxFontSize.Name = "toolStripComboBoxFontSize";
			this.toolStripComboBoxFontSize.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
			this.toolStripComboBoxFontSize.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxFontSize_SelectedIndexChanged);
			this.toolStripComboBoxFontSize.KeyDown += new System.Windows.Forms.KeyEventHandler(this.toolStripComboBoxFontSize_KeyDown);
			// 
			// toolStripPanelItem8
			// 
			this.toolStripPanelItem8.CausesValidation = false;
			this.toolStripPanelItem8.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem8.GroupedButtons = true;
			this.toolStripPanelItem8.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonFontLarger,
            this.toolStripButtonFontSmaller});
			this.toolStripPanelItem8.Name = "toolStripPanelItem8";
			this.toolStripPanelItem8.Padding = new System.Windows.Forms.Padding(2, 1, 2, 0);
			this.toolStripPanelItem8.RowCount = 1;
			this.toolStripPanelItem8.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem8, "toolStripPanelItem8");
			this.toolStripPanelItem8.Transparent = true;
			// 
			// toolStripButtonFontLarger
			// 
			this.toolStripButtonFontLarger.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonFontLarger.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.IncreaseFontSize_16x16;
			resources.ApplyResources(this.toolStripButtonFontLarger, "toolStripButtonFontLarger");
			this.toolStripButtonFontLarger.Name = "toolStripButtonFontLarger";
			this.toolStripButtonFontLarger.Click += new System.EventHandler(this.toolStripButtonFontLarger_Click);
			// 
			// toolStripButtonFontSmaller
			// 
			this.toolStripButtonFontSmaller.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonFontSmaller.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.DecreaseFontSize_16x16;
			resources.ApplyResources(this.toolStripButtonFontSmaller, "toolStripButtonFontSmaller");
			this.toolStripButtonFontSmaller.Name = "toolStripButtonFontSmaller";
			this.toolStripButtonFontSmaller.Click += new System.EventHandler(this.toolStripButtonFontSmaller_Click);
			// 
			// toolStripPanelItem9
			// 
			this.toolStripPanelItem9.CausesValidation = false;
			this.toolStripPanelItem9.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem9.GroupedButtons = true;
			this.toolStripPanelItem9.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonFontBold,
            this.toolStripButtonFontItalic,
            this.toolStripButtonFontUnderline});
			this.toolStripPanelItem9.Name = "toolStripPanelItem9";
			this.toolStripPanelItem9.Padding = new System.Windows.Forms.Padding(2, 1, 2, 0);
			this.toolStripPanelItem9.RowCount = 1;
			this.toolStripPanelItem9.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem9, "toolStripPanelItem9");
			this.toolStripPanelItem9.Transparent = true;
			// 
			// toolStripButtonFontBold
			// 
			this.toolStripButtonFontBold.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonFontBold.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.FontBold_16x16;
			resources.ApplyResources(this.toolStripButtonFontBold, "toolStripButtonFontBold");
			this.toolStripButtonFontBold.Name = "toolStripButtonFontBold";
			this.toolStripButtonFontBold.Click += new System.EventHandler(this.toolStripButtonFontBold_Click);
			// 
			// toolStripButtonFontItalic
			// 
			this.toolStripButtonFontItalic.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonFontItalic.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.FontItalic_16x16;
			resources.ApplyResources(this.toolStripButtonFontItalic, "toolStripButtonFontItalic");
			this.toolStripButtonFontItalic.Name = "toolStripButtonFontItalic";
			this.toolStripButtonFontItalic.Click += new System.EventHandler(this.toolStripButtonFontItalic_Click);
			// 
			// toolStripButtonFontUnderline
			// 
			this.toolStripButtonFontUnderline.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonFontUnderline.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.FontUnderline_16x16;
			resources.ApplyResources(this.toolStripButtonFontUnderline, "toolStripButtonFontUnderline");
			this.toolStripButtonFontUnderline.Name = "toolStripButtonFontUnderline";
			this.toolStripButtonFontUnderline.Click += new System.EventHandler(this.toolStripButtonFontUnderline_Click);
			// 
			// toolStripPanelItem10
			// 
			this.toolStripPanelItem10.CausesValidation = false;
			this.toolStripPanelItem10.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem10.GroupedButtons = true;
			this.toolStripPanelItem10.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSplitButtonChangeBorder});
			this.toolStripPanelItem10.Name = "toolStripPanelItem10";
			this.toolStripPanelItem10.Padding = new System.Windows.Forms.Padding(2, 0, 2, 2);
			this.toolStripPanelItem10.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem10, "toolStripPanelItem10");
			this.toolStripPanelItem10.Transparent = true;
			// 
			// toolStripSplitButtonChangeBorder
			// 
			this.toolStripSplitButtonChangeBorder.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripSplitButtonChangeBorder.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItemBottomCellBorder,
            this.toolStripMenuItemTopCellBorder,
            this.toolStripMenuItemLeftCellBorder,
            this.toolStripMenuItemRightCellBorder,
            this.toolStripSeparator1,
            this.toolStripMenuItemNoCellBorders,
            this.toolStripMenuItemAllCellBorders,
            this.toolStripMenuItemOutsideCellBorders,
            this.toolStripMenuItemThickBoxCellBorder,
            this.toolStripSeparator2,
            this.toolStripMenuItemBottomDoubleCellBorder,
            this.toolStripMenuItemThickBottomCellBorder,
            this.toolStripMenuItemTopAndBottomCellBorder,
            this.toolStripMenuItemTopAndThickBottomCellBorder,
            this.toolStripMenuItemTopAndDoubleBottomCellBorder,
            this.toolStripSeparator3,
            this.toolStripMenuItemMoreCellBorders});
			this.toolStripSplitButtonChangeBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsBorderAll_16x16;
			resources.ApplyResources(this.toolStripSplitButtonChangeBorder, "toolStripSplitButtonChangeBorder");
			this.toolStripSplitButtonChangeBorder.Name = "toolStripSplitButtonChangeBorder";
			// 
			// toolStripMenuItemBottomCellBorder
			// 
			this.toolStripMenuItemBottomCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsBorderBottom_16x16;
			resources.ApplyResources(this.toolStripMenuItemBottomCellBorder, "toolStripMenuItemBottomCellBorder");
			this.toolStripMenuItemBottomCellBorder.Name = "toolStripMenuItemBottomCellBorder";
			this.toolStripMenuItemBottomCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
			// 
			// toolStripMenuItemTopCellBorder
			// 
			this.toolStripMenuItemTopCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsBorderTop_16x16;
			resources.ApplyResources(this.toolStripMenuItemTopCellBorder, "toolStripMenuItemTopCellBorder");
			this.toolStripMenuItemTopCellBorder.Name = "toolStripMenuItemTopCellBorder";
			this.toolStripMenuItemTopCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
			// 
			// toolStripMenuItemLeftCellBorder
			// 
			this.toolStripMenuItemLeftCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsBorderLeft_16x16;
			resources.ApplyResources(this.toolStripMenuItemLeftCellBorder, "toolStripMenuItemLeftCellBorder");
			this.toolStripMenuItemLeftCellBorder.Name = "toolStripMenuItemLeftCellBorder";
			this.toolStripMenuItemLeftCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
			// 
			// toolStripMenuItemRightCellBorder
			// 
			this.toolStripMenuItemRightCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsBorderRight_16x16;
			resources.ApplyResources(this.toolStripMenuItemRightCellBorder, "toolStripMenuItemRightCellBorder");
			this.toolStripMenuItemRightCellBorder.Name = "toolStripMenuItemRightCellBorder";
			this.toolStripMenuItemRightCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
			// 
			// toolStripSeparator1
			// 
			this.toolStripSeparator1.Name = "toolStripSeparator1";
			resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
			// 
			// toolStripMenuItemNoCellBorders
			// 
			this.toolStripMenuItemNoCellBorders.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsNoBorder_16x16;
			resources.ApplyResources(this.toolStripMenuItemNoCellBorders, "toolStripMenuItemNoCellBorders");
			this.toolStripMenuItemNoCellBorders.Name = "toolStripMenuItemNoCellBorders";
			this.toolStripMenuItemNoCellBorders.Click += new System.EventHandler(this.OnCellBorderItemClick);
			// 
			// toolStripMenuItemAllCellBorders
			// 
			this.toolStripMenuItemAllCellBorders.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsBorderAll_16x16;
			resources.ApplyResources(this.toolStripMenuItemAllCellBorders, "toolStripMenuItemAllCellBorders");
			this.toolStripMenuItemAllCellBorders.Name = "toolStripMenuItemAllCellBorders";
			this.toolStripMenuItemAllCellBorders.Click += new System.EventHandler(this.OnCellBorderItemClick);
			// 
			// toolStripMenuItemOutsideCellBorders
			// 
			this.toolStripMenuItemOutsideCellBorders.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsBorderOutside_16x16;
			resources.ApplyResources(this.toolStripMenuItemOutsideCellBorders, "toolStripMenuItemOutsideCellBorders");
			this.toolStripMenuItemOutsideCellBorders.Name = "toolStripMenuItemOutsideCellBorders";
			this.toolStripMenuItemOutsideCellBorders.Click += new System.EventHandler(this.OnCellBorderItemClick);
			// 
			// toolStripMenuItemThickBoxCellBorder
			// 
			this.toolStripMenuItemThickBoxCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsBorderThickBox_16x16;
			resources.ApplyResources(this.toolStripMenuItemThickBoxCellBorder, "toolStripMenuItemThickBoxCellBorder");
			this.toolStripMenuItemThickBoxCellBorder.Name = "toolStripMenuItemThickBoxCellBorder";
			this.toolStripMenuItemThickBoxCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// toolStripMenuItemBottomDoubleCellBorder
			// 
			this.toolStripMenuItemBottomDoubleCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsBorderBottomDouble_16x16;
			resources.ApplyResources(this.toolStripMenuItemBottomDoubleCellBorder, "toolStripMenuItemBottomDoubleCellBorder");
			this.toolStripMenuItemBottomDoubleCellBorder.Name = "toolStripMenuItemBottomDoubleCellBorder";
			this.toolStripMenuItemBottomDoubleCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
			// 
			// toolStripMenuItemThickBottomCellBorder
			// 
			this.toolStripMenuItemThickBottomCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsBorderBottomThick_16x16;
			resources.ApplyResources(this.toolStripMenuItemThickBottomCellBorder, "toolStripMenuItemThickBottomCellBorder");
			this.toolStripMenuItemThickBottomCellBorder.Name = "toolStripMenuItemThickBottomCellBorder";
			this.toolStripMenuItemThickBottomCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
			// 
			// toolStripMenuItemTopAndBottomCellBorder
			// 
			this.toolStripMenuItemTopAndBottomCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsBorderTopBottom_16x16;
			resources.ApplyResources(this.toolStripMenuItemTopAndBottomCellBorder, "toolStripMenuItemTopAndBottomCellBorder");
			this.toolStripMenuItemTopAndBottomCellBorder.Name = "toolStripMenuItemTopAndBottomCellBorder";
			this.toolStripMenuItemTopAndBottomCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
			// 
			// toolStripMenuItemTopAndThickBottomCellBorder
			// 
			this.toolStripMenuItemTopAndThickBottomCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsBorderTopBottomThick_16x16;
			resources.ApplyResources(this.toolStripMenuItemTopAndThickBottomCellBorder, "toolStripMenuItemTopAndThickBottomCellBorder");
			this.toolStripMenuItemTopAndThickBottomCellBorder.Name = "toolStripMenuItemTopAndThickBottomCellBorder";
			this.toolStripMenuItemTopAndThickBottomCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
			// 
			// toolStripMenuItemTopAndDoubleBottomCellBorder
			// 
			this.toolStripMenuItemTopAndDoubleBottomCellBorder.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsBorderTopBottomDouble_16x16;
			resources.ApplyResources(this.toolStripMenuItemTopAndDoubleBottomCellBorder, "toolStripMenuItemTopAndDoubleBottomCellBorder");
			this.toolStripMenuItemTopAndDoubleBottomCellBorder.Name = "toolStripMenuItemTopAndDoubleBottomCellBorder";
			this.toolStripMenuItemTopAndDoubleBottomCellBorder.Click += new System.EventHandler(this.OnCellBorderItemClick);
			// 
			// toolStripSeparator3
			// 
			this.toolStripSeparator3.Name = "toolStripSeparator3";
			resources.ApplyResources(this.toolStripSeparator3, "toolStripSeparator3");
			// 
			// toolStripMenuItemMoreCellBorders
			// 
			this.toolStripMenuItemMoreCellBorders.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CellsMoreBorders_16x16;
			resources.ApplyResources(this.toolStripMenuItemMoreCellBorders, "toolStripMenuItemMoreCellBorders");
			this.toolStripMenuItemMoreCellBorders.Name = "toolStripMenuItemMoreCellBorders";
			this.toolStripMenuItemMoreCellBorders.Click += new System.EventHandler(this.OnCellBorderItemClick);
			// 
			// toolStripPanelItem11
			// 
			this.toolStripPanelItem11.CausesValidation = false;
			this.toolStripPanelItem11.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem11.GroupedButtons = true;
			this.toolStripPanelItem11.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSplitButtonTextColor});
			this.toolStripPanelItem11.Name = "toolStripPanelItem11";
			this.toolStripPanelItem11.Padding = new System.Windows.Forms.Padding(2, 0, 2, 2);
			this.toolStripPanelItem11.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem11, "toolStripPanelItem11");
			this.toolStripPanelItem11.Transparent = true;
			// 
			// toolStripSplitButtonTextColor
			// 
			this.toolStripSplitButtonTextColor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripSplitButtonTextColor.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Fontcolor_16x16;
			this.toolStripSplitButtonTextColor.Name = "toolStripSplitButtonTextColor";
			resources.ApplyResources(this.toolStripSplitButtonTextColor, "toolStripSplitButtonTextColor");
			// 
			// toolStripPanelItem12
			// 
			this.toolStripPanelItem12.CausesValidation = false;
			this.toolStripPanelItem12.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem12.GroupedButtons = true;
			this.toolStripPanelItem12.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripSplitButtonFillColor});
			this.toolStripPanelItem12.Name = "toolStripPanelItem12";
			this.toolStripPanelItem12.Padding = new System.Windows.Forms.Padding(2, 0, 2, 2);
			this.toolStripPanelItem12.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem12, "toolStripPanelItem12");
			this.toolStripPanelItem12.Transparent = true;
			// 
			// toolStripSplitButtonFillColor
			// 
			this.toolStripSplitButtonFillColor.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripSplitButtonFillColor.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Backcolor_16x16;
			this.toolStripSplitButtonFillColor.Name = "toolStripSplitButtonFillColor";
			resources.ApplyResources(this.toolStripSplitButtonFillColor, "toolStripSplitButtonFillColor");
			// 
			// toolStripExAlignment
			// 
			resources.ApplyResources(this.toolStripExAlignment, "toolStripExAlignment");
			this.toolStripExAlignment.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
			this.toolStripExAlignment.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripExAlignment.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripExAlignment.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.AlignmentCenter_16x16;
			this.toolStripExAlignment.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripPanelItem1,
            this.toolStripPanelItem2,
            this.toolStripPanelItem6,
            this.toolStripPanelItem7});
			this.toolStripExAlignment.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.toolStripExAlignment.Name = "toolStripExAlignment";
			this.toolStripExAlignment.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
			this.toolStripExAlignment.ShowItemToolTips = true;
			this.toolStripExAlignment.ShowLauncher = true;
			this.toolStripExAlignment.LauncherClick += new System.EventHandler(this.OnDialogBoxLauncherClicked);
			// 
			// toolStripPanelItem1
			// 
			this.toolStripPanelItem1.CausesValidation = false;
			this.toolStripPanelItem1.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem1.GroupedButtons = true;
			this.toolStripPanelItem1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonAlignLeft,
            this.toolStripButtonAlignCenter,
            this.toolStripButtonAlignRight});
			this.toolStripPanelItem1.Name = "toolStripPanelItem1";
			this.toolStripPanelItem1.RowCount = 1;
			this.toolStripPanelItem1.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem1, "toolStripPanelItem1");
			this.toolStripPanelItem1.Transparent = true;
			// 
			// toolStripButtonAlignLeft
			// 
			this.toolStripButtonAlignLeft.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAlignLeft.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.AlignmentLeft_16x16;
			resources.ApplyResources(this.toolStripButtonAlignLeft, "toolStripButtonAlignLeft");
			this.toolStripButtonAlignLeft.Name = "toolStripButtonAlignLeft";
			this.toolStripButtonAlignLeft.Click += new System.EventHandler(this.toolStripButtonAlignLeft_Click);
			// 
			// toolStripButtonAlignCenter
			// 
			this.toolStripButtonAlignCenter.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAlignCenter.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.AlignmentCenter_16x16;
			resources.ApplyResources(this.toolStripButtonAlignCenter, "toolStripButtonAlignCenter");
			this.toolStripButtonAlignCenter.Name = "toolStripButtonAlignCenter";
			this.toolStripButtonAlignCenter.Click += new System.EventHandler(this.toolStripButtonAlignCenter_Click);
			// 
			// toolStripButtonAlignRight
			// 
			this.toolStripButtonAlignRight.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAlignRight.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.AlignmentRight_16x16;
			resources.ApplyResources(this.toolStripButtonAlignRight, "toolStripButtonAlignRight");
			this.toolStripButtonAlignRight.Name = "toolStripButtonAlignRight";
			this.toolStripButtonAlignRight.Click += new System.EventHandler(this.toolStripButtonAlignRight_Click);
			// 
			// toolStripPanelItem2
			// 
			this.toolStripPanelItem2.CausesValidation = false;
			this.toolStripPanelItem2.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem2.GroupedButtons = true;
			this.toolStripPanelItem2.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonWordWrap});
			this.toolStripPanelItem2.Name = "toolStripPanelItem2";
			this.toolStripPanelItem2.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem2, "toolStripPanelItem2");
			this.toolStripPanelItem2.Transparent = true;
			// 
			// toolStripButtonWordWrap
			// 
			this.toolStripButtonWordWrap.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonWordWrap.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.WrapText_16x16;
			resources.ApplyResources(this.toolStripButtonWordWrap, "toolStripButtonWordWrap");
			this.toolStripButtonWordWrap.Name = "toolStripButtonWordWrap";
			this.toolStripButtonWordWrap.Click += new System.EventHandler(this.toolStripButtonWordWrap_Click);
			// 
			// toolStripPanelItem6
			// 
			this.toolStripPanelItem6.CausesValidation = false;
			this.toolStripPanelItem6.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem6.GroupedButtons = true;
			this.toolStripPanelItem6.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonAlignTop,
            this.toolStripButtonAlignMiddle,
            this.toolStripButtonAlignBottom});
			this.toolStripPanelItem6.Name = "toolStripPanelItem6";
			this.toolStripPanelItem6.RowCount = 1;
			this.toolStripPanelItem6.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem6, "toolStripPanelItem6");
			this.toolStripPanelItem6.Transparent = true;
			// 
			// toolStripButtonAlignTop
			// 
			this.toolStripButtonAlignTop.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAlignTop.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.AlignmentTop_16x16;
			resources.ApplyResources(this.toolStripButtonAlignTop, "toolStripButtonAlignTop");
			this.toolStripButtonAlignTop.Name = "toolStripButtonAlignTop";
			this.toolStripButtonAlignTop.Click += new System.EventHandler(this.toolStripButtonAlignTop_Click);
			// 
			// toolStripButtonAlignMiddle
			// 
			this.toolStripButtonAlignMiddle.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAlignMiddle.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.AlignmentMiddle_16x16;
			resources.ApplyResources(this.toolStripButtonAlignMiddle, "toolStripButtonAlignMiddle");
			this.toolStripButtonAlignMiddle.Name = "toolStripButtonAlignMiddle";
			this.toolStripButtonAlignMiddle.Click += new System.EventHandler(this.toolStripButtonAlignMiddle_Click);
			// 
			// toolStripButtonAlignBottom
			// 
			this.toolStripButtonAlignBottom.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonAlignBottom.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.AlignmentBottom_16x16;
			resources.ApplyResources(this.toolStripButtonAlignBottom, "toolStripButtonAlignBottom");
			this.toolStripButtonAlignBottom.Name = "toolStripButtonAlignBottom";
			this.toolStripButtonAlignBottom.Click += new System.EventHandler(this.toolStripButtonAlignBottom_Click);
			// 
			// toolStripPanelItem7
			// 
			this.toolStripPanelItem7.CausesValidation = false;
			this.toolStripPanelItem7.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem7.GroupedButtons = true;
			this.toolStripPanelItem7.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonDecreaseIntend,
            this.toolStripButtonIncreaseIntend});
			this.toolStripPanelItem7.Name = "toolStripPanelItem7";
			this.toolStripPanelItem7.RowCount = 1;
			this.toolStripPanelItem7.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem7, "toolStripPanelItem7");
			this.toolStripPanelItem7.Transparent = true;
			// 
			// toolStripButtonDecreaseIntend
			// 
			this.toolStripButtonDecreaseIntend.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonDecreaseIntend.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.DecreaseIndent_16x16;
			resources.ApplyResources(this.toolStripButtonDecreaseIntend, "toolStripButtonDecreaseIntend");
			this.toolStripButtonDecreaseIntend.Name = "toolStripButtonDecreaseIntend";
			this.toolStripButtonDecreaseIntend.Click += new System.EventHandler(this.toolStripButtonDecreaseIntend_Click);
			// 
			// toolStripButtonIncreaseIntend
			// 
			this.toolStripButtonIncreaseIntend.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonIncreaseIntend.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.IncreaseIndent_16x16;
			resources.ApplyResources(this.toolStripButtonIncreaseIntend, "toolStripButtonIncreaseIntend");
			this.toolStripButtonIncreaseIntend.Name = "toolStripButtonIncreaseIntend";
			this.toolStripButtonIncreaseIntend.Click += new System.EventHandler(this.toolStripButtonIncreaseIntend_Click);
			// 
			// toolStripExNumber
			// 
			resources.ApplyResources(this.toolStripExNumber, "toolStripExNumber");
			this.toolStripExNumber.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
			this.toolStripExNumber.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripExNumber.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripExNumber.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Percent_16x16;
			this.toolStripExNumber.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripComboBoxNumberFormat,
            this.toolStripPanelItem13,
            this.toolStripPanelItem14});
			this.toolStripExNumber.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.toolStripExNumber.Name = "toolStripExNumber";
			this.toolStripExNumber.ShowItemToolTips = true;
			this.toolStripExNumber.LauncherClick += new System.EventHandler(this.OnDialogBoxLauncherClicked);
			// 
			// toolStripComboBoxNumberFormat
			// 
			this.toolStripComboBoxNumberFormat.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.toolStripComboBoxNumberFormat.Margin = new System.Windows.Forms.Padding(4, 4, 1, 0);
			this.toolStripComboBoxNumberFormat.Name = "toolStripComboBoxNumberFormat";
			resources.ApplyResources(this.toolStripComboBoxNumberFormat, "toolStripComboBoxNumberFormat");
			this.toolStripComboBoxNumberFormat.SelectedIndexChanged += new System.EventHandler(this.toolStripComboBoxNumberFormat_SelectedIndexChanged);
			// 
			// toolStripPanelItem13
			// 
			this.toolStripPanelItem13.CausesValidation = false;
			this.toolStripPanelItem13.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem13.GroupedButtons = true;
			this.toolStripPanelItem13.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonFormatPercent,
            this.toolStripButtonFormatThousands});
			this.toolStripPanelItem13.Margin = new System.Windows.Forms.Padding(2, 2, 1, 0);
			this.toolStripPanelItem13.Name = "toolStripPanelItem13";
			this.toolStripPanelItem13.RowCount = 1;
			this.toolStripPanelItem13.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem13, "toolStripPanelItem13");
			this.toolStripPanelItem13.Transparent = true;
			// 
			// toolStripButtonFormatPercent
			// 
			this.toolStripButtonFormatPercent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonFormatPercent.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Percent_16x16;
			resources.ApplyResources(this.toolStripButtonFormatPercent, "toolStripButtonFormatPercent");
			this.toolStripButtonFormatPercent.Name = "toolStripButtonFormatPercent";
			this.toolStripButtonFormatPercent.Click += new System.EventHandler(this.toolStripButtonFormatPercent_Click);
			// 
			// toolStripButtonFormatThousands
			// 
			this.toolStripButtonFormatThousands.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonFormatThousands.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Thousands_16x16;
			resources.ApplyResources(this.toolStripButtonFormatThousands, "toolStripButtonFormatThousands");
			this.toolStripButtonFormatThousands.Name = "toolStripButtonFormatThousands";
			this.toolStripButtonFormatThousands.Click += new System.EventHandler(this.toolStripButtonFormatThousands_Click);
			// 
			// toolStripPanelItem14
			// 
			this.toolStripPanelItem14.CausesValidation = false;
			this.toolStripPanelItem14.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripPanelItem14.GroupedButtons = true;
			this.toolStripPanelItem14.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonIncreaseDecimals,
            this.toolStripButtonDecreaseDecimals});
			this.toolStripPanelItem14.Margin = new System.Windows.Forms.Padding(1, 2, 1, 0);
			this.toolStripPanelItem14.Name = "toolStripPanelItem14";
			this.toolStripPanelItem14.RowCount = 1;
			this.toolStripPanelItem14.ShowItemToolTips = true;
			resources.ApplyResources(this.toolStripPanelItem14, "toolStripPanelItem14");
			this.toolStripPanelItem14.Transparent = true;
			// 
			// toolStripButtonIncreaseDecimals
			// 
			this.toolStripButtonIncreaseDecimals.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonIncreaseDecimals.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.IncreaseDecimals_16x16;
			resources.ApplyResources(this.toolStripButtonIncreaseDecimals, "toolStripButtonIncreaseDecimals");
			this.toolStripButtonIncreaseDecimals.Name = "toolStripButtonIncreaseDecimals";
			this.toolStripButtonIncreaseDecimals.Click += new System.EventHandler(this.toolStripButtonIncreaseDecimals_Click);
			// 
			// toolStripButtonDecreaseDecimals
			// 
			this.toolStripButtonDecreaseDecimals.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.toolStripButtonDecreaseDecimals.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.DecreaseDecimals_16x16;
			resources.ApplyResources(this.toolStripButtonDecreaseDecimals, "toolStripButtonDecreaseDecimals");
			this.toolStripButtonDecreaseDecimals.Name = "toolStripButtonDecreaseDecimals";
			this.toolStripButtonDecreaseDecimals.Click += new System.EventHandler(this.toolStripButtonDecreaseDecimals_Click);
			// 
			// toolStripExAutoFormat
			// 
			this.toolStripExAutoFormat.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Center;
			resources.ApplyResources(this.toolStripExAutoFormat, "toolStripExAutoFormat");
			this.toolStripExAutoFormat.ForeColor = System.Drawing.Color.MidnightBlue;
			this.toolStripExAutoFormat.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripExAutoFormat.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.TableAutoFormat_01_Teal_FDG;
			this.toolStripExAutoFormat.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripGalleryAutoFormat});
			this.toolStripExAutoFormat.Name = "toolStripExAutoFormat";
			this.toolStripExAutoFormat.ShowLauncher = false;
			// 
			// toolStripGalleryAutoFormat
			// 
			this.toolStripGalleryAutoFormat.AutoToolTip = true;
			this.toolStripGalleryAutoFormat.CaptionText = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.CollapsedDropDownButtonText_RibbonGroup_SortAndGroup;
			this.toolStripGalleryAutoFormat.Dimensions = new System.Drawing.Size(6, 1);
			this.toolStripGalleryAutoFormat.DropDownDimensions = new System.Drawing.Size(6, 3);
			this.toolStripGalleryAutoFormat.ItemBackColor = System.Drawing.Color.Empty;
			this.toolStripGalleryAutoFormat.ItemImageSize = new System.Drawing.Size(64, 48);
			this.toolStripGalleryAutoFormat.ItemPadding = new System.Windows.Forms.Padding(4, 4, 4, 0);
			toolStripGalleryItem1.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.TableAutoFormat_01_Teal_FDG;
			resources.ApplyResources(toolStripGalleryItem1, "toolStripGalleryItem1");
			toolStripGalleryItem1.ToolTipText = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.String1;
			this.toolStripGalleryAutoFormat.Items.Add(toolStripGalleryItem1);
			this.toolStripGalleryAutoFormat.ItemSize = new System.Drawing.Size(104, 70);
			this.toolStripGalleryAutoFormat.Name = "toolStripGalleryAutoFormat";
			this.toolStripGalleryAutoFormat.ScrollerType = Syncfusion.Windows.Forms.Tools.ToolStripGalleryScrollerType.CommandGallery;
			this.toolStripGalleryAutoFormat.ShowToolTip = true;
			resources.ApplyResources(this.toolStripGalleryAutoFormat, "toolStripGalleryAutoFormat");
			this.toolStripGalleryAutoFormat.GalleryItemClicked += new Syncfusion.Windows.Forms.Tools.ToolStripGalleryItemEventHandler(this.toolStripGalleryAutoFormat_GalleryItemClicked);
			// 
			// ribbonPanelMergeContainerFormat
			// 
			this.ribbonPanelMergeContainerFormat.Controls.Add(this.toolStripExFont);
			this.ribbonPanelMergeContainerFormat.Controls.Add(this.toolStripExAlignment);
			this.ribbonPanelMergeContainerFormat.Controls.Add(this.toolStripExNumber);
			this.ribbonPanelMergeContainerFormat.Controls.Add(this.toolStripExAutoFormat);
			resources.ApplyResources(this.ribbonPanelMergeContainerFormat, "ribbonPanelMergeContainerFormat");
			this.ribbonPanelMergeContainerFormat.Name = "ribbonPanelMergeContainerFormat";
			this.ribbonPanelMergeContainerFormat.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
			this.ribbonPanelMergeContainerFormat.ScrollPosition = 0;
			// 
			// RibbonTemplate
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.ribbonPanelMergeContainerFormat);
			this.Controls.Add(this.ribbonPanelMergeContainerReportVw);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "RibbonTemplate";
			this.ribbonPanelMergeContainerReportVw.ResumeLayout(false);
			this.ribbonPanelMergeContainerReportVw.PerformLayout();
			this.toolStripExInsert.ResumeLayout(false);
			this.toolStripExInsert.PerformLayout();
			this.toolStripExDelete.ResumeLayout(false);
			this.toolStripExDelete.PerformLayout();
			this.toolStripExZoom.ResumeLayout(false);
			this.toolStripExZoom.PerformLayout();
			this.toolStripExViewOptions.ResumeLayout(false);
			this.toolStripExViewOptions.PerformLayout();
			this.toolStripExFormulas.ResumeLayout(false);
			this.toolStripExFormulas.PerformLayout();
			this.toolStripExFont.ResumeLayout(false);
			this.toolStripExFont.PerformLayout();
			this.toolStripExAlignment.ResumeLayout(false);
			this.toolStripExAlignment.PerformLayout();
			this.toolStripExNumber.ResumeLayout(false);
			this.toolStripExNumber.PerformLayout();
			this.toolStripExAutoFormat.ResumeLayout(false);
			this.toolStripExAutoFormat.PerformLayout();
			this.ribbonPanelMergeContainerFormat.ResumeLayout(false);
			this.ribbonPanelMergeContainerFormat.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion Initialization

		#region Private Fields

		private System.ComponentModel.IContainer components;
		private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainerReportVw;
		private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExInsert;
		private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExDelete;
		private System.Windows.Forms.ToolStripButton toolStripButtonRemoveReportTable;
		private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExAutoFormat;
		private Syncfusion.Windows.Forms.Tools.ToolStripGallery toolStripGalleryAutoFormat;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
		private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExAlignment;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem1;
		private System.Windows.Forms.ToolStripButton toolStripButtonAlignLeft;
		private System.Windows.Forms.ToolStripButton toolStripButtonAlignCenter;
		private System.Windows.Forms.ToolStripButton toolStripButtonAlignRight;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem2;
		private System.Windows.Forms.ToolStripButton toolStripButtonWordWrap;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem6;
		private System.Windows.Forms.ToolStripButton toolStripButtonAlignTop;
		private System.Windows.Forms.ToolStripButton toolStripButtonAlignMiddle;
		private System.Windows.Forms.ToolStripButton toolStripButtonAlignBottom;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem7;
		private System.Windows.Forms.ToolStripButton toolStripButtonIncreaseIntend;
		private System.Windows.Forms.ToolStripButton toolStripButtonDecreaseIntend;
		private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExFont;
		private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExNumber;
		private System.Windows.Forms.ToolStripComboBox toolStripComboBoxFont;
		private System.Windows.Forms.ToolStripComboBox toolStripComboBoxFontSize;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem8;
		private System.Windows.Forms.ToolStripButton toolStripButtonFontLarger;
		private System.Windows.Forms.ToolStripButton toolStripButtonFontSmaller;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem9;
		private System.Windows.Forms.ToolStripButton toolStripButtonFontBold;
		private System.Windows.Forms.ToolStripButton toolStripButtonFontItalic;
		private System.Windows.Forms.ToolStripButton toolStripButtonFontUnderline;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem10;
		private System.Windows.Forms.ToolStripSplitButton toolStripSplitButtonChangeBorder;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemBottomCellBorder;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTopCellBorder;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemLeftCellBorder;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemRightCellBorder;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemNoCellBorders;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemAllCellBorders;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemOutsideCellBorders;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemThickBoxCellBorder;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemBottomDoubleCellBorder;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemThickBottomCellBorder;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTopAndBottomCellBorder;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTopAndThickBottomCellBorder;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemTopAndDoubleBottomCellBorder;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuItemMoreCellBorders;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem11;
		private Mivotor.Common.Controls.ToolStripSplitButtonColorPicker toolStripSplitButtonTextColor;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem12;
		private Mivotor.Common.Controls.ToolStripSplitButtonColorPicker toolStripSplitButtonFillColor;
		private System.Windows.Forms.ToolStripComboBox toolStripComboBoxNumberFormat;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem13;
		private System.Windows.Forms.ToolStripButton toolStripButtonFormatPercent;
		private System.Windows.Forms.ToolStripButton toolStripButtonFormatThousands;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem14;
		private System.Windows.Forms.ToolStripButton toolStripButtonIncreaseDecimals;
		private System.Windows.Forms.ToolStripButton toolStripButtonDecreaseDecimals;
		private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExZoom;
		private System.Windows.Forms.ToolStripDropDownButton m_DropDownZoomFactor;
		private System.Windows.Forms.ToolStripMenuItem m_DropDownBtZoom25;
		private System.Windows.Forms.ToolStripMenuItem m_DropDownBtZoom50;
		private System.Windows.Forms.ToolStripMenuItem m_DropDownBtZoom75;
		private System.Windows.Forms.ToolStripMenuItem m_DropDownBtZoom100;
		private System.Windows.Forms.ToolStripMenuItem m_DropDownBtZoom125;
		private System.Windows.Forms.ToolStripMenuItem m_DropDownBtZoom150;
		private System.Windows.Forms.ToolStripMenuItem m_DropDownBtZoom175;
		private System.Windows.Forms.ToolStripMenuItem m_DropDownBtZoom200;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem m_ZoomPanel;
		private System.Windows.Forms.ToolStripButton m_BtZoomIn;
		private System.Windows.Forms.ToolStripButton m_BtZoom100;
		private System.Windows.Forms.ToolStripButton m_BtZoomOut;
		private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExViewOptions;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem15;
		private Syncfusion.Windows.Forms.Tools.ToolStripCheckBox formulaBarCheckBox;
		private Syncfusion.Windows.Forms.Tools.ToolStripCheckBox headingsCheckBox;
		private Syncfusion.Windows.Forms.Tools.ToolStripCheckBox gridlinesCheckBox;
		private System.Windows.Forms.ToolStripSeparator toolStripSeparator5;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem16;
		private Syncfusion.Windows.Forms.Tools.ToolStripCheckBox fixedColumnsCheckBox;
		private Syncfusion.Windows.Forms.Tools.ToolStripCheckBox fixedRowsCheckBox;
		private Mivotor.Common.Controls.ToolStripNumericUpDownExt fixedColumnsNumericUpDown;
		private Mivotor.Common.Controls.ToolStripNumericUpDownExt fixedRowsNumericUpDown;
		private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExFormulas;
		private System.Windows.Forms.ToolStripButton toolStripButtonShowFormulas;
		private System.Windows.Forms.ToolStripButton toolStripButtonCheckForErrors;
		private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainerFormat;
		private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem17;
		private System.Windows.Forms.ToolStripButton toolStripButtonCustomFormulas;
		private System.Windows.Forms.ToolStripButton toolStripButtonAllTables;
		private System.Windows.Forms.ToolStripButton toolStripButtonInsertSummaryTable;
		private System.Windows.Forms.ToolStripButton toolStripButtonInsertIntegrationTable;

        #endregion Initialization
    }
}
