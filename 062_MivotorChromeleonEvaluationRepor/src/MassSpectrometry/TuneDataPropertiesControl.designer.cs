namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrometry
{
    partial class TuneDataPropertiesControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose( bool disposing )
        {
            if( disposing && (components != null) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TuneDataPropertiesControl));
            this.comboBoxAdv_AvailableFields = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.numericUpDown_DataSetNumber = new Syncfusion.Windows.Forms.Tools.NumericUpDownExt();
            this.separatorLine_DataSet = new Mivotor.Common.Controls.SeparatorLine();
            this.separatorLine_Fields = new Mivotor.Common.Controls.SeparatorLine();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxAdv_AvailableFields)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DataSetNumber)).BeginInit();
            this.SuspendLayout();
            // 
            // comboBoxAdv_AvailableFields
            // 
            this.comboBoxAdv_AvailableFields.AllowNewText = false;
            resources.ApplyResources(this.comboBoxAdv_AvailableFields, "comboBoxAdv_AvailableFields");
            this.comboBoxAdv_AvailableFields.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.comboBoxAdv_AvailableFields.Items.AddRange(new object[] {
            resources.GetString("comboBoxAdv_AvailableFields.Items"),
            resources.GetString("comboBoxAdv_AvailableFields.Items1"),
            resources.GetString("comboBoxAdv_AvailableFields.Items2"),
            resources.GetString("comboBoxAdv_AvailableFields.Items3"),
            resources.GetString("comboBoxAdv_AvailableFields.Items4"),
            resources.GetString("comboBoxAdv_AvailableFields.Items5"),
            resources.GetString("comboBoxAdv_AvailableFields.Items6"),
            resources.GetString("comboBoxAdv_AvailableFields.Items7"),
            resources.GetString("comboBoxAdv_AvailableFields.Items8")});
            this.comboBoxAdv_AvailableFields.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.comboBoxAdv_AvailableFields, "a"));
            this.comboBoxAdv_AvailableFields.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.comboBoxAdv_AvailableFields, "b"));
            this.comboBoxAdv_AvailableFields.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.comboBoxAdv_AvailableFields, "c"));
            this.comboBoxAdv_AvailableFields.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.comboBoxAdv_AvailableFields, "d"));
            this.comboBoxAdv_AvailableFields.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.comboBoxAdv_AvailableFields, "e"));
            this.comboBoxAdv_AvailableFields.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.comboBoxAdv_AvailableFields, "f"));
            this.comboBoxAdv_AvailableFields.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.comboBoxAdv_AvailableFields, "g"));
            this.comboBoxAdv_AvailableFields.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.comboBoxAdv_AvailableFields, "h"));
            this.comboBoxAdv_AvailableFields.ItemsImageIndexes.Add(new Syncfusion.Windows.Forms.Tools.ComboBoxAdv.ImageIndexItem(this.comboBoxAdv_AvailableFields, "i"));
            this.comboBoxAdv_AvailableFields.Name = "comboBoxAdv_AvailableFields";
            this.comboBoxAdv_AvailableFields.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.comboBoxAdv_AvailableFields.Sorted = true;
            this.comboBoxAdv_AvailableFields.Style = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.comboBoxAdv_AvailableFields.UseOffice2007ColorsInActiveMode = true;
            this.comboBoxAdv_AvailableFields.SelectedIndexChanged += new System.EventHandler(this.OnComboBox_AvailableFields_SelectedIndexChanged);
            // 
            // numericUpDown_DataSetNumber
            // 
            resources.ApplyResources(this.numericUpDown_DataSetNumber, "numericUpDown_DataSetNumber");
            this.numericUpDown_DataSetNumber.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.numericUpDown_DataSetNumber.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(177)))), ((int)(((byte)(197)))), ((int)(((byte)(218)))));
            this.numericUpDown_DataSetNumber.ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Default;
            this.numericUpDown_DataSetNumber.Maximum = new decimal(new int[] {
            999999,
            0,
            0,
            0});
            this.numericUpDown_DataSetNumber.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_DataSetNumber.Name = "numericUpDown_DataSetNumber";
            this.numericUpDown_DataSetNumber.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numericUpDown_DataSetNumber.VisualStyle = Syncfusion.Windows.Forms.VisualStyle.Office2010;
            this.numericUpDown_DataSetNumber.ValueChanged += new System.EventHandler(this.OnNumericUpDown_DataSetNumber_ValueChanged);
            // 
            // separatorLine_DataSet
            // 
            resources.ApplyResources(this.separatorLine_DataSet, "separatorLine_DataSet");
            this.separatorLine_DataSet.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine_DataSet.Image = null;
            this.separatorLine_DataSet.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine_DataSet.Name = "separatorLine_DataSet";
            this.separatorLine_DataSet.TabStop = false;
            // 
            // separatorLine_Fields
            // 
            resources.ApplyResources(this.separatorLine_Fields, "separatorLine_Fields");
            this.separatorLine_Fields.BackColor = System.Drawing.Color.Transparent;
            this.separatorLine_Fields.Image = null;
            this.separatorLine_Fields.LineColor = System.Drawing.Color.LightGray;
            this.separatorLine_Fields.Name = "separatorLine_Fields";
            this.separatorLine_Fields.TabStop = false;
            // 
            // TuneDataPropertiesControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.separatorLine_Fields);
            this.Controls.Add(this.separatorLine_DataSet);
            this.Controls.Add(this.numericUpDown_DataSetNumber);
            this.Controls.Add(this.comboBoxAdv_AvailableFields);
            this.Name = "TuneDataPropertiesControl";
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxAdv_AvailableFields)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.numericUpDown_DataSetNumber)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv comboBoxAdv_AvailableFields;
        private Syncfusion.Windows.Forms.Tools.NumericUpDownExt numericUpDown_DataSetNumber;
        private Mivotor.Common.Controls.SeparatorLine separatorLine_DataSet;
        private Mivotor.Common.Controls.SeparatorLine separatorLine_Fields;
    }
}
