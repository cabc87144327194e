using Mivotor.Chromeleon.CommonControls.ObjectProperties;
namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    internal partial class SequenceGeneralCtrl
    {
        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SequenceGeneralCtrl));
            this.label9 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.customTableLayoutPanel4 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.m_SaveLinkToPreferredDataPresentationLayout = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_SaveLinkToPreferredReportDefinition = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.label3 = new System.Windows.Forms.Label();
            this.m_PreferredReportDefinition = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_PreferredDataPresentationLayout = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_PreferredChannel = new CustomComboBox();
            this.m_SequenceLocationPath = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.VariableFormulaTextBox();
            this.m_SequenceName = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.VariableFormulaTextBox();
            this.m_SequenceGeneral = new System.Windows.Forms.GroupBox();
            this.customTableLayoutPanel3 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.customTableLayoutPanel1 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.m_AppendInjections = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_IncludeFooterBlock = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_IncludeBracketBlock = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_IncludeHeaderBlock = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_SequenceDescription = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.SlimMultilineVariableFormulaTextBox();
            this.label12 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.label11 = new System.Windows.Forms.Label();
            this.m_DataVault = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_SequenceLocationBrowse = new System.Windows.Forms.Button();
            this.label10 = new System.Windows.Forms.Label();
            this.m_CustomVariables = new Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl();
            this.m_SequenceProperties = new System.Windows.Forms.GroupBox();
            this.customTableLayoutPanel5 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.m_RemoveCustomVariable = new System.Windows.Forms.Button();
            this.m_AddCustomVariable = new System.Windows.Forms.Button();
            this.m_CustomVarsFormulasTabControl = new Syncfusion.Windows.Forms.Tools.TabControlAdv();
            this.m_CustomVariablesTabPage = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_CustomFormulasTabPage = new Syncfusion.Windows.Forms.Tools.TabPageAdv();
            this.m_CustomFormulasList = new Mivotor.Chromeleon.CommonControls.CustomFormulasList.CustomFormulasList();
            this.m_ErrorProvider = new System.Windows.Forms.ErrorProvider(this.components);
            this.m_SignatureProperties = new SignatureProperties();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.m_EnableSmartStartup = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.customTableLayoutPanel6 = new Mivotor.Common.Controls.CustomTableLayoutPanel();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.m_ConfigureNotifications = new System.Windows.Forms.Button();
            this.m_EnableNotifications = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.groupBox4.SuspendLayout();
            this.customTableLayoutPanel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_SaveLinkToPreferredDataPresentationLayout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SaveLinkToPreferredReportDefinition)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PreferredReportDefinition)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PreferredDataPresentationLayout)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PreferredChannel)).BeginInit();
            this.m_SequenceGeneral.SuspendLayout();
            this.customTableLayoutPanel3.SuspendLayout();
            this.customTableLayoutPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_AppendInjections)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_IncludeFooterBlock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_IncludeBracketBlock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_IncludeHeaderBlock)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_DataVault)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_CustomVariables)).BeginInit();
            this.m_SequenceProperties.SuspendLayout();
            this.customTableLayoutPanel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_CustomVarsFormulasTabControl)).BeginInit();
            this.m_CustomVarsFormulasTabControl.SuspendLayout();
            this.m_CustomVariablesTabPage.SuspendLayout();
            this.m_CustomFormulasTabPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).BeginInit();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_EnableSmartStartup)).BeginInit();
            this.customTableLayoutPanel6.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_EnableNotifications)).BeginInit();
            this.SuspendLayout();
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // groupBox4
            // 
            this.groupBox4.BackColor = System.Drawing.Color.Transparent;
            this.groupBox4.Controls.Add(this.customTableLayoutPanel4);
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // customTableLayoutPanel4
            // 
            resources.ApplyResources(this.customTableLayoutPanel4, "customTableLayoutPanel4");
            this.customTableLayoutPanel4.Controls.Add(this.m_SaveLinkToPreferredDataPresentationLayout, 0, 5);
            this.customTableLayoutPanel4.Controls.Add(this.m_SaveLinkToPreferredReportDefinition, 0, 2);
            this.customTableLayoutPanel4.Controls.Add(this.label3, 0, 0);
            this.customTableLayoutPanel4.Controls.Add(this.m_PreferredReportDefinition, 0, 1);
            this.customTableLayoutPanel4.Controls.Add(this.label8, 0, 3);
            this.customTableLayoutPanel4.Controls.Add(this.m_PreferredDataPresentationLayout, 0, 4);
            this.customTableLayoutPanel4.Controls.Add(this.label9, 0, 6);
            this.customTableLayoutPanel4.Controls.Add(this.m_PreferredChannel, 0, 7);
            this.customTableLayoutPanel4.Name = "customTableLayoutPanel4";
            // 
            // m_SaveLinkToPreferredDataPresentationLayout
            // 
            resources.ApplyResources(this.m_SaveLinkToPreferredDataPresentationLayout, "m_SaveLinkToPreferredDataPresentationLayout");
            this.m_SaveLinkToPreferredDataPresentationLayout.MetroColor = System.Drawing.Color.Empty;
            this.m_SaveLinkToPreferredDataPresentationLayout.Name = "m_SaveLinkToPreferredDataPresentationLayout";
            this.m_SaveLinkToPreferredDataPresentationLayout.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_SaveLinkToPreferredDataPresentationLayout.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_SaveLinkToPreferredDataPresentationLayout.ThemesEnabled = false;
            this.m_SaveLinkToPreferredDataPresentationLayout.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnSaveLinkToPreferredDataPresentationLayoutCheckChanged);
            // 
            // m_SaveLinkToPreferredReportDefinition
            // 
            resources.ApplyResources(this.m_SaveLinkToPreferredReportDefinition, "m_SaveLinkToPreferredReportDefinition");
            this.m_SaveLinkToPreferredReportDefinition.MetroColor = System.Drawing.Color.Empty;
            this.m_SaveLinkToPreferredReportDefinition.Name = "m_SaveLinkToPreferredReportDefinition";
            this.m_SaveLinkToPreferredReportDefinition.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_SaveLinkToPreferredReportDefinition.ThemesEnabled = false;
            this.m_SaveLinkToPreferredReportDefinition.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnSaveLinkToPreferredReportDefinitionCheckChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // m_PreferredReportDefinition
            // 
            resources.ApplyResources(this.m_PreferredReportDefinition, "m_PreferredReportDefinition");
            this.m_PreferredReportDefinition.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_PreferredReportDefinition.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_PreferredReportDefinition.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_PreferredReportDefinition.Name = "m_PreferredReportDefinition";
            this.m_PreferredReportDefinition.ShowImageInTextBox = true;
            this.m_PreferredReportDefinition.ShowImagesInComboListBox = true;
            this.m_PreferredReportDefinition.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_PreferredReportDefinition.SelectedIndexChanged += new System.EventHandler(this.OnPreferredReportDefinitionSelectedIndexChanged);
            // 
            // m_PreferredDataPresentationLayout
            // 
            resources.ApplyResources(this.m_PreferredDataPresentationLayout, "m_PreferredDataPresentationLayout");
            this.m_PreferredDataPresentationLayout.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_PreferredDataPresentationLayout.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_PreferredDataPresentationLayout.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_PreferredDataPresentationLayout.Name = "m_PreferredDataPresentationLayout";
            this.m_PreferredDataPresentationLayout.ShowImageInTextBox = true;
            this.m_PreferredDataPresentationLayout.ShowImagesInComboListBox = true;
            this.m_PreferredDataPresentationLayout.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_PreferredDataPresentationLayout.SelectedIndexChanged += new System.EventHandler(this.OnPreferredDataPresentationLayoutSelectedIndexChanged);
            // 
            // m_PreferredChannel
            // 
            resources.ApplyResources(this.m_PreferredChannel, "m_PreferredChannel");
            this.m_PreferredChannel.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_PreferredChannel.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_PreferredChannel.Name = "m_PreferredChannel";
            this.m_PreferredChannel.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_PreferredChannel.TextChanged += new System.EventHandler(this.OnPreferredChannelTextChanged);
            // 
            // m_SequenceLocationPath
            // 
            resources.ApplyResources(this.m_SequenceLocationPath, "m_SequenceLocationPath");
            this.m_SequenceLocationPath.BackColor = System.Drawing.Color.Transparent;
            this.m_SequenceLocationPath.CausesValidation = false;
            this.customTableLayoutPanel3.SetColumnSpan(this.m_SequenceLocationPath, 2);
            this.m_ErrorProvider.SetIconAlignment(this.m_SequenceLocationPath, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_SequenceLocationPath.IconAlignment"))));
            this.m_SequenceLocationPath.Name = "m_SequenceLocationPath";
            this.m_SequenceLocationPath.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Blue;
            this.m_SequenceLocationPath.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            // 
            // m_SequenceName
            // 
            resources.ApplyResources(this.m_SequenceName, "m_SequenceName");
            this.m_SequenceName.BackColor = System.Drawing.Color.Transparent;
            this.customTableLayoutPanel3.SetColumnSpan(this.m_SequenceName, 2);
            this.m_ErrorProvider.SetIconAlignment(this.m_SequenceName, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_SequenceName.IconAlignment"))));
            this.m_SequenceName.Name = "m_SequenceName";
            this.m_SequenceName.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Blue;
            this.m_SequenceName.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_SequenceName.Validating += new System.ComponentModel.CancelEventHandler(this.OnSequenceNameValidating);
            // 
            // m_SequenceGeneral
            // 
            this.m_SequenceGeneral.BackColor = System.Drawing.Color.Transparent;
            this.m_SequenceGeneral.Controls.Add(this.customTableLayoutPanel3);
            resources.ApplyResources(this.m_SequenceGeneral, "m_SequenceGeneral");
            this.m_SequenceGeneral.Name = "m_SequenceGeneral";
            this.customTableLayoutPanel6.SetRowSpan(this.m_SequenceGeneral, 4);
            this.m_SequenceGeneral.TabStop = false;
            // 
            // customTableLayoutPanel3
            // 
            resources.ApplyResources(this.customTableLayoutPanel3, "customTableLayoutPanel3");
            this.customTableLayoutPanel3.Controls.Add(this.customTableLayoutPanel1, 0, 8);
            this.customTableLayoutPanel3.Controls.Add(this.m_SequenceDescription, 0, 7);
            this.customTableLayoutPanel3.Controls.Add(this.label12, 0, 6);
            this.customTableLayoutPanel3.Controls.Add(this.m_SequenceLocationPath, 0, 3);
            this.customTableLayoutPanel3.Controls.Add(this.label1, 0, 2);
            this.customTableLayoutPanel3.Controls.Add(this.label11, 0, 0);
            this.customTableLayoutPanel3.Controls.Add(this.m_DataVault, 0, 1);
            this.customTableLayoutPanel3.Controls.Add(this.m_SequenceLocationBrowse, 1, 1);
            this.customTableLayoutPanel3.Controls.Add(this.label10, 0, 4);
            this.customTableLayoutPanel3.Controls.Add(this.m_SequenceName, 0, 5);
            this.customTableLayoutPanel3.Name = "customTableLayoutPanel3";
            // 
            // customTableLayoutPanel1
            // 
            resources.ApplyResources(this.customTableLayoutPanel1, "customTableLayoutPanel1");
            this.customTableLayoutPanel3.SetColumnSpan(this.customTableLayoutPanel1, 2);
            this.customTableLayoutPanel1.Controls.Add(this.m_AppendInjections, 0, 0);
            this.customTableLayoutPanel1.Controls.Add(this.m_IncludeFooterBlock, 1, 3);
            this.customTableLayoutPanel1.Controls.Add(this.m_IncludeBracketBlock, 1, 2);
            this.customTableLayoutPanel1.Controls.Add(this.m_IncludeHeaderBlock, 1, 1);
            this.customTableLayoutPanel1.Name = "customTableLayoutPanel1";
            // 
            // m_AppendInjections
            // 
            resources.ApplyResources(this.m_AppendInjections, "m_AppendInjections");
            this.m_AppendInjections.AutoHeight = true;
            this.customTableLayoutPanel1.SetColumnSpan(this.m_AppendInjections, 2);
            this.m_AppendInjections.MetroColor = System.Drawing.Color.Empty;
            this.m_AppendInjections.Name = "m_AppendInjections";
            this.m_AppendInjections.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_AppendInjections.ThemesEnabled = false;
            this.m_AppendInjections.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnAppendInjectionsCheckedChanged);
            // 
            // m_IncludeFooterBlock
            // 
            resources.ApplyResources(this.m_IncludeFooterBlock, "m_IncludeFooterBlock");
            this.m_IncludeFooterBlock.MetroColor = System.Drawing.Color.Empty;
            this.m_IncludeFooterBlock.Name = "m_IncludeFooterBlock";
            this.m_IncludeFooterBlock.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_IncludeFooterBlock.ThemesEnabled = false;
            this.m_IncludeFooterBlock.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnIncludeFooterBlockCheckedChanged);
            // 
            // m_IncludeBracketBlock
            // 
            resources.ApplyResources(this.m_IncludeBracketBlock, "m_IncludeBracketBlock");
            this.m_IncludeBracketBlock.MetroColor = System.Drawing.Color.Empty;
            this.m_IncludeBracketBlock.Name = "m_IncludeBracketBlock";
            this.m_IncludeBracketBlock.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_IncludeBracketBlock.ThemesEnabled = false;
            this.m_IncludeBracketBlock.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnIncludeBracketBlockCheckedChanged);
            // 
            // m_IncludeHeaderBlock
            // 
            resources.ApplyResources(this.m_IncludeHeaderBlock, "m_IncludeHeaderBlock");
            this.m_IncludeHeaderBlock.MetroColor = System.Drawing.Color.Empty;
            this.m_IncludeHeaderBlock.Name = "m_IncludeHeaderBlock";
            this.m_IncludeHeaderBlock.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_IncludeHeaderBlock.ThemesEnabled = false;
            this.m_IncludeHeaderBlock.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnIncludeHeaderBlockCheckedChanged);
            // 
            // m_SequenceDescription
            // 
            this.m_SequenceDescription.BackColor = System.Drawing.Color.Transparent;
            this.customTableLayoutPanel3.SetColumnSpan(this.m_SequenceDescription, 2);
            resources.ApplyResources(this.m_SequenceDescription, "m_SequenceDescription");
            this.m_ErrorProvider.SetIconAlignment(this.m_SequenceDescription, ((System.Windows.Forms.ErrorIconAlignment)(resources.GetObject("m_SequenceDescription.IconAlignment"))));
            this.m_SequenceDescription.Name = "m_SequenceDescription";
            this.m_SequenceDescription.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_SequenceDescription.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_SequenceDescription.TextChanged += new System.EventHandler(this.OnSequenceDescriptionTextChanged);
            this.m_SequenceDescription.Validating += new System.ComponentModel.CancelEventHandler(this.OnSequenceDescriptionValidating);
            // 
            // label12
            // 
            resources.ApplyResources(this.label12, "label12");
            this.customTableLayoutPanel3.SetColumnSpan(this.label12, 2);
            this.label12.Name = "label12";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.customTableLayoutPanel3.SetColumnSpan(this.label1, 2);
            this.label1.Name = "label1";
            // 
            // label11
            // 
            resources.ApplyResources(this.label11, "label11");
            this.customTableLayoutPanel3.SetColumnSpan(this.label11, 2);
            this.label11.Name = "label11";
            // 
            // m_DataVault
            // 
            this.m_DataVault.AllowNewText = false;
            resources.ApplyResources(this.m_DataVault, "m_DataVault");
            this.m_DataVault.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(234)))), ((int)(((byte)(242)))), ((int)(((byte)(251)))));
            this.m_DataVault.MetroColor = System.Drawing.Color.FromArgb(((int)(((byte)(17)))), ((int)(((byte)(158)))), ((int)(((byte)(218)))));
            this.m_DataVault.Name = "m_DataVault";
            this.m_DataVault.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_DataVault.SelectedIndexChanged += new System.EventHandler(this.OnDataVaultSelectedIndexChanged);
            this.m_DataVault.TextChanged += new System.EventHandler(this.OnDataVaultTextChanged);
            this.m_DataVault.Validating += new System.ComponentModel.CancelEventHandler(this.OnDataVaultValidating);
            // 
            // m_SequenceLocationBrowse
            // 
            resources.ApplyResources(this.m_SequenceLocationBrowse, "m_SequenceLocationBrowse");
            this.m_SequenceLocationBrowse.CausesValidation = false;
            this.m_SequenceLocationBrowse.Name = "m_SequenceLocationBrowse";
            this.m_SequenceLocationBrowse.UseVisualStyleBackColor = true;
            this.m_SequenceLocationBrowse.Click += new System.EventHandler(this.OnSequenceLocationBrowseClick);
            // 
            // label10
            // 
            resources.ApplyResources(this.label10, "label10");
            this.customTableLayoutPanel3.SetColumnSpan(this.label10, 2);
            this.label10.Name = "label10";
            // 
            // m_CustomVariables
            // 
            this.m_CustomVariables.Appearance.AnyRecordFieldCell.ShowButtons = Syncfusion.Windows.Forms.Grid.GridShowButtons.ShowCurrentCell;
            this.m_CustomVariables.BackColor = System.Drawing.SystemColors.Window;
            resources.ApplyResources(this.m_CustomVariables, "m_CustomVariables");
            this.m_CustomVariables.GridVisualStyles = Syncfusion.Windows.Forms.GridVisualStyles.Office2007Blue;
            this.m_CustomVariables.IsDynamicData = false;
            this.m_CustomVariables.Name = "m_CustomVariables";
            this.m_CustomVariables.NestedTableGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_CustomVariables.TopLevelGroupOptions.ShowAddNewRecordBeforeDetails = false;
            this.m_CustomVariables.TopLevelGroupOptions.ShowCaption = false;
            this.m_CustomVariables.VersionInfo = "6.102.0.34";
            // 
            // m_SequenceProperties
            // 
            this.m_SequenceProperties.BackColor = System.Drawing.Color.Transparent;
            this.customTableLayoutPanel6.SetColumnSpan(this.m_SequenceProperties, 2);
            this.m_SequenceProperties.Controls.Add(this.customTableLayoutPanel5);
            resources.ApplyResources(this.m_SequenceProperties, "m_SequenceProperties");
            this.m_SequenceProperties.Name = "m_SequenceProperties";
            this.m_SequenceProperties.TabStop = false;
            // 
            // customTableLayoutPanel5
            // 
            resources.ApplyResources(this.customTableLayoutPanel5, "customTableLayoutPanel5");
            this.customTableLayoutPanel5.Controls.Add(this.m_RemoveCustomVariable, 2, 1);
            this.customTableLayoutPanel5.Controls.Add(this.m_AddCustomVariable, 1, 1);
            this.customTableLayoutPanel5.Controls.Add(this.m_CustomVarsFormulasTabControl, 0, 0);
            this.customTableLayoutPanel5.Name = "customTableLayoutPanel5";
            // 
            // m_RemoveCustomVariable
            // 
            resources.ApplyResources(this.m_RemoveCustomVariable, "m_RemoveCustomVariable");
            this.m_RemoveCustomVariable.Name = "m_RemoveCustomVariable";
            this.m_RemoveCustomVariable.UseVisualStyleBackColor = true;
            this.m_RemoveCustomVariable.Click += new System.EventHandler(this.OnRemoveCustomVariableClick);
            // 
            // m_AddCustomVariable
            // 
            resources.ApplyResources(this.m_AddCustomVariable, "m_AddCustomVariable");
            this.m_AddCustomVariable.Name = "m_AddCustomVariable";
            this.m_AddCustomVariable.UseVisualStyleBackColor = true;
            this.m_AddCustomVariable.Click += new System.EventHandler(this.OnAddCustomVariableClick);
            // 
            // m_CustomVarsFormulasTabControl
            // 
            resources.ApplyResources(this.m_CustomVarsFormulasTabControl, "m_CustomVarsFormulasTabControl");
            this.m_CustomVarsFormulasTabControl.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_CustomVarsFormulasTabControl.BorderWidth = 0;
            this.customTableLayoutPanel5.SetColumnSpan(this.m_CustomVarsFormulasTabControl, 3);
            this.m_CustomVarsFormulasTabControl.Controls.Add(this.m_CustomVariablesTabPage);
            this.m_CustomVarsFormulasTabControl.Controls.Add(this.m_CustomFormulasTabPage);
            this.m_CustomVarsFormulasTabControl.Name = "m_CustomVarsFormulasTabControl";
            this.m_CustomVarsFormulasTabControl.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_CustomVarsFormulasTabControl.TabStyle = typeof(Syncfusion.Windows.Forms.Tools.TabRendererWhidbey);
            // 
            // m_CustomVariablesTabPage
            // 
            this.m_CustomVariablesTabPage.Controls.Add(this.m_CustomVariables);
            this.m_CustomVariablesTabPage.Image = null;
            this.m_CustomVariablesTabPage.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_CustomVariablesTabPage, "m_CustomVariablesTabPage");
            this.m_CustomVariablesTabPage.Name = "m_CustomVariablesTabPage";
            this.m_CustomVariablesTabPage.ShowCloseButton = true;
            this.m_CustomVariablesTabPage.ThemesEnabled = false;
            // 
            // m_CustomFormulasTabPage
            // 
            this.m_CustomFormulasTabPage.Controls.Add(this.m_CustomFormulasList);
            this.m_CustomFormulasTabPage.Image = null;
            this.m_CustomFormulasTabPage.ImageSize = new System.Drawing.Size(16, 16);
            resources.ApplyResources(this.m_CustomFormulasTabPage, "m_CustomFormulasTabPage");
            this.m_CustomFormulasTabPage.Name = "m_CustomFormulasTabPage";
            this.m_CustomFormulasTabPage.ShowCloseButton = true;
            this.m_CustomFormulasTabPage.ThemesEnabled = false;
            // 
            // m_CustomFormulasList
            // 
            this.m_CustomFormulasList.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.m_CustomFormulasList, "m_CustomFormulasList");
            this.m_CustomFormulasList.Name = "m_CustomFormulasList";
            this.m_CustomFormulasList.ShowAddNewRow = true;
            // 
            // m_ErrorProvider
            // 
            this.m_ErrorProvider.ContainerControl = this;
            // 
            // m_SignatureProperties
            // 
            resources.ApplyResources(this.m_SignatureProperties, "m_SignatureProperties");
            this.m_SignatureProperties.Name = "m_SignatureProperties";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.m_EnableSmartStartup);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // m_EnableSmartStartup
            // 
            resources.ApplyResources(this.m_EnableSmartStartup, "m_EnableSmartStartup");
            this.m_EnableSmartStartup.AutoHeight = true;
            this.m_EnableSmartStartup.MetroColor = System.Drawing.Color.Empty;
            this.m_EnableSmartStartup.Name = "m_EnableSmartStartup";
            this.m_EnableSmartStartup.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_EnableSmartStartup.ThemesEnabled = false;
            this.m_EnableSmartStartup.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnEnableSmartXCheckedChanged);
            // 
            // customTableLayoutPanel6
            // 
            resources.ApplyResources(this.customTableLayoutPanel6, "customTableLayoutPanel6");
            this.customTableLayoutPanel6.Controls.Add(this.groupBox4, 0, 0);
            this.customTableLayoutPanel6.Controls.Add(this.groupBox2, 0, 1);
            this.customTableLayoutPanel6.Controls.Add(this.m_SignatureProperties, 0, 2);
            this.customTableLayoutPanel6.Controls.Add(this.groupBox1, 0, 3);
            this.customTableLayoutPanel6.Controls.Add(this.m_SequenceProperties, 0, 4);
            this.customTableLayoutPanel6.Controls.Add(this.m_SequenceGeneral, 1, 0);
            this.customTableLayoutPanel6.Name = "customTableLayoutPanel6";
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.m_ConfigureNotifications);
            this.groupBox2.Controls.Add(this.m_EnableNotifications);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // m_ConfigureNotifications
            // 
            resources.ApplyResources(this.m_ConfigureNotifications, "m_ConfigureNotifications");
            this.m_ConfigureNotifications.CausesValidation = false;
            this.m_ConfigureNotifications.Name = "m_ConfigureNotifications";
            this.m_ConfigureNotifications.UseVisualStyleBackColor = true;
            this.m_ConfigureNotifications.Click += new System.EventHandler(this.OnConfigureNotificationsClick);
            // 
            // m_EnableNotifications
            // 
            this.m_EnableNotifications.AutoHeight = true;
            resources.ApplyResources(this.m_EnableNotifications, "m_EnableNotifications");
            this.m_EnableNotifications.MetroColor = System.Drawing.Color.Empty;
            this.m_EnableNotifications.Name = "m_EnableNotifications";
            this.m_EnableNotifications.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_EnableNotifications.ThemesEnabled = false;
            this.m_EnableNotifications.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnEnableNotificationsCheckChanged);
            // 
            // SequenceGeneralCtrl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            resources.ApplyResources(this, "$this");
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.Controls.Add(this.customTableLayoutPanel6);
            this.DoubleBuffered = true;
            this.Name = "SequenceGeneralCtrl";
            this.groupBox4.ResumeLayout(false);
            this.customTableLayoutPanel4.ResumeLayout(false);
            this.customTableLayoutPanel4.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_SaveLinkToPreferredDataPresentationLayout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_SaveLinkToPreferredReportDefinition)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PreferredReportDefinition)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PreferredDataPresentationLayout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PreferredChannel)).EndInit();
            this.m_SequenceGeneral.ResumeLayout(false);
            this.customTableLayoutPanel3.ResumeLayout(false);
            this.customTableLayoutPanel3.PerformLayout();
            this.customTableLayoutPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_AppendInjections)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_IncludeFooterBlock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_IncludeBracketBlock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_IncludeHeaderBlock)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_DataVault)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_CustomVariables)).EndInit();
            this.m_SequenceProperties.ResumeLayout(false);
            this.customTableLayoutPanel5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_CustomVarsFormulasTabControl)).EndInit();
            this.m_CustomVarsFormulasTabControl.ResumeLayout(false);
            this.m_CustomVariablesTabPage.ResumeLayout(false);
            this.m_CustomFormulasTabPage.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ErrorProvider)).EndInit();
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_EnableSmartStartup)).EndInit();
            this.customTableLayoutPanel6.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_EnableNotifications)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label label9;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.Label label3;
        private CustomComboBox m_PreferredChannel;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_PreferredDataPresentationLayout;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_PreferredReportDefinition;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.VariableFormulaTextBox m_SequenceLocationPath;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.VariableFormulaTextBox m_SequenceName;
        private System.Windows.Forms.GroupBox m_SequenceGeneral;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.Button m_SequenceLocationBrowse;
        private System.Windows.Forms.Label label11;
        private System.Windows.Forms.Label label10;
        private Syncfusion.Windows.Forms.Grid.Grouping.GridGroupingControl m_CustomVariables;
        private System.Windows.Forms.GroupBox m_SequenceProperties;
        private System.Windows.Forms.Button m_RemoveCustomVariable;
        private System.Windows.Forms.Button m_AddCustomVariable;
        private System.Windows.Forms.ErrorProvider m_ErrorProvider;
        private System.Windows.Forms.Label label1;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_DataVault;
        private SignatureProperties m_SignatureProperties;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_IncludeBracketBlock;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_IncludeFooterBlock;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_IncludeHeaderBlock;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_AppendInjections;
        private System.Windows.Forms.GroupBox groupBox1;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_EnableSmartStartup;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel1;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel4;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel3;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel5;
        private Syncfusion.Windows.Forms.Tools.TabControlAdv m_CustomVarsFormulasTabControl;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv m_CustomVariablesTabPage;
        private Syncfusion.Windows.Forms.Tools.TabPageAdv m_CustomFormulasTabPage;
        private Mivotor.Chromeleon.CommonControls.CustomFormulasList.CustomFormulasList m_CustomFormulasList;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.SlimMultilineVariableFormulaTextBox m_SequenceDescription;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_SaveLinkToPreferredDataPresentationLayout;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_SaveLinkToPreferredReportDefinition;
        private Mivotor.Common.Controls.CustomTableLayoutPanel customTableLayoutPanel6;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Button m_ConfigureNotifications;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_EnableNotifications;
    }
}
