using System.ComponentModel;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Grid.Grouping;

namespace Mivotor.AdminConsole.UserManager.Common
{
    partial class UserObjectGridControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserObjectGridControl));
			this.gridGroupingControl1 = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
			((System.ComponentModel.ISupportInitialize)(this.gridGroupingControl1)).BeginInit();
			this.SuspendLayout();
			// 
			// gridGroupingControl1
			// 
			resources.ApplyResources(this.gridGroupingControl1, "gridGroupingControl1");
			this.gridGroupingControl1.BackColor = System.Drawing.SystemColors.Window;
			this.gridGroupingControl1.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Standard;
			this.gridGroupingControl1.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Blue;
			this.gridGroupingControl1.Name = "gridGroupingControl1";
			this.gridGroupingControl1.Office2007ScrollBars = true;
			this.gridGroupingControl1.Office2007ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Silver;
			this.gridGroupingControl1.ShowGroupDropArea = true;
			// 
			// 
			// 
			this.gridGroupingControl1.TableDescriptor.AllowEdit = false;
			this.gridGroupingControl1.TableDescriptor.AllowNew = false;
			this.gridGroupingControl1.TableDescriptor.AllowRemove = false;
			this.gridGroupingControl1.TableDescriptor.TopLevelGroupOptions.ShowGroupHeader = false;
			this.gridGroupingControl1.TableOptions.AllowDropDownCell = false;
			// 
			// 
			// 
			this.gridGroupingControl1.TableDescriptor.TableOptions.ListBoxSelectionColorOptions = Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionColorOptions.OnlyCurrentField;
			this.gridGroupingControl1.TableDescriptor.TableOptions.ListBoxSelectionCurrentCellOptions = Syncfusion.Windows.Forms.Grid.Grouping.GridListBoxSelectionCurrentCellOptions.ShowCurrentCellBackground;
			this.gridGroupingControl1.TableOptions.ListBoxSelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
			this.gridGroupingControl1.TableOptions.ShowRecordPreviewRow = false;
			this.gridGroupingControl1.TableOptions.ShowRowHeader = true;
			this.gridGroupingControl1.TopLevelGroupOptions.ShowAddNewRecordAfterDetails = false;
			this.gridGroupingControl1.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
			this.gridGroupingControl1.TopLevelGroupOptions.ShowCaption = false;
			this.gridGroupingControl1.TopLevelGroupOptions.ShowCaptionPlusMinus = false;
			this.gridGroupingControl1.TopLevelGroupOptions.ShowColumnHeaders = true;
			this.gridGroupingControl1.TopLevelGroupOptions.ShowEmptyGroups = false;
			this.gridGroupingControl1.TopLevelGroupOptions.ShowFilterBar = true;
			this.gridGroupingControl1.TopLevelGroupOptions.ShowGroupFooter = false;
			this.gridGroupingControl1.TopLevelGroupOptions.ShowStackedHeaders = false;
			this.gridGroupingControl1.TopLevelGroupOptions.ShowSummaries = false;
			this.gridGroupingControl1.VersionInfo = "11.4451.0.26";
			// 
			// UserObjectGridControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.gridGroupingControl1);
			this.Name = "UserObjectGridControl";
			((System.ComponentModel.ISupportInitialize)(this.gridGroupingControl1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private GridGroupingControl gridGroupingControl1;



    }
}
