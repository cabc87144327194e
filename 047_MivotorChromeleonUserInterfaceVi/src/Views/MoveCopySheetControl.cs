/*
 * Modal dialog that asks where a sheet goes and whether it is copied rather than moved. The list
 * starts with one item loaded from the resource file. The constructor inserts one entry per sheet
 * ahead of that item, so it stays last, and then preselects the first entry. Confirming stores the
 * target position in Index and the check box state in MakeCopy, then closes the dialog with
 * DialogResult.OK, so callers read both properties after that result.
 */
using System;
using System.Windows.Forms;

using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// Summary description for MoveCopySheetControl.
    /// </summary>
    public class MoveCopySheetControl : Syncfusion.Windows.Forms.Office2007Form
    {
        private bool m_MakeCopy;
        /// <summary>
        /// This stays 0 until the dialog is confirmed. If OK is pressed with nothing selected, it
        /// keeps its earlier value.
        /// </summary>
        private int m_Index;

        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.ButtonAdv buttonOkay;
        private Syncfusion.Windows.Forms.ButtonAdv buttonCancel;
        private System.Windows.Forms.Label labelInsertBefore;
        private System.Windows.Forms.ListView listViewSheets;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel1;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv checkBoxAdvMakeCopy;

        /// <summary>
        /// Private, so the dialog can only be built through the sheet-collection constructor.
        /// </summary>
        private MoveCopySheetControl()
        {
            // The InitializeComponent() call is required for Windows Forms designer support.
            InitializeComponent();
        }

        /// <summary>
        /// Constructor which initializes the list view with the names of existing sheets
        /// and selects the first entry.
        /// </summary>
        /// <param name="sheetCollection">The sheet collection whose names to display.</param>        
        public MoveCopySheetControl(ISheetDescriptionCollection sheetCollection)
            : this()
        {
            foreach (ISheetDescription sheetDescription in sheetCollection)
            {
                ListViewItem item = new ListViewItem(sheetDescription.Name);
                item.Tag = sheetDescription;
                // Inserting at Count - 1 keeps the resource item at the end. With sheets A and B,
                // the list becomes A, B and then that item.
                this.listViewSheets.Items.Insert(this.listViewSheets.Items.Count - 1, item);
            }
            // With an empty collection, this selects the resource item.
            this.listViewSheets.SelectedIndices.Add(0);
        }
        /// <summary>
        /// Gets the bool value of the check box that indicates wheter the object should be copied.
        /// </summary>
        public bool MakeCopy
        {
            get { return m_MakeCopy; }
        }

        /// <summary>
        /// Gets the selected index from the list view. This index defines the position
        /// where the Sheet has to be inserted at within the ReportDefinition.
        /// </summary>
        public int Index
        {
            get { return m_Index; }
        }

        private void buttonOkay_Click(object sender, EventArgs e)
        {
            if (this.listViewSheets.SelectedItems.Count > 0)
            {
                ISheetDescription selectedItem = this.listViewSheets.SelectedItems[0].Tag as ISheetDescription;
                if (selectedItem == null)
                {
                    // This code gives the resource item no sheet Tag, so choosing it lands here.
                    // The index equals the number of sheets: for example, 3 sheets give 4 items
                    // and Index 3, a position after the last sheet.
                    m_Index = this.listViewSheets.Items.Count - 1;
                }
                else
                {
                    // For a sheet entry, the position comes from that sheet's renderer, not from
                    // its row in the list.
                    m_Index = selectedItem.Renderer.SheetIndex;
                }
            }

            m_MakeCopy = checkBoxAdvMakeCopy.Checked;
            this.DialogResult = DialogResult.OK; // This will close the Dialog
            this.Close();
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel; // This will close the Dialog
            this.Close();
        }      

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// As AcceptButton and CancelButton, buttonOkay and buttonCancel also answer Enter and
        /// Escape, so those keys go through the same click handlers.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MoveCopySheetControl));
            this.buttonOkay = new Syncfusion.Windows.Forms.ButtonAdv();
            this.buttonCancel = new Syncfusion.Windows.Forms.ButtonAdv();
            this.labelInsertBefore = new System.Windows.Forms.Label();
            this.listViewSheets = new System.Windows.Forms.ListView();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.formBackgroundPanel1 = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.checkBoxAdvMakeCopy = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).BeginInit();
            this.formBackgroundPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvMakeCopy)).BeginInit();
            this.SuspendLayout();
            // 
            // buttonOkay
            // 
            resources.ApplyResources(this.buttonOkay, "buttonOkay");
            this.buttonOkay.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.buttonOkay.Name = "buttonOkay";
            this.buttonOkay.Click += new System.EventHandler(this.buttonOkay_Click);
            // 
            // buttonCancel
            // 
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // labelInsertBefore
            // 
            resources.ApplyResources(this.labelInsertBefore, "labelInsertBefore");
            this.labelInsertBefore.BackColor = System.Drawing.Color.Transparent;
            this.labelInsertBefore.Name = "labelInsertBefore";
            // 
            // listViewSheets
            // 
            resources.ApplyResources(this.listViewSheets, "listViewSheets");
            this.listViewSheets.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1});
            this.listViewSheets.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
            this.listViewSheets.HideSelection = false;
            this.listViewSheets.Items.AddRange(new System.Windows.Forms.ListViewItem[] {
            ((System.Windows.Forms.ListViewItem)(resources.GetObject("listViewSheets.Items")))});
            this.listViewSheets.MultiSelect = false;
            this.listViewSheets.Name = "listViewSheets";
            this.listViewSheets.UseCompatibleStateImageBehavior = false;
            this.listViewSheets.View = System.Windows.Forms.View.Details;
            // 
            // columnHeader1
            // 
            resources.ApplyResources(this.columnHeader1, "columnHeader1");
            // 
            // formBackgroundPanel1
            // 
            this.formBackgroundPanel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
            this.formBackgroundPanel1.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel1.Controls.Add(this.checkBoxAdvMakeCopy);
            this.formBackgroundPanel1.Controls.Add(this.buttonOkay);
            this.formBackgroundPanel1.Controls.Add(this.listViewSheets);
            this.formBackgroundPanel1.Controls.Add(this.labelInsertBefore);
            this.formBackgroundPanel1.Controls.Add(this.buttonCancel);
            resources.ApplyResources(this.formBackgroundPanel1, "formBackgroundPanel1");
            this.formBackgroundPanel1.Name = "formBackgroundPanel1";
            this.formBackgroundPanel1.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
            // 
            // checkBoxAdvMakeCopy
            // 
            resources.ApplyResources(this.checkBoxAdvMakeCopy, "checkBoxAdvMakeCopy");
            this.checkBoxAdvMakeCopy.BackColor = System.Drawing.Color.Transparent;
            this.checkBoxAdvMakeCopy.Name = "checkBoxAdvMakeCopy";
            this.checkBoxAdvMakeCopy.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.checkBoxAdvMakeCopy.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.checkBoxAdvMakeCopy.ThemesEnabled = false;
            // 
            // MoveCopySheetControl
            // 
            this.AcceptButton = this.buttonOkay;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.Controls.Add(this.formBackgroundPanel1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MoveCopySheetControl";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.UseOffice2007SchemeBackColor = true;
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel1)).EndInit();
            this.formBackgroundPanel1.ResumeLayout(false);
            this.formBackgroundPanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkBoxAdvMakeCopy)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
