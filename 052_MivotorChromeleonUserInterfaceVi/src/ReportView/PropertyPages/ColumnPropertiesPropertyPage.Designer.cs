namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.PropertyPages
{
    partial class ColumnPropertiesPropertyPage
    {
        private System.ComponentModel.IContainer components = null;

        private Mivotor.Common.Controls.FormBackgroundPanel formBackgroundPanel;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox m_UnitTextBox;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox m_HeaderTextBox;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox m_FormulaTextBox;
        private System.Windows.Forms.Button m_HelpButton;
        private System.Windows.Forms.Button m_ParameterButton;
        private Syncfusion.Windows.Forms.Tools.ComboBoxAdv m_FormatComboBox;
        private Mivotor.Common.Controls.SpecialCaseComboBox m_ComponentComboBox;
        private Mivotor.Common.Controls.SpecialCaseComboBox m_ChannelComboBox;
        private Mivotor.Common.Controls.SeparatorLine m_ComponentSeparatorLine;
        private Mivotor.Common.Controls.SeparatorLine m_ChannelSeparatorLine;
        private Mivotor.Common.Controls.SeparatorLine m_FormatSeparatorLine;
        private Mivotor.Common.Controls.SeparatorLine m_UnitSeparatorLine;
        private Mivotor.Common.Controls.SeparatorLine m_HeaderSeparatorLine;
        private Mivotor.Common.Controls.SeparatorLine m_FormulaSeparatorLine;
        private System.Windows.Forms.Panel m_ExpressionPanel;
        private System.Windows.Forms.Panel m_HeaderPanel;
        private System.Windows.Forms.Panel m_UnitPanel;
        private System.Windows.Forms.Panel m_FormatPanel;
        private System.Windows.Forms.Panel m_ChannelPanel;
        private System.Windows.Forms.Panel m_ComponentPanel;
        private System.Windows.Forms.Panel m_InjectionPanel;
        private Mivotor.Common.Controls.SeparatorLine m_InjectionSeparatorLine;
        private Mivotor.Common.Controls.SpecialCaseComboBox m_InjectionComboBox;
        private Mivotor.Common.Controls.SeparatorLine m_SeparatorLineProperties;
        private Mivotor.Common.Controls.SeparatorLine m_SeparatorLineManagement;
        private System.Windows.Forms.ToolTip reportColumnToolTip;
        private System.Windows.Forms.Panel m_ColumnManagementPanel;
        private Syncfusion.Windows.Forms.ButtonAdv m_InsertColumnBtn;
        private Syncfusion.Windows.Forms.ButtonAdv m_NextColumnBtn;
        private Syncfusion.Windows.Forms.ButtonAdv m_AppendColumnBtn;
        private Syncfusion.Windows.Forms.ButtonAdv m_PrevColumnBtn;
        private Syncfusion.Windows.Forms.ButtonAdv m_DeleteColumnBtn;
        private Mivotor.Common.Controls.SeparatorLine m_AdvInjectionRowSeparatorLine;
        private Mivotor.Common.Controls.SeparatorLine m_AdvChannelRowSeparatorLine;
        private System.Windows.Forms.Label m_LabelReportColumns;
        private Mivotor.Common.Controls.SeparatorLine m_AdvComponentRowSeparatorLine;
        private Syncfusion.Windows.Forms.Tools.XPTaskBar m_AdvColPropsTaskBar;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox m_AdvComponentRowTextBox;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox m_AdvChannelRowTextBox;
        private Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox m_AdvInjectionRowTextBox;
        private System.Windows.Forms.TableLayoutPanel m_ColumnProperiesPanel;
        private System.Windows.Forms.Panel m_AdvColPropsPanel;
        private Syncfusion.Windows.Forms.Tools.XPTaskBarBox m_TaskBarBoxAdvancedProperties;
        private System.Windows.Forms.TableLayoutPanel m_AdvColPropsLayoutPanel;
        private System.Windows.Forms.Panel m_InjectionRowPanel;
        private System.Windows.Forms.Panel m_ChannelRowPanel;
        private System.Windows.Forms.Panel m_ComponentRowPanel;
        private System.Windows.Forms.Button m_CustomFormulaButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ColumnPropertiesPropertyPage));
            this.formBackgroundPanel = new Mivotor.Common.Controls.FormBackgroundPanel(this.components);
            this.m_ColumnProperiesPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_ComponentPanel = new System.Windows.Forms.Panel();
            this.m_ComponentSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ComponentComboBox = new Mivotor.Common.Controls.SpecialCaseComboBox();
            this.m_ChannelPanel = new System.Windows.Forms.Panel();
            this.m_ChannelSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ChannelComboBox = new Mivotor.Common.Controls.SpecialCaseComboBox();
            this.m_AdvColPropsPanel = new System.Windows.Forms.Panel();
            this.m_AdvColPropsLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_InjectionRowPanel = new System.Windows.Forms.Panel();
            this.m_AdvInjectionRowTextBox = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
            this.m_AdvInjectionRowSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ChannelRowPanel = new System.Windows.Forms.Panel();
            this.m_AdvChannelRowTextBox = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
            this.m_AdvChannelRowSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_ComponentRowPanel = new System.Windows.Forms.Panel();
            this.m_AdvComponentRowTextBox = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
            this.m_AdvComponentRowSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_AdvColPropsTaskBar = new Syncfusion.Windows.Forms.Tools.XPTaskBar();
            this.m_TaskBarBoxAdvancedProperties = new Syncfusion.Windows.Forms.Tools.XPTaskBarBox();
            this.m_InjectionPanel = new System.Windows.Forms.Panel();
            this.m_InjectionSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_InjectionComboBox = new Mivotor.Common.Controls.SpecialCaseComboBox();
            this.m_FormatPanel = new System.Windows.Forms.Panel();
            this.m_FormatSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_FormatComboBox = new Syncfusion.Windows.Forms.Tools.ComboBoxAdv();
            this.m_UnitPanel = new System.Windows.Forms.Panel();
            this.m_UnitSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_UnitTextBox = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
            this.m_HeaderPanel = new System.Windows.Forms.Panel();
            this.m_HeaderSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_HeaderTextBox = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
            this.m_ExpressionPanel = new System.Windows.Forms.Panel();
            this.m_CustomFormulaButton = new System.Windows.Forms.Button();
            this.m_FormulaSeparatorLine = new Mivotor.Common.Controls.SeparatorLine();
            this.m_FormulaTextBox = new Mivotor.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.FormulaTextBox();
            this.m_ParameterButton = new System.Windows.Forms.Button();
            this.m_HelpButton = new System.Windows.Forms.Button();
            this.m_ColumnManagementPanel = new System.Windows.Forms.Panel();
            this.m_InsertColumnBtn = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_NextColumnBtn = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_AppendColumnBtn = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_PrevColumnBtn = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_DeleteColumnBtn = new Syncfusion.Windows.Forms.ButtonAdv();
            this.m_LabelReportColumns = new System.Windows.Forms.Label();
            this.m_SeparatorLineManagement = new Mivotor.Common.Controls.SeparatorLine();
            this.m_SeparatorLineProperties = new Mivotor.Common.Controls.SeparatorLine();
            this.reportColumnToolTip = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel)).BeginInit();
            this.formBackgroundPanel.SuspendLayout();
            this.m_ColumnProperiesPanel.SuspendLayout();
            this.m_ComponentPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ComponentComboBox)).BeginInit();
            this.m_ChannelPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ChannelComboBox)).BeginInit();
            this.m_AdvColPropsPanel.SuspendLayout();
            this.m_AdvColPropsLayoutPanel.SuspendLayout();
            this.m_InjectionRowPanel.SuspendLayout();
            this.m_ChannelRowPanel.SuspendLayout();
            this.m_ComponentRowPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_AdvColPropsTaskBar)).BeginInit();
            this.m_AdvColPropsTaskBar.SuspendLayout();
            this.m_InjectionPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_InjectionComboBox)).BeginInit();
            this.m_FormatPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_FormatComboBox)).BeginInit();
            this.m_UnitPanel.SuspendLayout();
            this.m_HeaderPanel.SuspendLayout();
            this.m_ExpressionPanel.SuspendLayout();
            this.m_ColumnManagementPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // formBackgroundPanel
            // 
            resources.ApplyResources(this.formBackgroundPanel, "formBackgroundPanel");
            this.formBackgroundPanel.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.BackwardDiagonal, System.Drawing.Color.WhiteSmoke, System.Drawing.Color.FromArgb(231, 243, 255));
            this.formBackgroundPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Etched;
            this.formBackgroundPanel.Controls.Add(this.m_ColumnProperiesPanel);
            this.formBackgroundPanel.Controls.Add(this.m_ColumnManagementPanel);
            this.formBackgroundPanel.Controls.Add(this.m_LabelReportColumns);
            this.formBackgroundPanel.Controls.Add(this.m_SeparatorLineManagement);
            this.formBackgroundPanel.Controls.Add(this.m_SeparatorLineProperties);
            this.formBackgroundPanel.Name = "formBackgroundPanel";
            this.formBackgroundPanel.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            // 
            // m_ColumnProperiesPanel
            // 
            resources.ApplyResources(this.m_ColumnProperiesPanel, "m_ColumnProperiesPanel");
            this.m_ColumnProperiesPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_ColumnProperiesPanel.Controls.Add(this.m_ComponentPanel, 0, 6);
            this.m_ColumnProperiesPanel.Controls.Add(this.m_ChannelPanel, 0, 5);
            this.m_ColumnProperiesPanel.Controls.Add(this.m_AdvColPropsPanel, 0, 7);
            this.m_ColumnProperiesPanel.Controls.Add(this.m_InjectionPanel, 0, 4);
            this.m_ColumnProperiesPanel.Controls.Add(this.m_FormatPanel, 0, 3);
            this.m_ColumnProperiesPanel.Controls.Add(this.m_UnitPanel, 0, 2);
            this.m_ColumnProperiesPanel.Controls.Add(this.m_HeaderPanel, 0, 1);
            this.m_ColumnProperiesPanel.Controls.Add(this.m_ExpressionPanel, 0, 0);
            this.m_ColumnProperiesPanel.Name = "m_ColumnProperiesPanel";
            // 
            // m_ComponentPanel
            // 
            this.m_ComponentPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_ComponentPanel.Controls.Add(this.m_ComponentSeparatorLine);
            this.m_ComponentPanel.Controls.Add(this.m_ComponentComboBox);
            resources.ApplyResources(this.m_ComponentPanel, "m_ComponentPanel");
            this.m_ComponentPanel.Name = "m_ComponentPanel";
            // 
            // m_ComponentSeparatorLine
            // 
            resources.ApplyResources(this.m_ComponentSeparatorLine, "m_ComponentSeparatorLine");
            this.m_ComponentSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_ComponentSeparatorLine.Image = null;
            this.m_ComponentSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_ComponentSeparatorLine.Name = "m_ComponentSeparatorLine";
            this.m_ComponentSeparatorLine.TabStop = false;
            // 
            // m_ComponentComboBox
            // 
            resources.ApplyResources(this.m_ComponentComboBox, "m_ComponentComboBox");
            this.m_ComponentComboBox.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_ComponentComboBox.Name = "m_ComponentComboBox";
            this.m_ComponentComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ComponentComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_ComponentComboBox.TextValue = "";
            this.m_ComponentComboBox.TrimTrailingWhitespace = true;
            this.m_ComponentComboBox.ValueChangeCommitted += new System.EventHandler(this.OnComponentComboBoxValueChangeCommitted);
            this.m_ComponentComboBox.DropDown += new System.EventHandler(this.OnComponentComboBoxDropDown);
            // 
            // m_ChannelPanel
            // 
            this.m_ChannelPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_ChannelPanel.Controls.Add(this.m_ChannelSeparatorLine);
            this.m_ChannelPanel.Controls.Add(this.m_ChannelComboBox);
            resources.ApplyResources(this.m_ChannelPanel, "m_ChannelPanel");
            this.m_ChannelPanel.Name = "m_ChannelPanel";
            // 
            // m_ChannelSeparatorLine
            // 
            resources.ApplyResources(this.m_ChannelSeparatorLine, "m_ChannelSeparatorLine");
            this.m_ChannelSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_ChannelSeparatorLine.Image = null;
            this.m_ChannelSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_ChannelSeparatorLine.Name = "m_ChannelSeparatorLine";
            this.m_ChannelSeparatorLine.TabStop = false;
            // 
            // m_ChannelComboBox
            // 
            resources.ApplyResources(this.m_ChannelComboBox, "m_ChannelComboBox");
            this.m_ChannelComboBox.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_ChannelComboBox.Name = "m_ChannelComboBox";
            this.m_ChannelComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_ChannelComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_ChannelComboBox.TextValue = "";
            this.m_ChannelComboBox.TrimLeadingWhitespace = true;
            this.m_ChannelComboBox.TrimTrailingWhitespace = true;
            this.m_ChannelComboBox.ValueChangeCommitted += new System.EventHandler(this.OnChannelComboBoxValueChangeCommitted);
            this.m_ChannelComboBox.DropDown += new System.EventHandler(this.OnChannelComboBoxDropDown);
            // 
            // m_AdvColPropsPanel
            // 
            resources.ApplyResources(this.m_AdvColPropsPanel, "m_AdvColPropsPanel");
            this.m_AdvColPropsPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_AdvColPropsPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_AdvColPropsPanel.Controls.Add(this.m_AdvColPropsLayoutPanel);
            this.m_AdvColPropsPanel.Controls.Add(this.m_AdvColPropsTaskBar);
            this.m_AdvColPropsPanel.Name = "m_AdvColPropsPanel";
            // 
            // m_AdvColPropsLayoutPanel
            // 
            this.m_AdvColPropsLayoutPanel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.m_AdvColPropsLayoutPanel, "m_AdvColPropsLayoutPanel");
            this.m_AdvColPropsLayoutPanel.Controls.Add(this.m_InjectionRowPanel, 0, 0);
            this.m_AdvColPropsLayoutPanel.Controls.Add(this.m_ChannelRowPanel, 0, 1);
            this.m_AdvColPropsLayoutPanel.Controls.Add(this.m_ComponentRowPanel, 0, 2);
            this.m_AdvColPropsLayoutPanel.Name = "m_AdvColPropsLayoutPanel";
            // 
            // m_InjectionRowPanel
            // 
            this.m_InjectionRowPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_InjectionRowPanel.Controls.Add(this.m_AdvInjectionRowTextBox);
            this.m_InjectionRowPanel.Controls.Add(this.m_AdvInjectionRowSeparatorLine);
            resources.ApplyResources(this.m_InjectionRowPanel, "m_InjectionRowPanel");
            this.m_InjectionRowPanel.Name = "m_InjectionRowPanel";
            // 
            // m_AdvInjectionRowTextBox
            // 
            resources.ApplyResources(this.m_AdvInjectionRowTextBox, "m_AdvInjectionRowTextBox");
            this.m_AdvInjectionRowTextBox.BackColor = System.Drawing.Color.Transparent;
            this.m_AdvInjectionRowTextBox.Name = "m_AdvInjectionRowTextBox";
            this.m_AdvInjectionRowTextBox.OpenDialogButtonVisible = true;
            // 
            // m_AdvInjectionRowSeparatorLine
            // 
            resources.ApplyResources(this.m_AdvInjectionRowSeparatorLine, "m_AdvInjectionRowSeparatorLine");
            this.m_AdvInjectionRowSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_AdvInjectionRowSeparatorLine.Image = null;
            this.m_AdvInjectionRowSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_AdvInjectionRowSeparatorLine.Name = "m_AdvInjectionRowSeparatorLine";
            this.m_AdvInjectionRowSeparatorLine.TabStop = false;
            // 
            // m_ChannelRowPanel
            // 
            this.m_ChannelRowPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_ChannelRowPanel.Controls.Add(this.m_AdvChannelRowTextBox);
            this.m_ChannelRowPanel.Controls.Add(this.m_AdvChannelRowSeparatorLine);
            resources.ApplyResources(this.m_ChannelRowPanel, "m_ChannelRowPanel");
            this.m_ChannelRowPanel.Name = "m_ChannelRowPanel";
            // 
            // m_AdvChannelRowTextBox
            // 
            resources.ApplyResources(this.m_AdvChannelRowTextBox, "m_AdvChannelRowTextBox");
            this.m_AdvChannelRowTextBox.BackColor = System.Drawing.Color.Transparent;
            this.m_AdvChannelRowTextBox.Name = "m_AdvChannelRowTextBox";
            this.m_AdvChannelRowTextBox.OpenDialogButtonVisible = true;
            // 
            // m_AdvChannelRowSeparatorLine
            // 
            resources.ApplyResources(this.m_AdvChannelRowSeparatorLine, "m_AdvChannelRowSeparatorLine");
            this.m_AdvChannelRowSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_AdvChannelRowSeparatorLine.Image = null;
            this.m_AdvChannelRowSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_AdvChannelRowSeparatorLine.Name = "m_AdvChannelRowSeparatorLine";
            this.m_AdvChannelRowSeparatorLine.TabStop = false;
            // 
            // m_ComponentRowPanel
            // 
            this.m_ComponentRowPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_ComponentRowPanel.Controls.Add(this.m_AdvComponentRowTextBox);
            this.m_ComponentRowPanel.Controls.Add(this.m_AdvComponentRowSeparatorLine);
            resources.ApplyResources(this.m_ComponentRowPanel, "m_ComponentRowPanel");
            this.m_ComponentRowPanel.Name = "m_ComponentRowPanel";
            // 
            // m_AdvComponentRowTextBox
            // 
            resources.ApplyResources(this.m_AdvComponentRowTextBox, "m_AdvComponentRowTextBox");
            this.m_AdvComponentRowTextBox.BackColor = System.Drawing.Color.Transparent;
            this.m_AdvComponentRowTextBox.Name = "m_AdvComponentRowTextBox";
            this.m_AdvComponentRowTextBox.OpenDialogButtonVisible = true;
            // 
            // m_AdvComponentRowSeparatorLine
            // 
            resources.ApplyResources(this.m_AdvComponentRowSeparatorLine, "m_AdvComponentRowSeparatorLine");
            this.m_AdvComponentRowSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_AdvComponentRowSeparatorLine.Image = null;
            this.m_AdvComponentRowSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_AdvComponentRowSeparatorLine.Name = "m_AdvComponentRowSeparatorLine";
            this.m_AdvComponentRowSeparatorLine.TabStop = false;
            // 
            // m_AdvColPropsTaskBar
            // 
            this.m_AdvColPropsTaskBar.BorderColor = System.Drawing.Color.Black;
            this.m_AdvColPropsTaskBar.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_AdvColPropsTaskBar.Controls.Add(this.m_TaskBarBoxAdvancedProperties);
            resources.ApplyResources(this.m_AdvColPropsTaskBar, "m_AdvColPropsTaskBar");
            this.m_AdvColPropsTaskBar.MetroColor = System.Drawing.Color.FromArgb(17, 158, 218);
            this.m_AdvColPropsTaskBar.Name = "m_AdvColPropsTaskBar";
            this.m_AdvColPropsTaskBar.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_AdvColPropsTaskBar.Style = Syncfusion.Windows.Forms.Tools.XPTaskBarStyle.Office2007;
            // 
            // m_TaskBarBoxAdvancedProperties
            // 
            resources.ApplyResources(this.m_TaskBarBoxAdvancedProperties, "m_TaskBarBoxAdvancedProperties");
            this.m_TaskBarBoxAdvancedProperties.Collapsed = true;
            this.m_TaskBarBoxAdvancedProperties.HeaderFont = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
            this.m_TaskBarBoxAdvancedProperties.HeaderImageIndex = -1;
            this.m_TaskBarBoxAdvancedProperties.HitTaskBoxArea = false;
            this.m_TaskBarBoxAdvancedProperties.HotTrackColor = System.Drawing.Color.Empty;
            this.m_TaskBarBoxAdvancedProperties.Name = "m_TaskBarBoxAdvancedProperties";
            this.m_TaskBarBoxAdvancedProperties.CollapsedStateChanged += new System.EventHandler(this.OnTaskBarBoxAdvancedPropertiesCollapsedStateChanged);
            // 
            // m_InjectionPanel
            // 
            this.m_InjectionPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_InjectionPanel.Controls.Add(this.m_InjectionSeparatorLine);
            this.m_InjectionPanel.Controls.Add(this.m_InjectionComboBox);
            resources.ApplyResources(this.m_InjectionPanel, "m_InjectionPanel");
            this.m_InjectionPanel.Name = "m_InjectionPanel";
            // 
            // m_InjectionSeparatorLine
            // 
            resources.ApplyResources(this.m_InjectionSeparatorLine, "m_InjectionSeparatorLine");
            this.m_InjectionSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_InjectionSeparatorLine.Image = null;
            this.m_InjectionSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_InjectionSeparatorLine.Name = "m_InjectionSeparatorLine";
            this.m_InjectionSeparatorLine.TabStop = false;
            // 
            // m_InjectionComboBox
            // 
            resources.ApplyResources(this.m_InjectionComboBox, "m_InjectionComboBox");
            this.m_InjectionComboBox.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_InjectionComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.m_InjectionComboBox.Name = "m_InjectionComboBox";
            this.m_InjectionComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_InjectionComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_InjectionComboBox.TextValue = "";
            this.m_InjectionComboBox.ValueChangeCommitted += new System.EventHandler(this.OnInjectionComboBoxValueChangeCommitted);
            this.m_InjectionComboBox.DropDown += new System.EventHandler(this.OnInjectionComboBoxDropDown);
            // 
            // m_FormatPanel
            // 
            this.m_FormatPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_FormatPanel.Controls.Add(this.m_FormatSeparatorLine);
            this.m_FormatPanel.Controls.Add(this.m_FormatComboBox);
            resources.ApplyResources(this.m_FormatPanel, "m_FormatPanel");
            this.m_FormatPanel.Name = "m_FormatPanel";
            // 
            // m_FormatSeparatorLine
            // 
            resources.ApplyResources(this.m_FormatSeparatorLine, "m_FormatSeparatorLine");
            this.m_FormatSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_FormatSeparatorLine.Image = null;
            this.m_FormatSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_FormatSeparatorLine.Name = "m_FormatSeparatorLine";
            this.m_FormatSeparatorLine.TabStop = false;
            // 
            // m_FormatComboBox
            // 
            resources.ApplyResources(this.m_FormatComboBox, "m_FormatComboBox");
            this.m_FormatComboBox.BackColor = System.Drawing.Color.FromArgb(234, 242, 251);
            this.m_FormatComboBox.Name = "m_FormatComboBox";
            this.m_FormatComboBox.Office2007ColorTheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_FormatComboBox.Style = Syncfusion.Windows.Forms.VisualStyle.Office2007;
            this.m_FormatComboBox.SelectedValueChanged += new System.EventHandler(this.OnFormatComboBoxSelectedValueChanged);
            this.m_FormatComboBox.Validated += new System.EventHandler(this.OnFormatComboBoxValidated);
            // 
            // m_UnitPanel
            // 
            this.m_UnitPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_UnitPanel.Controls.Add(this.m_UnitSeparatorLine);
            this.m_UnitPanel.Controls.Add(this.m_UnitTextBox);
            resources.ApplyResources(this.m_UnitPanel, "m_UnitPanel");
            this.m_UnitPanel.Name = "m_UnitPanel";
            // 
            // m_UnitSeparatorLine
            // 
            resources.ApplyResources(this.m_UnitSeparatorLine, "m_UnitSeparatorLine");
            this.m_UnitSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_UnitSeparatorLine.Image = null;
            this.m_UnitSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_UnitSeparatorLine.Name = "m_UnitSeparatorLine";
            this.m_UnitSeparatorLine.TabStop = false;
            // 
            // m_UnitTextBox
            // 
            resources.ApplyResources(this.m_UnitTextBox, "m_UnitTextBox");
            this.m_UnitTextBox.BackColor = System.Drawing.Color.Transparent;
            this.m_UnitTextBox.Name = "m_UnitTextBox";
            this.m_UnitTextBox.OpenDialogButtonVisible = false;
            // 
            // m_HeaderPanel
            // 
            this.m_HeaderPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_HeaderPanel.Controls.Add(this.m_HeaderSeparatorLine);
            this.m_HeaderPanel.Controls.Add(this.m_HeaderTextBox);
            resources.ApplyResources(this.m_HeaderPanel, "m_HeaderPanel");
            this.m_HeaderPanel.Name = "m_HeaderPanel";
            // 
            // m_HeaderSeparatorLine
            // 
            resources.ApplyResources(this.m_HeaderSeparatorLine, "m_HeaderSeparatorLine");
            this.m_HeaderSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_HeaderSeparatorLine.Image = null;
            this.m_HeaderSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_HeaderSeparatorLine.Name = "m_HeaderSeparatorLine";
            this.m_HeaderSeparatorLine.TabStop = false;
            // 
            // m_HeaderTextBox
            // 
            resources.ApplyResources(this.m_HeaderTextBox, "m_HeaderTextBox");
            this.m_HeaderTextBox.BackColor = System.Drawing.Color.Transparent;
            this.m_HeaderTextBox.Name = "m_HeaderTextBox";
            this.m_HeaderTextBox.OpenDialogButtonVisible = false;
            // 
            // m_ExpressionPanel
            // 
            this.m_ExpressionPanel.BackColor = System.Drawing.Color.Transparent;
            this.m_ExpressionPanel.Controls.Add(this.m_CustomFormulaButton);
            this.m_ExpressionPanel.Controls.Add(this.m_FormulaSeparatorLine);
            this.m_ExpressionPanel.Controls.Add(this.m_FormulaTextBox);
            this.m_ExpressionPanel.Controls.Add(this.m_ParameterButton);
            this.m_ExpressionPanel.Controls.Add(this.m_HelpButton);
            resources.ApplyResources(this.m_ExpressionPanel, "m_ExpressionPanel");
            this.m_ExpressionPanel.Name = "m_ExpressionPanel";
            // 
            // m_CustomFormulaButton
            // 
            resources.ApplyResources(this.m_CustomFormulaButton, "m_CustomFormulaButton");
            this.m_CustomFormulaButton.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.AddFormula_16x16;
            this.m_CustomFormulaButton.Name = "m_CustomFormulaButton";
            this.reportColumnToolTip.SetToolTip(this.m_CustomFormulaButton, resources.GetString("m_CustomFormulaButton.ToolTip"));
            this.m_CustomFormulaButton.UseVisualStyleBackColor = true;
            this.m_CustomFormulaButton.Click += new System.EventHandler(this.OnCustomFormulaButtonClick);
            // 
            // m_FormulaSeparatorLine
            // 
            resources.ApplyResources(this.m_FormulaSeparatorLine, "m_FormulaSeparatorLine");
            this.m_FormulaSeparatorLine.BackColor = System.Drawing.Color.Transparent;
            this.m_FormulaSeparatorLine.Image = null;
            this.m_FormulaSeparatorLine.LineColor = System.Drawing.Color.LightGray;
            this.m_FormulaSeparatorLine.Name = "m_FormulaSeparatorLine";
            this.m_FormulaSeparatorLine.TabStop = false;
            // 
            // m_FormulaTextBox
            // 
            resources.ApplyResources(this.m_FormulaTextBox, "m_FormulaTextBox");
            this.m_FormulaTextBox.BackColor = System.Drawing.Color.Transparent;
            this.m_FormulaTextBox.Name = "m_FormulaTextBox";
            this.m_FormulaTextBox.OpenDialogButtonVisible = true;
            // 
            // m_ParameterButton
            // 
            resources.ApplyResources(this.m_ParameterButton, "m_ParameterButton");
            this.m_ParameterButton.Name = "m_ParameterButton";
            this.reportColumnToolTip.SetToolTip(this.m_ParameterButton, resources.GetString("m_ParameterButton.ToolTip"));
            this.m_ParameterButton.UseVisualStyleBackColor = true;
            this.m_ParameterButton.Click += new System.EventHandler(this.OnParameterButtonClick);
            // 
            // m_HelpButton
            // 
            resources.ApplyResources(this.m_HelpButton, "m_HelpButton");
            this.m_HelpButton.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.Help_16x16;
            this.m_HelpButton.Name = "m_HelpButton";
            this.reportColumnToolTip.SetToolTip(this.m_HelpButton, resources.GetString("m_HelpButton.ToolTip"));
            this.m_HelpButton.UseVisualStyleBackColor = true;
            this.m_HelpButton.Click += new System.EventHandler(this.OnHelpButtonClick);
            // 
            // m_ColumnManagementPanel
            // 
            resources.ApplyResources(this.m_ColumnManagementPanel, "m_ColumnManagementPanel");
            this.m_ColumnManagementPanel.Controls.Add(this.m_InsertColumnBtn);
            this.m_ColumnManagementPanel.Controls.Add(this.m_NextColumnBtn);
            this.m_ColumnManagementPanel.Controls.Add(this.m_AppendColumnBtn);
            this.m_ColumnManagementPanel.Controls.Add(this.m_PrevColumnBtn);
            this.m_ColumnManagementPanel.Controls.Add(this.m_DeleteColumnBtn);
            this.m_ColumnManagementPanel.Name = "m_ColumnManagementPanel";
            // 
            // m_InsertColumnBtn
            // 
            this.m_InsertColumnBtn.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.m_InsertColumnBtn.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.InsertColumn_16x16;
            resources.ApplyResources(this.m_InsertColumnBtn, "m_InsertColumnBtn");
            this.m_InsertColumnBtn.Name = "m_InsertColumnBtn";
            this.m_InsertColumnBtn.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.reportColumnToolTip.SetToolTip(this.m_InsertColumnBtn, resources.GetString("m_InsertColumnBtn.ToolTip"));
            this.m_InsertColumnBtn.Click += new System.EventHandler(this.OnBtnInsertColumnClick);
            // 
            // m_NextColumnBtn
            // 
            resources.ApplyResources(this.m_NextColumnBtn, "m_NextColumnBtn");
            this.m_NextColumnBtn.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.m_NextColumnBtn.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.NextColumn_16x16;
            this.m_NextColumnBtn.Name = "m_NextColumnBtn";
            this.m_NextColumnBtn.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.reportColumnToolTip.SetToolTip(this.m_NextColumnBtn, resources.GetString("m_NextColumnBtn.ToolTip"));
            this.m_NextColumnBtn.Click += new System.EventHandler(this.OnBtnNextColumnClick);
            // 
            // m_AppendColumnBtn
            // 
            this.m_AppendColumnBtn.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.m_AppendColumnBtn.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.AddColumn_16x16;
            resources.ApplyResources(this.m_AppendColumnBtn, "m_AppendColumnBtn");
            this.m_AppendColumnBtn.Name = "m_AppendColumnBtn";
            this.m_AppendColumnBtn.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.reportColumnToolTip.SetToolTip(this.m_AppendColumnBtn, resources.GetString("m_AppendColumnBtn.ToolTip"));
            this.m_AppendColumnBtn.Click += new System.EventHandler(this.OnBtnAppendColumnClick);
            // 
            // m_PrevColumnBtn
            // 
            resources.ApplyResources(this.m_PrevColumnBtn, "m_PrevColumnBtn");
            this.m_PrevColumnBtn.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.m_PrevColumnBtn.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.PreviousColumn_16x16;
            this.m_PrevColumnBtn.Name = "m_PrevColumnBtn";
            this.m_PrevColumnBtn.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.reportColumnToolTip.SetToolTip(this.m_PrevColumnBtn, resources.GetString("m_PrevColumnBtn.ToolTip"));
            this.m_PrevColumnBtn.Click += new System.EventHandler(this.OnBtnPreColumnClick);
            // 
            // m_DeleteColumnBtn
            // 
            this.m_DeleteColumnBtn.Appearance = Syncfusion.Windows.Forms.ButtonAppearance.Office2007;
            this.m_DeleteColumnBtn.Image = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Properties.Resources.DeleteColumn_16x16;
            resources.ApplyResources(this.m_DeleteColumnBtn, "m_DeleteColumnBtn");
            this.m_DeleteColumnBtn.Name = "m_DeleteColumnBtn";
            this.m_DeleteColumnBtn.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.reportColumnToolTip.SetToolTip(this.m_DeleteColumnBtn, resources.GetString("m_DeleteColumnBtn.ToolTip"));
            this.m_DeleteColumnBtn.Click += new System.EventHandler(this.OnBtnDeleteColumnClick);
            // 
            // m_LabelReportColumns
            // 
            resources.ApplyResources(this.m_LabelReportColumns, "m_LabelReportColumns");
            this.m_LabelReportColumns.Name = "m_LabelReportColumns";
            // 
            // m_SeparatorLineManagement
            // 
            resources.ApplyResources(this.m_SeparatorLineManagement, "m_SeparatorLineManagement");
            this.m_SeparatorLineManagement.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineManagement.Image = null;
            this.m_SeparatorLineManagement.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLineManagement.Name = "m_SeparatorLineManagement";
            this.m_SeparatorLineManagement.TabStop = false;
            // 
            // m_SeparatorLineProperties
            // 
            resources.ApplyResources(this.m_SeparatorLineProperties, "m_SeparatorLineProperties");
            this.m_SeparatorLineProperties.BackColor = System.Drawing.Color.Transparent;
            this.m_SeparatorLineProperties.Image = null;
            this.m_SeparatorLineProperties.LineColor = System.Drawing.Color.LightGray;
            this.m_SeparatorLineProperties.Name = "m_SeparatorLineProperties";
            this.m_SeparatorLineProperties.TabStop = false;
            // 
            // ColumnPropertiesPropertyPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.formBackgroundPanel);
            this.Name = "ColumnPropertiesPropertyPage";
            this.Load += new System.EventHandler(this.OnColumnPropertiesPropertyPageLoad);
            this.Layout += new System.Windows.Forms.LayoutEventHandler(this.OnColumnPropertiesPropertyPageLayout);
            ((System.ComponentModel.ISupportInitialize)(this.formBackgroundPanel)).EndInit();
            this.formBackgroundPanel.ResumeLayout(false);
            this.formBackgroundPanel.PerformLayout();
            this.m_ColumnProperiesPanel.ResumeLayout(false);
            this.m_ColumnProperiesPanel.PerformLayout();
            this.m_ComponentPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ComponentComboBox)).EndInit();
            this.m_ChannelPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_ChannelComboBox)).EndInit();
            this.m_AdvColPropsPanel.ResumeLayout(false);
            this.m_AdvColPropsLayoutPanel.ResumeLayout(false);
            this.m_InjectionRowPanel.ResumeLayout(false);
            this.m_ChannelRowPanel.ResumeLayout(false);
            this.m_ComponentRowPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_AdvColPropsTaskBar)).EndInit();
            this.m_AdvColPropsTaskBar.ResumeLayout(false);
            this.m_InjectionPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_InjectionComboBox)).EndInit();
            this.m_FormatPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_FormatComboBox)).EndInit();
            this.m_UnitPanel.ResumeLayout(false);
            this.m_HeaderPanel.ResumeLayout(false);
            this.m_ExpressionPanel.ResumeLayout(false);
            this.m_ColumnManagementPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
