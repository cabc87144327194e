using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    partial class SelectUIPeakGroupParameterEditorControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectUIPeakGroupParameterEditorControl));
            this.separatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.enumComboBoxSelectionMode = new Mivotor.Common.Controls.EnumComboBox();
            this.panel1 = new System.Windows.Forms.Panel();
            this.comboBoxAdvName = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.numericUpDownByNumber = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.cardLayout = new Syncfusion.Windows.Forms.Tools.CardLayout(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxAdvName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownByNumber)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cardLayout)).BeginInit();
            this.SuspendLayout();
            // 
            // separatorLine
            // 
            resources.ApplyResources(this.separatorLine, "separatorLine");
            this.separatorLine.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine.Image = null;
            this.separatorLine.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine.Name = "separatorLine";
            this.separatorLine.TabStop = false;
            // 
            // enumComboBoxSelectionMode
            // 
            resources.ApplyResources(this.enumComboBoxSelectionMode, "enumComboBoxSelectionMode");
            this.enumComboBoxSelectionMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.enumComboBoxSelectionMode.FormattingEnabled = true;
            this.enumComboBoxSelectionMode.Name = "enumComboBoxSelectionMode";
            this.enumComboBoxSelectionMode.SelectedIndexChanged += new System.EventHandler(this.OnSelectedIndexChanged);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.comboBoxAdvName);
            this.panel1.Controls.Add(this.numericUpDownByNumber);
            this.panel1.Name = "panel1";
            // 
            // comboBoxAdvName
            // 
            resources.ApplyResources(this.comboBoxAdvName, "comboBoxAdvName");
            this.comboBoxAdvName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.cardLayout.SetCardName(this.comboBoxAdvName, resources.GetString("comboBoxAdvName.CardName"));
            this.cardLayout.SetMinimumSize(this.comboBoxAdvName, ((System.Drawing.Size)(resources.GetObject("comboBoxAdvName.MinimumSize"))));
            this.comboBoxAdvName.MinimumSize = new System.Drawing.Size(100, 21);
            this.comboBoxAdvName.Name = "comboBoxAdvName";
            this.comboBoxAdvName.Office2007ColorTheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.cardLayout.SetPreferredSize(this.comboBoxAdvName, ((System.Drawing.Size)(resources.GetObject("comboBoxAdvName.PreferredSize"))));
            this.comboBoxAdvName.Sorted = true;
            this.comboBoxAdvName.Style = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.comboBoxAdvName.Validated += new System.EventHandler(this.OnValidated);
            // 
            // numericUpDownByNumber
            // 
            this.numericUpDownByNumber.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.numericUpDownByNumber.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.cardLayout.SetCardName(this.numericUpDownByNumber, resources.GetString("numericUpDownByNumber.CardName"));
            this.numericUpDownByNumber.ColorScheme = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            resources.ApplyResources(this.numericUpDownByNumber, "numericUpDownByNumber");
            this.numericUpDownByNumber.Maximum = new decimal(new int[] {
            999,
            0,
            0,
            0});
            this.numericUpDownByNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownByNumber.MinimumSize = new System.Drawing.Size(120, 0);
            this.cardLayout.SetMinimumSize(this.numericUpDownByNumber, ((System.Drawing.Size)(resources.GetObject("numericUpDownByNumber.MinimumSize"))));
            this.numericUpDownByNumber.Name = "numericUpDownByNumber";
            this.cardLayout.SetPreferredSize(this.numericUpDownByNumber, ((System.Drawing.Size)(resources.GetObject("numericUpDownByNumber.PreferredSize"))));
            this.numericUpDownByNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDownByNumber.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Metro;
            this.numericUpDownByNumber.Validated += new System.EventHandler(this.OnValidated);
            // 
            // cardLayout
            // 
            this.cardLayout.AutoLayout = false;
            this.cardLayout.ContainerControl = this.panel1;
            resources.ApplyResources(this.cardLayout, "cardLayout");
            // 
            // SelectUIPeakGroupParameterEditorControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.enumComboBoxSelectionMode);
            this.Controls.Add(this.separatorLine);
            this.Name = "SelectUIPeakGroupParameterEditorControl";
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxAdvName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDownByNumber)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cardLayout)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Mivotor.Common.Controls.SeparatorLine separatorLine;
        private Mivotor.Common.Controls.EnumComboBox enumComboBoxSelectionMode;
        private System.Windows.Forms.Panel panel1;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt numericUpDownByNumber;
        private Syncfusion.Windows.Forms.Tools.CardLayout cardLayout;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBoxAdvName;
    }
}
