using System.ComponentModel;
using System;

using SfGridGrouping = Syncfusion.Windows.Forms.Grid.Grouping;

using Mivotor.Chromeleon.SequenceEditorControl.Properties;

namespace Mivotor.Chromeleon.SequenceEditorControl
{
    public partial class SequenceCustomVariablesControl
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl m_GridCustomVariables;
        private System.Windows.Forms.ContextMenuStrip m_ContextMenu;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemAddCustomVariables;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemRemoveCustomVariables;
        private System.Windows.Forms.ToolStripMenuItem m_MenuItemEditCustomVariables;  

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if ( disposing )
            {
                this.Sequence = null;

                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose( disposing );
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceCustomVariablesControl));
            this.m_GridCustomVariables = new SfGridGrouping.GridGroupingControl();

            this.m_ContextMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.m_MenuItemAddCustomVariables = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemRemoveCustomVariables = new System.Windows.Forms.ToolStripMenuItem();
            this.m_MenuItemEditCustomVariables = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.m_GridCustomVariables)).BeginInit();
            this.m_ContextMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_GridCustomVariables
            // 
            this.m_GridCustomVariables.AllowResetTableDescriptorWhenDataSourceSetNull = false;
            this.m_GridCustomVariables.AllowSetCurrentRecordOnFocus = true;
            this.m_GridCustomVariables.AutoPopulateRelations = false;
            this.m_GridCustomVariables.BackColor = System.Drawing.SystemColors.Window;
            this.m_GridCustomVariables.BindToCurrencyManager = false;
            this.m_GridCustomVariables.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.m_GridCustomVariables, "m_GridCustomVariables");
            this.m_GridCustomVariables.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Single;
            this.m_GridCustomVariables.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Blue;
            this.m_GridCustomVariables.Name = "m_GridCustomVariables";
            this.m_GridCustomVariables.Office2007ScrollBars = true;
            this.m_GridCustomVariables.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
            this.m_GridCustomVariables.ShowNestedPropertiesFields = false;
            
            this.m_GridCustomVariables.TableDescriptor.Appearance.TopLeftHeaderCell.CellType = "Header";
            this.m_GridCustomVariables.TableDescriptor.Appearance.TopLeftHeaderCell.HorizontalAlignment = Syncfusion.Windows.Forms.Grid.GridHorizontalAlignment.Center;
            this.m_GridCustomVariables.TableDescriptor.Appearance.TopLeftHeaderCell.Text = "#";
            this.m_GridCustomVariables.TableOptions.AllowDragColumns = false;
            
            this.m_GridCustomVariables.TableOptions.AllowDropDownCell = false;
            this.m_GridCustomVariables.TableOptions.AllowMultiColumnSort = false;
            this.m_GridCustomVariables.TableOptions.AllowSelection = Syncfusion.Windows.Forms.Grid.GridSelectionFlags.None;
            this.m_GridCustomVariables.TableOptions.ListBoxSelectionColorOptions = Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionColorOptions.ColorsTakenFromGridControlStyleInfo;            
            this.m_GridCustomVariables.TableOptions.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.m_GridCustomVariables.TopLevelGroupOptions.ShowAddNewRecordAfterDetails = true;
            this.m_GridCustomVariables.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_GridCustomVariables.TopLevelGroupOptions.ShowCaption = false;
            this.m_GridCustomVariables.TopLevelGroupOptions.ShowStackedHeaders = false;
            this.m_GridCustomVariables.TopLevelGroupOptions.ShowSummaries = false;

            this.m_GridCustomVariables.VersionInfo = "6.403.0.15";
            this.m_GridCustomVariables.QueryCellStyleInfo += this.OnGridQueryCellStyleInfo;
            this.m_GridCustomVariables.TableControlCurrentCellValidating += this.OnGridCurrentCellValidating;
            this.m_GridCustomVariables.TableControlCurrentCellStartEditing += this.OnCurrentCellStartEditing;
            this.m_GridCustomVariables.TableControlCurrentCellErrorMessage += this.OnCurrentCellErrorMessage;
            this.m_GridCustomVariables.TableControlCurrentCellActivating += this.OnTableControlCurrentCellActivating;
            this.m_GridCustomVariables.TableControlCellDrawn += this.OnTableControlCellDrawn;
            this.m_GridCustomVariables.TableControlCellClick += this.OnTableControlCellClick;
            this.m_GridCustomVariables.QueryValue += this.OnGridQueryValue;
            this.m_GridCustomVariables.SaveValue += this.OnGridSaveValue;
            this.m_GridCustomVariables.QueryCoveredRange += this.OnQueryCoveredRange;

            // 
            // m_ContextMenu
            // 
            this.m_ContextMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_MenuItemAddCustomVariables,
            this.m_MenuItemEditCustomVariables,
            this.m_MenuItemRemoveCustomVariables});
            this.m_ContextMenu.Name = "m_ContextMenu";
            resources.ApplyResources(this.m_ContextMenu, "m_ContextMenu");
            this.m_ContextMenu.Opening += this.OnContextMenuOpening;
            // 
            // m_MenuItemAddCustomVariables
            // 
            this.m_MenuItemAddCustomVariables.Name = "m_MenuItemAddCustomVariables";
            resources.ApplyResources(this.m_MenuItemAddCustomVariables, "m_MenuItemAddCustomVariables");
            this.m_MenuItemAddCustomVariables.Click += this.OnAddCustomVariablesClick;
            // 
            // m_MenuItemRemoveCustomVariables
            // 
            this.m_MenuItemRemoveCustomVariables.Name = "m_MenuItemRemoveCustomVariables";
            resources.ApplyResources(this.m_MenuItemRemoveCustomVariables, "m_MenuItemRemoveCustomVariables");
            this.m_MenuItemRemoveCustomVariables.Click += this.OnRemoveCustomVariablesClick;
            // 
            // m_MenuItemEditCustomVariables
            // 
            this.m_MenuItemEditCustomVariables.Name = "m_MenuItemEditCustomVariables";
            resources.ApplyResources(this.m_MenuItemEditCustomVariables, "m_MenuItemEditCustomVariables");
            this.m_MenuItemEditCustomVariables.Click += this.OnEditCustomVariablesClick;
            // 
            // SequenceCustomVariablesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContextMenuStrip = this.m_ContextMenu;
            this.Controls.Add(this.m_GridCustomVariables);
            this.Name = "SequenceCustomVariablesControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_GridCustomVariables)).EndInit();
            this.m_ContextMenu.ResumeLayout(false);
            this.ResumeLayout(false);
            
        }


        #endregion
    }
}
