/*
 * Runs a dialog where the user picks a report template on the left and then a report table inside
 * it on the right, and raises InsertButtonClicked so the caller can do the insertion. Picking a
 * template makes the right-hand control render it. Selecting a table enables the insert button;
 * losing the table or the template disables it again. Template categories come from three places:
 * a user location in the global policies, a default table file under the startup path, and an
 * other-templates location found through the context helper. Callers must use the constructor that
 * takes the environment, which chains to the private one that builds both child controls before
 * the events are wired.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    using System;
    using System.Windows.Forms;
    using Syncfusion.Windows.Forms;
    using Mivotor.Chromeleon.Common.UserManagement.Logon;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
    using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
    using Mivotor.Chromeleon.Help;

    /// <summary>
    /// Summary description for InsertReportTableForm.
    /// </summary>
    public class InsertReportTableForm : Office2007Form
    {
        #region Member Variables

        /// <summary>
        /// Resolved against the executable's startup folder and wrapped in a Uri for the default
        /// tables category.
        /// </summary>
        public static readonly string DefaultTablePath = System.IO.Path.Combine(Application.StartupPath, @"ReportDefinitionTemplates/DefaultTables.cmbx");
        private TemplateSelectionControl m_ReportTemplateSelectionControl;
        private ReportTableSelectionControl m_ReportTableSelectionControl;

        #endregion

        #region Constructors / Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="InsertReportTableForm"/> class.
        /// Required for Windows Forms Designer support
        /// </summary>
        private InsertReportTableForm()
        {
            //
            // Required for Windows Forms Designer support
            //
            InitializeComponent();
            // Both selection controls are built here rather than in InitializeComponent, so they
            // exist before the public constructor attaches handlers to them.
            m_ReportTemplateSelectionControl = new TemplateSelectionControl();
            m_ReportTemplateSelectionControl.ListViewMode = CommonControls.ObjectPicker.ObjectPickerView.List;
            panelLeft.Controls.Add(m_ReportTemplateSelectionControl);
            m_ReportTemplateSelectionControl.Dock = DockStyle.Fill;
            m_ReportTemplateSelectionControl.ThumbnailSize = new System.Drawing.Size(32, 32);

            // The right-hand control shows the sheets of the picked template and reports which
            // report table the cell selection touches.
            m_ReportTableSelectionControl = new ReportTableSelectionControl();
            m_ReportTableSelectionControl.LabelNoSheetObjectFound = Resources.NoTableFound;
            panelRight.Controls.Add(m_ReportTableSelectionControl);
            m_ReportTableSelectionControl.Dock = DockStyle.Fill;
            m_ReportTableSelectionControl.TabStop = false;
        }

        /// <summary>
        /// This is the plugin constructor
        /// </summary>
        public InsertReportTableForm(IDataPresentationEnvironment env) : this()
        {
            // The designer enables Button1, the insert button, so it is switched off here until a
            // table is selected.
            objectCreationFooterControl.Button1Enabled = false;

            //Process env
            Environment = env;
            // AddTemplateCategories reads ContextHelper, so it must be assigned before that call
            // below.
            ContextHelper = new DataPresentationContextHelper(env.Context);

            m_ReportTemplateSelectionControl.Environment = env;
            m_ReportTemplateSelectionControl.ReportTemplatePicked += OnReportTemplatePicked;

            m_ReportTableSelectionControl.ReportTableSelected += OnReportTableSelected;

            AddTemplateCategories();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Forwards to the table control, so it is null until the cell selection touches a report
        /// table.
        /// </summary>
        public IReportTableObject SelectedReportTableObject
        {
            get { return m_ReportTableSelectionControl.SelectedReportTableObject; }
        }

        /// <summary>
        /// The template open in the report designer, compared with each picked template to tell
        /// Render whether it is the current one.
        /// </summary>
        public IReportDefinition CurrentReportTemplate
        {
            get { return m_ReportTemplateSelectionControl.CurrentReportTemplateInReportDesigner; }
            set { m_ReportTemplateSelectionControl.CurrentReportTemplateInReportDesigner = value; }
        }

        #endregion Public Properties

        #region Private Properties

        private IDataPresentationEnvironment Environment { get; set; }
        private DataPresentationContextHelper ContextHelper { get; set; }

        #endregion Private Properties

        #region Private Methods

        private void AddTemplateCategories()
        {
            // Exactly one of the first two categories is added with true: the user folder when it
            // yields a folder name, otherwise the default tables.
            bool hasUserFolder = false;
            // User global
            if (LogonData.GlobalPolicies.UserReportTablesLocation != null)
            {
                var folderName = TemplateSelectionControl.GetFolderName(LogonData.GlobalPolicies.UserReportTablesLocation);

                // A null or empty folder name skips the user category, so the default tables keep
                // the true flag.
                if (!string.IsNullOrEmpty(folderName))
                {
                    m_ReportTemplateSelectionControl.AddTemplateCategory(new TemplateCategoryInfo(folderName, LogonData.GlobalPolicies.UserReportTablesLocation, TemplateCategoryInfo.TemplateView.TemplatePicker), true);
                    hasUserFolder = true;
                }
            }
            // The default tables
            m_ReportTemplateSelectionControl.AddTemplateCategory(new TemplateCategoryInfo(Resources.InsertTable_BraroTec, new Uri(DefaultTablePath), TemplateCategoryInfo.TemplateView.TemplatePicker), !hasUserFolder);
            // The cmbx directory
            Uri allTablesURL = ReportTemplateCreationControl.GetOtherTemplatesUrl(ContextHelper);
            // The other-tables category is added only when a location is found, and it uses the
            // object picker view instead of the template picker.
            if (allTablesURL != null)
            {
                m_ReportTemplateSelectionControl.AddTemplateCategory(new TemplateCategoryInfo(Resources.InsertTable_OtherTables, allTablesURL, TemplateCategoryInfo.TemplateView.ObjectPicker), false);
            }
        }

        #endregion

        #region Events

        public event EventHandler InsertButtonClicked;

        private void OnReportTemplatePicked(object sender, EventArgs eventArgs)
        {
            // Renders with the first sheet selected and passes whether the picked template is the
            // one open in the designer.
            m_ReportTableSelectionControl.Render(m_ReportTemplateSelectionControl.SelectedReportTemplate, true, InsertPlotForm.IsCurrentReportTemplateSelected(CurrentReportTemplate, m_ReportTemplateSelectionControl.SelectedReportTemplate));
            // A non-null template leaves the button state to OnReportTableSelected; with no
            // template the button is disabled here.
            if (m_ReportTemplateSelectionControl.SelectedReportTemplate == null)
            {
                objectCreationFooterControl.Button1Enabled = false;
            }
        }

        private void OnReportTableSelected(object sender, EventArgs eventArgs)
        {
            // Keeps the insert button tied to whether a table is currently selected.
            if (SelectedReportTableObject != null)
            {
                objectCreationFooterControl.Button1Enabled = true;
            }
            else
            {
                objectCreationFooterControl.Button1Enabled = false;
            }
        }

        private void OnInsertButtonClicked(object sender, EventArgs e)
        {
            // The null check covers a dialog shown with no subscriber.
            if (InsertButtonClicked != null)
            {
                InsertButtonClicked(this, new EventArgs());
            }
        }

        private void OnCloseButtonClicked(object sender, EventArgs e)
        {
            Close();
        }

        private void OnHelpButtonClicked(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling stops the form's default help-button behaviour, so the help topic is
            // opened directly instead.
            e.Cancel = true;
            this.simpleHelpManagerProvider.Manager.DisplayTopicId(this, simpleHelpManagerProvider.GetAssociatedHelpTopic(this));
        }

        #endregion

        #region Cleanup

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            // Unhooks each child control's event before disposing it, and nulls the field so a
            // second Dispose call skips it.
            if (m_ReportTemplateSelectionControl != null)
            {
                m_ReportTemplateSelectionControl.ReportTemplatePicked -= OnReportTemplatePicked;
                m_ReportTemplateSelectionControl.Dispose();
                m_ReportTemplateSelectionControl = null;
            }
            if (m_ReportTableSelectionControl != null)
            {
                m_ReportTableSelectionControl.ReportTableSelected -= OnReportTableSelected;
                m_ReportTableSelectionControl.Dispose();
                m_ReportTableSelectionControl = null;
            }
            base.Dispose(disposing);
        }

        #endregion Cleanup

        #region Windows Designer

        private System.ComponentModel.IContainer components;
        private ObjectCreationHeaderControl objectCreationHeaderControl1;
        /// <summary>
        /// Button1 raises OnInsertButtonClicked and Button2 closes the dialog, as wired in
        /// InitializeComponent.
        /// </summary>
        private ObjectCreationFooterControl objectCreationFooterControl;
        private Syncfusion.Windows.Forms.Tools.SplitContainerAdv splitContainer;
        private Mivotor.Common.Controls.SimpleBackgroundPanel panelLeft;
        private Mivotor.Common.Controls.SimpleBackgroundPanel panelRight;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertReportTableForm));
            this.objectCreationHeaderControl1 = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ObjectCreationHeaderControl();
            this.objectCreationFooterControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ObjectCreationFooterControl();
            this.splitContainer = new Syncfusion.Windows.Forms.Tools.SplitContainerAdv();
            this.panelLeft = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.panelRight = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
            this.splitContainer.Panel1.SuspendLayout();
            this.splitContainer.Panel2.SuspendLayout();
            this.splitContainer.SuspendLayout();
            this.SuspendLayout();
            // 
            // objectCreationHeaderControl1
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.objectCreationHeaderControl1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.objectCreationHeaderControl1, "objectCreationHeaderControl1");
            this.objectCreationHeaderControl1.Icon = Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.ReportTablesMisc_32x32;
            this.objectCreationHeaderControl1.Name = "objectCreationHeaderControl1";
            this.objectCreationHeaderControl1.TabStop = false;
            // 
            // objectCreationFooterControl
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.objectCreationFooterControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.objectCreationFooterControl.Button1Enabled = true;
            resources.ApplyResources(this.objectCreationFooterControl, "objectCreationFooterControl");
            this.objectCreationFooterControl.Button2Enabled = true;
            this.objectCreationFooterControl.Name = "objectCreationFooterControl";
            this.objectCreationFooterControl.Button1Clicked += new System.EventHandler(this.OnInsertButtonClicked);
            this.objectCreationFooterControl.Button2Clicked += new System.EventHandler(this.OnCloseButtonClicked);
            // 
            // splitContainer
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.splitContainer, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.splitContainer, "splitContainer");
            this.splitContainer.HotExpandLine = System.Drawing.Color.FromArgb(((int)(((byte)(101)))), ((int)(((byte)(107)))), ((int)(((byte)(207)))));
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.splitContainer.Panel1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.splitContainer.Panel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(194)))), ((int)(((byte)(203))))), System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(227)))), ((int)(((byte)(231))))));
            this.splitContainer.Panel1.Controls.Add(this.panelLeft);
            // 
            // splitContainer.Panel2
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.splitContainer.Panel2, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.splitContainer.Panel2.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(194)))), ((int)(((byte)(203))))), System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(227)))), ((int)(((byte)(231))))));
            this.splitContainer.Panel2.Controls.Add(this.panelRight);
            this.splitContainer.SplitterDistance = 368;
            this.splitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Office2007;
            // 
            // panelLeft
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.panelLeft, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.panelLeft.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            resources.ApplyResources(this.panelLeft, "panelLeft");
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // panelRight
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.panelRight, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.panelRight.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
            resources.ApplyResources(this.panelRight, "panelRight");
            this.panelRight.Name = "panelRight";
            this.panelRight.Office2007ColorSchema = ((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // InsertReportTableForm
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.RepDes_InsertReportTable);
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.objectCreationFooterControl);
            this.Controls.Add(this.objectCreationHeaderControl1);
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InsertReportTableForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpButtonClicked);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Windows Designer
    }
}
