namespace Mivotor.Chromeleon.CustomVariableManager
{
    partial class CustomVariablesBrowser
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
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
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomVariablesBrowser));
            this.m_CustomFields = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
            this.m_FormBackgroundPanel = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.m_DataVaultPicker = new Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker.DataVaultPicker.DataVaultPickerControl();
            this.m_Browse = new System.Windows.Forms.Button();
            this.m_TextBoxContainerType = new System.Windows.Forms.TextBox();
            this.m_LabelContainerType = new System.Windows.Forms.Label();
            this.m_CardPanel = new System.Windows.Forms.Panel();
            this.m_ErrorLabel = new System.Windows.Forms.Label();
            this.m_WaitingPanel = new System.Windows.Forms.Panel();
            this.m_Label = new System.Windows.Forms.Label();
            this.m_PictureBox = new System.Windows.Forms.PictureBox();
            this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.m_LayoutManager = new Syncfusion.Windows.Forms.Tools.CardLayout(this.components);
            this.m_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.m_CustomFields)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_FormBackgroundPanel)).BeginInit();
            this.m_FormBackgroundPanel.SuspendLayout();
            this.m_CardPanel.SuspendLayout();
            this.m_WaitingPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_LayoutManager)).BeginInit();
            this.SuspendLayout();
            // 
            // m_CustomFields
            // 
            resources.ApplyResources(this.m_CustomFields, "m_CustomFields");
            this.m_CustomFields.Appearance.AlternateRecordRowHeaderCell.Clickable = true;
            this.m_CustomFields.Appearance.RowHeaderCell.Clickable = true;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CustomFields, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_CustomFields.BackColor = System.Drawing.SystemColors.Window;
            this.m_LayoutManager.SetCardName(this.m_CustomFields, resources.GetString("m_CustomFields.CardName"));
            this.m_CustomFields.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.Default;
            this.m_CustomFields.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Black;
            this.m_CustomFields.IsDynamicData = false;
            this.m_CustomFields.MinimumSize = new System.Drawing.Size(509, 269);
            this.m_LayoutManager.SetMinimumSize(this.m_CustomFields, ((System.Drawing.Size)(resources.GetObject("m_CustomFields.MinimumSize"))));
            this.m_CustomFields.Name = "m_CustomFields";
            this.m_CustomFields.NestedTableGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_CustomFields.Office2007ScrollBars = true;
            this.m_CustomFields.Office2007ScrollBarsColorScheme = ((Syncfusion.Windows.Forms.Office2007ColorScheme)(-1));
            this.m_LayoutManager.SetPreferredSize(this.m_CustomFields, ((System.Drawing.Size)(resources.GetObject("m_CustomFields.PreferredSize"))));
            this.m_CustomFields.TableDescriptor.TableOptions.RowHeaderWidth = 22;
            this.m_CustomFields.TableOptions.AllowSortColumns = true;
            this.m_CustomFields.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_CustomFields.TopLevelGroupOptions.ShowCaption = false;
            this.m_CustomFields.TopLevelGroupOptions.ShowFilterBar = true;
            this.m_CustomFields.VersionInfo = "6.303.0.30";
            // 
            // m_FormBackgroundPanel
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_FormBackgroundPanel, Mivotor.Chromeleon.Help.HelpTopicId.Console_Data_CustomVariables);
            this.m_FormBackgroundPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
            this.m_FormBackgroundPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.m_FormBackgroundPanel.Controls.Add(this.m_DataVaultPicker);
            this.m_FormBackgroundPanel.Controls.Add(this.m_Browse);
            this.m_FormBackgroundPanel.Controls.Add(this.m_TextBoxContainerType);
            this.m_FormBackgroundPanel.Controls.Add(this.m_LabelContainerType);
            this.m_FormBackgroundPanel.Controls.Add(this.m_CardPanel);
            resources.ApplyResources(this.m_FormBackgroundPanel, "m_FormBackgroundPanel");
            this.m_FormBackgroundPanel.Name = "m_FormBackgroundPanel";
            this.m_FormBackgroundPanel.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // m_DataVaultPicker
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_DataVaultPicker, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_DataVaultPicker.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.m_DataVaultPicker, "m_DataVaultPicker");
            this.m_DataVaultPicker.MaximumDropDownItems = 8;
            this.m_DataVaultPicker.MinimumSize = new System.Drawing.Size(0, 26);
            this.m_DataVaultPicker.Name = "m_DataVaultPicker";
            this.m_DataVaultPicker.ShowCm6DataSources = false;
            this.m_DataVaultPicker.ShowControllerVaults = false;
            this.m_DataVaultPicker.ShowFavoriteFilter = false;
            this.m_DataVaultPicker.ShowLockedDataSources = true;
            this.m_DataVaultPicker.SelectedDataSourceChanged += new System.EventHandler<Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker.DataVaultPicker.DataSourceChangedEventArgs>(this.OnSelectedDataSourceChanged);
            // 
            // m_Browse
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_Browse, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_Browse, "m_Browse");
            this.m_Browse.Name = "m_Browse";
            this.m_Browse.UseVisualStyleBackColor = true;
            this.m_Browse.Click += new System.EventHandler(this.OnBrowse);
            // 
            // m_TextBoxContainerType
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_TextBoxContainerType, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_TextBoxContainerType, "m_TextBoxContainerType");
            this.m_TextBoxContainerType.Name = "m_TextBoxContainerType";
            this.m_TextBoxContainerType.ReadOnly = true;
            this.m_TextBoxContainerType.TextChanged += new System.EventHandler(this.OnContainerTextChanged);
            this.m_TextBoxContainerType.MouseHover += new System.EventHandler(this.OnMouseHoverContainerType);
            // 
            // m_LabelContainerType
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_LabelContainerType, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.m_LabelContainerType, "m_LabelContainerType");
            this.m_LabelContainerType.BackColor = System.Drawing.Color.Transparent;
            this.m_LabelContainerType.Name = "m_LabelContainerType";
            // 
            // m_CardPanel
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CardPanel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_CardPanel.Controls.Add(this.m_ErrorLabel);
            this.m_CardPanel.Controls.Add(this.m_CustomFields);
            this.m_CardPanel.Controls.Add(this.m_WaitingPanel);
            resources.ApplyResources(this.m_CardPanel, "m_CardPanel");
            this.m_CardPanel.Name = "m_CardPanel";
            // 
            // m_ErrorLabel
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ErrorLabel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_ErrorLabel.BackColor = System.Drawing.SystemColors.Window;
            this.m_ErrorLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_LayoutManager.SetCardName(this.m_ErrorLabel, resources.GetString("m_ErrorLabel.CardName"));
            resources.ApplyResources(this.m_ErrorLabel, "m_ErrorLabel");
            this.m_ErrorLabel.MinimumSize = new System.Drawing.Size(35, 13);
            this.m_LayoutManager.SetMinimumSize(this.m_ErrorLabel, ((System.Drawing.Size)(resources.GetObject("m_ErrorLabel.MinimumSize"))));
            this.m_ErrorLabel.Name = "m_ErrorLabel";
            this.m_LayoutManager.SetPreferredSize(this.m_ErrorLabel, ((System.Drawing.Size)(resources.GetObject("m_ErrorLabel.PreferredSize"))));
            // 
            // m_WaitingPanel
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_WaitingPanel, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_WaitingPanel.BackColor = System.Drawing.SystemColors.Window;
            this.m_WaitingPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_LayoutManager.SetCardName(this.m_WaitingPanel, resources.GetString("m_WaitingPanel.CardName"));
            this.m_WaitingPanel.Controls.Add(this.m_Label);
            this.m_WaitingPanel.Controls.Add(this.m_PictureBox);
            resources.ApplyResources(this.m_WaitingPanel, "m_WaitingPanel");
            this.m_LayoutManager.SetMinimumSize(this.m_WaitingPanel, ((System.Drawing.Size)(resources.GetObject("m_WaitingPanel.MinimumSize"))));
            this.m_WaitingPanel.MinimumSize = new System.Drawing.Size(509, 269);
            this.m_WaitingPanel.Name = "m_WaitingPanel";
            this.m_LayoutManager.SetPreferredSize(this.m_WaitingPanel, ((System.Drawing.Size)(resources.GetObject("m_WaitingPanel.PreferredSize"))));
            // 
            // m_Label
            // 
            resources.ApplyResources(this.m_Label, "m_Label");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_Label, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_Label.Name = "m_Label";
            // 
            // m_PictureBox
            // 
            resources.ApplyResources(this.m_PictureBox, "m_PictureBox");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PictureBox, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.m_PictureBox.Image = global::Mivotor.Chromeleon.CustomVariableManager.Properties.Resources.Connecting;
            this.m_PictureBox.Name = "m_PictureBox";
            this.m_PictureBox.TabStop = false;
            // 
            // m_LayoutManager
            // 
            this.m_LayoutManager.ContainerControl = this.m_CardPanel;
            resources.ApplyResources(this.m_LayoutManager, "m_LayoutManager");
            // 
            // CustomVariablesBrowser
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.Console_Data_CustomVariables);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.m_FormBackgroundPanel);
            this.Name = "CustomVariablesBrowser";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.OnLoad);
            ((System.ComponentModel.ISupportInitialize)(this.m_CustomFields)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_FormBackgroundPanel)).EndInit();
            this.m_FormBackgroundPanel.ResumeLayout(false);
            this.m_FormBackgroundPanel.PerformLayout();
            this.m_CardPanel.ResumeLayout(false);
            this.m_WaitingPanel.ResumeLayout(false);
            this.m_WaitingPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_LayoutManager)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl m_CustomFields;
        private Mivotor.Common.Controls.FormBackgroundPanel m_FormBackgroundPanel;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
        private System.Windows.Forms.Panel m_CardPanel;
        private System.Windows.Forms.Panel m_WaitingPanel;
        private Syncfusion.Windows.Forms.Tools.CardLayout m_LayoutManager;
        private System.Windows.Forms.Label m_Label;
        private System.Windows.Forms.PictureBox m_PictureBox;
        private System.Windows.Forms.Label m_ErrorLabel;
        private System.Windows.Forms.Label m_LabelContainerType;
        private System.Windows.Forms.Button m_Browse;
        private System.Windows.Forms.TextBox m_TextBoxContainerType;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker.DataVaultPicker.DataVaultPickerControl m_DataVaultPicker;
        private System.Windows.Forms.ToolTip m_ToolTip;
    }
}
