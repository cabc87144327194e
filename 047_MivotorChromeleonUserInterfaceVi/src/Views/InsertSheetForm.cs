/*
 * Lets the user pick a report template in the left pane, preview its sheets in the right pane, and
 * prepare a copy of the chosen sheet for insertion into the report design. Picking a template
 * renders it into the sheet selection control, and every selection change re-runs the
 * external-reference check that shows or hides the message bar. Pressing Insert computes a unique
 * sheet name, builds a report definition on a hidden spreadsheet, resolves the sheet by name and
 * raises InsertButtonClicked. Callers set CurrentReportTemplate, handle InsertButtonClicked, then
 * read SheetName and SelectedSheet.
 */
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public class InsertSheetForm : Syncfusion.Windows.Forms.Office2007Form
    {
        #region Instance Variables

        /// <summary>
        /// Left-pane picker whose SelectedReportTemplate and CurrentReportTemplateInReportDesigner
        /// drive every decision in this form.
        /// </summary>
        private TemplateSelectionControl m_ReportTemplateSelectionControl;
        private SheetSelectionControl m_SheetSelectionControl;
        /// <summary>
        /// Report definition built on the first Insert and reused by later Inserts until a new
        /// template is picked or CurrentReportTemplate is set; this form disposes it.
        /// </summary>
        private IReportDefinition m_OriginalPickedReportTemplate;
        /// <summary>
        /// Hidden spreadsheet created on the first Insert; its Workbook is the renderer for
        /// m_OriginalPickedReportTemplate, and it lives until the form is disposed.
        /// </summary>
        private FormulaOneSpreadsheet m_Spreadsheet;
        private string m_SheetName;
        /// <summary>
        /// Set while the right pane renders, so CurrentSheetChanged skips the external check during
        /// the render and OnReportTemplatePicked runs it once afterwards.
        /// </summary>
        private bool m_IsRendering;
        #endregion Instance Variables

        #region Constructor

        /// <summary>
        /// Builds both panes so the controls exist before the public constructor assigns the
        /// environment to them.
        /// </summary>
        private InsertSheetForm()
        {
            InitializeComponent();

            m_ReportTemplateSelectionControl = new TemplateSelectionControl();
            panelLeft.Controls.Add(m_ReportTemplateSelectionControl);
            m_ReportTemplateSelectionControl.Dock = DockStyle.Fill;
            m_ReportTemplateSelectionControl.ThumbnailSize = new System.Drawing.Size(92, 120);
            m_ReportTemplateSelectionControl.DrawThumbnailBorder = true;
            m_ReportTemplateSelectionControl.SetItemSpace(50);

            m_SheetSelectionControl = new SheetSelectionControl();
            m_SheetSelectionControl.LabelNoSheetObjectFound = Resources.NoReportTemplateFound;
            panelRight.Controls.Add(m_SheetSelectionControl);
            m_SheetSelectionControl.Dock = DockStyle.Fill;
            m_SheetSelectionControl.ViewScale = 50;
            m_SheetSelectionControl.TabStop = false;
            m_SheetSelectionControl.CurrentSheetChanged += new EventHandler(CurrentSheetChanged);
        }

        /// <summary>
        /// Stores the environment and context helper that OnLoad and the Insert handler rely on;
        /// ReportTemplatePicked is hooked only here, after the picker has its environment.
        /// </summary>
        public InsertSheetForm(IDataPresentationEnvironment env)
            : this()
        {
            Environment = env;
            ContextHelper = new DataPresentationContextHelper(env.Context);

            m_ReportTemplateSelectionControl.Environment = env;
            m_ReportTemplateSelectionControl.ReportTemplatePicked += new EventHandler(OnReportTemplatePicked);
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Null until an Insert gets past the CurrentReportTemplate check; afterwards it holds the
        /// unique name computed there.
        /// </summary>
        public string SheetName => m_SheetName;

        public ISheetDescription SelectedSheet
        {
            // Looks up, by name, the sheet currently shown in the selected template inside
            // m_OriginalPickedReportTemplate, and as a side effect makes it that definition's
            // current sheet; it is null when nothing has been built yet or no sheet has that name.
            // Each read repeats the lookup.
            get
            {
                ISheetDescription selectedSheet = null;

                // To update externals from the reference control to the report design sheet
                // SelectedReportTemplate is a reference control.
                // m_OriginalPickedReportTemplate is the corresponding sheet from the report design that we clone in OnInsertButtonClicked
                if (m_OriginalPickedReportTemplate != null && m_OriginalPickedReportTemplate.SheetCollection.ContainsKey(m_ReportTemplateSelectionControl.SelectedReportTemplate.CurrentSheet.Name))
                {
                    selectedSheet = m_OriginalPickedReportTemplate.SheetCollection[m_ReportTemplateSelectionControl.SelectedReportTemplate.CurrentSheet.Name];
                    if (selectedSheet != null)
                        m_OriginalPickedReportTemplate.CurrentSheet = selectedSheet;
                }
                return selectedSheet;

            }
        }

        #endregion

        #region Public Properties

        public IReportDefinition CurrentReportTemplate
        {
            get { return m_ReportTemplateSelectionControl.CurrentReportTemplateInReportDesigner; }
            // Replacing the designer template first detaches and disposes the definition built
            // from the old one. The external check runs only for a non-null value, so setting null
            // leaves the message bar as it was.
            set
            {
                if (m_OriginalPickedReportTemplate != null)
                {
                    m_OriginalPickedReportTemplate.Environment = null;
                    m_OriginalPickedReportTemplate.Dispose(false);
                    m_OriginalPickedReportTemplate = null;
                }

                m_ReportTemplateSelectionControl.CurrentReportTemplateInReportDesigner = value;
                if (value != null)
                {
                    // This will be call only when the sheet is loaded to the report design
                    // When the accepted ordered is selected, we can use the info from the control and not the report design document 
                    CheckExternalReferencesAndShowMessage();
                }
            }
        }

        private IDataPresentationEnvironment Environment { get; set; }

        private DataPresentationContextHelper ContextHelper { get; set; }
        #endregion

        #region private Methods
        /// <summary>
        /// True only when both templates exist and their DataItem values compare equal with ==,
        /// meaning the user picked the template that is already open in the designer.
        /// </summary>
        private bool IsCurrentReportTemplateInReportDesignerSelected()
        {
            if (m_ReportTemplateSelectionControl.CurrentReportTemplateInReportDesigner != null &&
                m_ReportTemplateSelectionControl.SelectedReportTemplate != null &&
                m_ReportTemplateSelectionControl.SelectedReportTemplate.DataItem == m_ReportTemplateSelectionControl.CurrentReportTemplateInReportDesigner.DataItem)
                return true;
            return false;
        }

        /// <summary>
        /// The warning appears only for a template other than the designer's whose current sheet
        /// has external references; in every other case the message is cleared and the bar hidden.
        /// </summary>
        private void CheckExternalReferencesAndShowMessage()
        {
            if (!IsCurrentReportTemplateInReportDesignerSelected()
                && m_ReportTemplateSelectionControl.SelectedReportTemplate != null
                && m_ReportTemplateSelectionControl.SelectedReportTemplate.CurrentSheet.HasExternalReferences)
            {
                messageBar.Message = Resources.InsertSheet_ExternalReferences;
                messageBar.Show();
            }
            else
            {
                messageBar.Message = string.Empty;
                messageBar.Hide();
            }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised at the end of an Insert, including after the sheet-not-found error box; it is not
        /// raised when CurrentReportTemplate is null.
        /// </summary>
        public event EventHandler InsertButtonClicked;

        private void OnLoad(object sender, EventArgs e)
        {
            // The user template folder is added only when the policy location is set and yields a
            // non-empty folder name. The default category is always added, and the other-templates
            // category only when a URL is returned.
            if (LogonData.GlobalPolicies.UserReportTemplatesLocation != null)
            {
                string folderName = TemplateSelectionControl.GetFolderName(LogonData.GlobalPolicies.UserReportTemplatesLocation);
                if (!string.IsNullOrEmpty(folderName)) { 
                    m_ReportTemplateSelectionControl.AddTemplateCategory(new TemplateCategoryInfo(
                        folderName, LogonData.GlobalPolicies.UserReportTemplatesLocation,
                        TemplateCategoryInfo.TemplateView.TemplatePicker), true);
                }
            }

            m_ReportTemplateSelectionControl.AddTemplateCategory(new TemplateCategoryInfo(Resources.CreateReportTemplate_BraroTec,
                new Uri(ReportTemplateCreationControl.DefaultReportTemplatePath), TemplateCategoryInfo.TemplateView.TemplatePicker), false);

            Uri otherTemplatesUrl = ReportTemplateCreationControl.GetOtherTemplatesUrl(ContextHelper);
            if (otherTemplatesUrl != null)
            {
                m_ReportTemplateSelectionControl.AddTemplateCategory(new TemplateCategoryInfo(Resources.CreateReportTemplate_OtherTemplates,
                    otherTemplatesUrl, TemplateCategoryInfo.TemplateView.ObjectPicker), true);
            }
        }

        private void OnReportTemplatePicked(object sender, EventArgs eventArgs)
        {
            messageBar.Hide();

            // The definition built for the previous pick no longer matches the selection, so it is
            // disposed here and rebuilt on the next Insert.
            if (m_OriginalPickedReportTemplate != null)
            {
                m_OriginalPickedReportTemplate.Dispose(false);
                m_OriginalPickedReportTemplate = null;
            }
            try
            {
                Cursor = Cursors.WaitCursor;
                m_IsRendering = true;
                m_SheetSelectionControl.Render(m_ReportTemplateSelectionControl.SelectedReportTemplate, false,
                                               InsertPlotForm.IsCurrentReportTemplateSelected(CurrentReportTemplate,
                                                                                              m_ReportTemplateSelectionControl.
                                                                                                  SelectedReportTemplate));
                // Insert stays disabled until a template is actually selected.
                objectCreationFooterControl.Button1Enabled = m_ReportTemplateSelectionControl.SelectedReportTemplate != null;
            }
            finally
            {
                m_IsRendering = false;
                // This sits in finally so the message bar and the cursor are reset even if Render
                // throws.
                CheckExternalReferencesAndShowMessage();
                Cursor = Cursors.Default;
            }
        }

        private void CurrentSheetChanged(object sender, EventArgs eventArgs)
        {
            // Render raises sheet changes of its own, and the finally block in
            // OnReportTemplatePicked already does this check.
            if (m_IsRendering)
                return;
            try
            {
                Cursor = Cursors.WaitCursor;
                CheckExternalReferencesAndShowMessage();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        private void OnInsertButtonClicked(object sender, EventArgs e)
        {
            // Without a designer template there is nothing to insert into and no renderer to name
            // the sheet, so the event is not raised.
            if(this.CurrentReportTemplate == null)
                return;

            // The selected sheet's name is made unique by the designer template's renderer, so an
            // inserted sheet does not clash with a sheet that is already in the design.
            m_SheetName = CurrentReportTemplate.Renderer.CreateUniqueSheetName(
                m_ReportTemplateSelectionControl.SelectedReportTemplate.CurrentSheet.Name);

            try
            {
                Cursor = Cursors.WaitCursor;

                // The definition is built only once per pick; later Inserts reuse it and its
                // hidden workbook.
                if (m_OriginalPickedReportTemplate == null)
                {
                    if (m_Spreadsheet == null)
                    {
                        m_Spreadsheet = new FormulaOneSpreadsheet();
                        m_Spreadsheet.Visible = false;
                    }

                    if (IsCurrentReportTemplateInReportDesignerSelected())
                    {
                        // Isolate the Sheet that we just instert in the report design (it's a clone from m_ReportTemplateSelectionControl.CurrentReportTemplateInReportDesigner)
                        // We will update this object with the possible property of the sheet refrence control (for exemple source of the external component)
                        m_OriginalPickedReportTemplate =
                            ((ICloneable)m_ReportTemplateSelectionControl.CurrentReportTemplateInReportDesigner).Clone() as IReportDefinition;
                        m_OriginalPickedReportTemplate.Environment = Environment;
                        m_OriginalPickedReportTemplate.Renderer = m_Spreadsheet.Workbook;
                    }
                    else
                    {
                        // This case we will have to set the external(s) when insert the sheet
                        m_OriginalPickedReportTemplate =
                            ReportDefinitionFactory.CreateReportDefinition(
                                m_ReportTemplateSelectionControl.SelectedReportTemplate.DataItem, Environment, null,
                                m_Spreadsheet.Workbook);

                        // Ordered Sheet from the Sheet Reference Control, we will not insert the smart link by default.
                        // The user will have to use the button "Open Sheet (edit)" to change the external reference.
                        SheetSelectionControl.RemoveSmartLinksInternal(m_OriginalPickedReportTemplate);
                    }

                }

                // set the external of the sheet that has to be inserted. There are 3 cases:
                // 1) The reference sheet is the Sheet that we just insert rendering
                // 2) The sheet is on the report design: do nothing
                // 3) The sheet is a reference sheet, we have to replace the external from the sheet: in SelectedSheet
                if (!IsCurrentReportTemplateInReportDesignerSelected() && SelectedSheet != null)
                {
                    // Case 3 only: the chosen sheet's external references are rewritten through
                    // its own renderer.
                    SelectedSheet.Renderer.ReplaceExternalReferences();
                }

                if (SelectedSheet == null)
                {
                    // The error is shown, but the code below still raises InsertButtonClicked, so
                    // handlers should check SelectedSheet for null.
                    MessageBox.Show(this, Resources.InsertSheet_SheetWasNotFound, Resources.CategoryName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            // Copying the delegate to a local before the null check keeps a handler that
            // unsubscribes in between from causing a null call.
            EventHandler handler = InsertButtonClicked;
            if (handler != null)
                handler(this, new EventArgs());
        }

        private void OnCloseButtonClicked(object sender, EventArgs e)
        {
            Close();
        }

        private void OnHelpButtonClicked(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            simpleHelpManagerProvider.Manager.DisplayTopicId(this, simpleHelpManagerProvider.GetAssociatedHelpTopic(this));
        }
        #endregion Events

        #region IDisposable Members
        /// <summary>
        /// The spreadsheet, the built definition and both panes are released whatever the value of
        /// disposing; the handlers are detached first so no events reach this form after it is
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (m_Spreadsheet != null)
            {
                m_Spreadsheet.Dispose();
                m_Spreadsheet = null;
            }

            if (m_OriginalPickedReportTemplate != null)
            {
                // Detached from the environment before disposal, in the same way the
                // CurrentReportTemplate setter does it.
                m_OriginalPickedReportTemplate.Environment = null;
                m_OriginalPickedReportTemplate.Dispose();
                m_OriginalPickedReportTemplate = null;
            }

            if (m_ReportTemplateSelectionControl != null)
            {
                m_ReportTemplateSelectionControl.ReportTemplatePicked -= new EventHandler(OnReportTemplatePicked);
                m_ReportTemplateSelectionControl.Dispose();
                m_ReportTemplateSelectionControl = null;
            }
            if (m_SheetSelectionControl != null)
            {
                m_SheetSelectionControl.CurrentSheetChanged -= new EventHandler(CurrentSheetChanged);
                m_SheetSelectionControl.Dispose();
                m_SheetSelectionControl = null;
            }
            base.Dispose(disposing);
        }
        #endregion // IDisposable Members
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertSheetForm));
            this.splitContainer = new Syncfusion.Windows.Forms.Tools.SplitContainerAdv();
            this.panelLeft = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.panelRight = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.objectCreationHeaderControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ObjectCreationHeaderControl();
            this.objectCreationFooterControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ObjectCreationFooterControl();
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.messageBar = new Mivotor.Common.Controls.MessageBar();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer
            // 
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.HotExpandLine = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(107)))), ((int)(((byte)(207)))));
            this.splitContainer.Name = "splitContainer";
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.splitContainer.Panel1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.splitContainer.Panel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(194)))), ((int)(((byte)(203))))), System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(227)))), ((int)(((byte)(231))))));
            this.splitContainer.Panel1.Controls.Add(this.panelLeft);
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.splitContainer.Panel2, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.splitContainer.Panel2.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(194)))), ((int)(((byte)(203))))), System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(227)))), ((int)(((byte)(231))))));
            this.splitContainer.Panel2.Controls.Add(this.panelRight);
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.splitContainer, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.splitContainer.SplitterDistance = 350;
            this.splitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Office2010;
            // 
            // panelLeft
            // 
            this.panelLeft.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            resources.ApplyResources(this.panelLeft, "panelLeft");
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.panelLeft, Mivotor.Chromeleon.Help.HelpTopicId.None);
            // 
            // panelRight
            // 
            this.panelRight.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            resources.ApplyResources(this.panelRight, "panelRight");
            this.panelRight.Name = "panelRight";
            this.panelRight.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.panelRight, Mivotor.Chromeleon.Help.HelpTopicId.None);
            // 
            // objectCreationHeaderControl
            // 
            resources.ApplyResources(this.objectCreationHeaderControl, "objectCreationHeaderControl");
            this.objectCreationHeaderControl.Icon = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.Sheet_32x32;
            this.objectCreationHeaderControl.Name = "objectCreationHeaderControl";
            this.objectCreationHeaderControl.TabStop = false;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.objectCreationHeaderControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            // 
            // objectCreationFooterControl
            // 
            this.objectCreationFooterControl.Button1Enabled = true;
            resources.ApplyResources(this.objectCreationFooterControl, "objectCreationFooterControl");
            this.objectCreationFooterControl.Button2Enabled = true;
            this.objectCreationFooterControl.Name = "objectCreationFooterControl";
            this.objectCreationFooterControl.Button1Clicked += new System.EventHandler(this.OnInsertButtonClicked);
            this.objectCreationFooterControl.Button2Clicked += new System.EventHandler(this.OnCloseButtonClicked);
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.objectCreationFooterControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            // 
            // messageBar
            // 
            resources.ApplyResources(this.messageBar, "messageBar");
            this.messageBar.Message = null;
            this.messageBar.Name = "messageBar";
            this.messageBar.TabStop = false;
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.messageBar, Mivotor.Chromeleon.Help.HelpTopicId.None);
            // 
            // InsertSheetForm
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.RepDes_InsertSheet);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.messageBar);
            this.Controls.Add(this.objectCreationHeaderControl);
            this.Controls.Add(this.objectCreationFooterControl);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InsertSheetForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpButtonClicked);
            this.Load += new System.EventHandler(this.OnLoad);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        private System.ComponentModel.IContainer components;

        private ObjectCreationHeaderControl objectCreationHeaderControl;
        private Syncfusion.Windows.Forms.Tools.SplitContainerAdv splitContainer;
        private Mivotor.Common.Controls.SimpleBackgroundPanel panelLeft;
        private Mivotor.Common.Controls.SimpleBackgroundPanel panelRight;
        private ObjectCreationFooterControl objectCreationFooterControl;
        private SimpleHelpManagerProvider simpleHelpManagerProvider;
        /// <summary>
        /// Shows or hides the external-reference warning that CheckExternalReferencesAndShowMessage
        /// sets.
        /// </summary>
        private MessageBar messageBar;
        #endregion
    }
}
