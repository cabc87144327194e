namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    partial class SpectralFieldNameControl
    {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpectralFieldNameControl));
            this.m_PanelOriginalChannel = new System.Windows.Forms.Panel();
            this.m_LabelFieldName = new System.Windows.Forms.Label();
            this.m_ComboBoxFieldName = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_CardLayoutFieldName = new Syncfusion.Windows.Forms.Tools.CardLayout(this.components);
            this.m_errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_PanelOriginalChannel.SuspendLayout();

            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxFieldName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_CardLayoutFieldName)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).BeginInit();
            this.SuspendLayout();
            // 
            // m_PanelOriginalChannel
            // 
            this.m_PanelOriginalChannel.Controls.Add(this.m_LabelFieldName);
            this.m_PanelOriginalChannel.Controls.Add(this.m_ComboBoxFieldName);
            resources.ApplyResources(this.m_PanelOriginalChannel, "m_PanelOriginalChannel");
            this.m_PanelOriginalChannel.Name = "m_PanelOriginalChannel";
            // 
            // m_LabelFieldName
            // 
            this.m_CardLayoutFieldName.SetCardName(this.m_LabelFieldName, resources.GetString("m_LabelFieldName.CardName"));
            resources.ApplyResources(this.m_LabelFieldName, "m_LabelFieldName");
            this.m_CardLayoutFieldName.SetMinimumSize(this.m_LabelFieldName, ((System.Drawing.Size)(resources.GetObject("m_LabelFieldName.MinimumSize1"))));
            this.m_LabelFieldName.Name = "m_LabelFieldName";
            this.m_CardLayoutFieldName.SetPreferredSize(this.m_LabelFieldName, ((System.Drawing.Size)(resources.GetObject("m_LabelFieldName.PreferredSize"))));
            this.m_LabelFieldName.TextChanged += new System.EventHandler(this.OnFieldNameChanged);
            // 
            // m_ComboBoxFieldName
            //
            this.m_ComboBoxFieldName.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_CardLayoutFieldName.SetCardName(this.m_ComboBoxFieldName, resources.GetString("m_ComboBoxFieldName.CardName"));
            resources.ApplyResources(this.m_ComboBoxFieldName, "m_ComboBoxFieldName");
            this.m_CardLayoutFieldName.SetMinimumSize(this.m_ComboBoxFieldName, ((System.Drawing.Size)(resources.GetObject("m_ComboBoxFieldName.MinimumSize"))));
            this.m_ComboBoxFieldName.Name = "m_ComboBoxFieldName";
            this.m_ComboBoxFieldName.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.NormalColor;
            this.m_CardLayoutFieldName.SetPreferredSize(this.m_ComboBoxFieldName, ((System.Drawing.Size)(resources.GetObject("m_ComboBoxFieldName.PreferredSize"))));
            this.m_ComboBoxFieldName.Style = Syncfusion.Windows.Forms.VisualStyle.Office2016Colorful;
            this.m_ComboBoxFieldName.DropDown += new System.EventHandler(this.OnComboBoxFieldNameDropDown);
            this.m_ComboBoxFieldName.TextChanged += new System.EventHandler(this.OnFieldNameChanged);
            this.m_ComboBoxFieldName.Enter += new System.EventHandler(this.OnComboBoxFieldNameEnter);
            this.m_ComboBoxFieldName.Validating += new System.ComponentModel.CancelEventHandler(this.OnFieldNameValidating);
            // 
            // m_CardLayoutFieldName
            // 
            this.m_CardLayoutFieldName.AutoLayout = false;
            this.m_CardLayoutFieldName.ContainerControl = this.m_PanelOriginalChannel;
            resources.ApplyResources(this.m_CardLayoutFieldName, "m_CardLayoutFieldName");
            // 
            // m_errorProvider
            // 
            this.m_errorProvider.ContainerControl = this;
            // 
            // SpectralFieldNameControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_PanelOriginalChannel);
            this.Name = "SpectralFieldNameControl";
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.OnSpectralFieldNameControlLayout);
            this.m_PanelOriginalChannel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ComboBoxFieldName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_CardLayoutFieldName)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_errorProvider)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel m_PanelOriginalChannel;
        private System.Windows.Forms.Label m_LabelFieldName;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_ComboBoxFieldName;
        private Syncfusion.Windows.Forms.Tools.CardLayout m_CardLayoutFieldName;
        private System.Windows.Forms.ErrorProvider m_errorProvider;
    }
}
