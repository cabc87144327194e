namespace Mivotor.Chromeleon.CommonControls.DataVaultControl
{
    partial class DataVaultControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataVaultControl));
            this.m_DataSourcesComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_DataSourceImageList = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_DataSourcesComboBox)).BeginInit();
            this.SuspendLayout();
            // 
            // m_DataSourcesComboBox
            // 
            resources.ApplyResources(this.m_DataSourcesComboBox, "m_DataSourcesComboBox");
            this.m_DataSourcesComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_DataSourcesComboBox.Border3DStyle = System.Windows.Forms.Border3DStyle.Flat;
            this.m_DataSourcesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_DataSourcesComboBox.FlatBorderColor = System.Drawing.Color.Transparent;
            this.m_DataSourcesComboBox.FlatStyle = Syncfusion.Windows.Forms.Tools.ComboFlatStyle.Flat;
            this.m_DataSourcesComboBox.Name = "m_DataSourcesComboBox";
            this.m_DataSourcesComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.None;
            this.m_DataSourcesComboBox.ShowImageInTextBox = true;
            this.m_DataSourcesComboBox.ShowImagesInComboListBox = true;
            this.m_DataSourcesComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.OneNote2007;
            this.m_DataSourcesComboBox.SelectedIndexChanged += new System.EventHandler(this.OnDataSourcesSelectedIndexChanged);
            // 
            // m_DataSourceImageList
            // 
            this.m_DataSourceImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
            resources.ApplyResources(this.m_DataSourceImageList, "m_DataSourceImageList");
            this.m_DataSourceImageList.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // DataVaultControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.m_DataSourcesComboBox);
            this.Name = "DataVaultControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_DataSourcesComboBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_DataSourcesComboBox;
        private System.Windows.Forms.ImageList m_DataSourceImageList;
    }
}
