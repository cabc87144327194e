/*
 * Shows a dialog for choosing a plot from a report template so it can be inserted. The left panel
 * lists template categories: a per-user plots folder, the default plot template file and an
 * optional extra page. Picking a template there renders its plots in the right panel. Selecting a
 * plot turns the insert button on and clearing it turns it off. Pressing insert raises
 * InsertButtonClicked, and the subscriber then reads SelectedPlotObject.
 */
#region Using directives

using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Controls;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

#endregion


namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
  public class InsertPlotForm : Office2007Form
  {
    #region Public Interface

    /// <summary>
    /// Uses the default plot template file and previews only plots without result charts.
    /// </summary>
    public InsertPlotForm(IDataPresentationEnvironment env)
      : this(env, DefaultPlotPath, PlotSelectionControl.PreviewOptions.OnlyPlotsWithoutResultCharts)
    {
    }

    /// <summary>
    /// The form for the plots of the default template file given (the result chart form passes its own
    /// file and shows only result charts).
    /// </summary>
    protected InsertPlotForm(IDataPresentationEnvironment env, string defaultTemplatePath, PlotSelectionControl.PreviewOptions options)
      : this()
    {
      // This runs after the private constructor, so it replaces the option set there.
      m_PlotSelectionControl.Options = options;
      // The designer enables this button, so it starts disabled here until OnPlotSelected sees a
      // plot.
      objectCreationFooterControl.Button1Enabled = false;

      Environment = env;
      // Must be set before AddTemplateCategories, which reads ContextHelper to find the extra
      // page.
      ContextHelper = new DataPresentationContextHelper(env.Context);

      // Initialize the template selection control.
      m_ReportTemplateSelectionControl.Environment = env;
      m_ReportTemplateSelectionControl.ReportTemplatePicked += OnReportTemplatePicked;

      // Initialize the plot selection control.
      m_PlotSelectionControl.PlotSelected += OnPlotSelected;

      // Add default plot templates folder
      AddTemplateCategories(defaultTemplatePath);
    }
    
    /// <summary>
    /// The plot currently chosen in the right panel, or null; InsertButtonClicked subscribers read
    /// it.
    /// </summary>
    public IPlotObject SelectedPlotObject
    {
      get { return m_PlotSelectionControl.SelectedPlotObject; }
    }
    /// <summary>
    /// The report template open in the designer. OnReportTemplatePicked compares it with the picked
    /// template so the plot control knows whether the two are the same.
    /// </summary>
    public IReportDefinition CurrentReportTemplate
    {
      get
      {
        return m_ReportTemplateSelectionControl.CurrentReportTemplateInReportDesigner;
      }
      set
      {
        m_ReportTemplateSelectionControl.CurrentReportTemplateInReportDesigner = value;
      }
    }
    #endregion

    #region Property

    private IDataPresentationEnvironment Environment { get; set; }
    private DataPresentationContextHelper ContextHelper { get; set; }

    #endregion

    #region Internal
    /// <summary>
    /// Built once, when the type is first used, from the application's startup folder.
    /// </summary>
    public static readonly string DefaultPlotPath = Path.Combine(Application.StartupPath, @"ReportDefinitionTemplates/DefaultPlots.cmbx");

    /// <summary>
    /// Returns false if either template is null; otherwise true only when both DataItem values
    /// compare equal with ==.
    /// </summary>
    internal static bool IsCurrentReportTemplateSelected(IReportDefinition currentReportTemplate, IReportDefinition selectedReportTemplate)
    {
      if (currentReportTemplate != null && selectedReportTemplate != null && currentReportTemplate.DataItem == selectedReportTemplate.DataItem)
      {
        return true;
      }
      return false;
    }
    #endregion

    #region Private

    /// <summary>
    /// Builds the layout: the designer controls come first, then the two selection controls are
    /// created in code and docked to fill the left and right panels.
    /// </summary>
    private InsertPlotForm()
    {
      InitializeComponent();

      m_ReportTemplateSelectionControl = new TemplateSelectionControl();
      // force the thumbnails view
      m_ReportTemplateSelectionControl.ListViewMode = ObjectPickerView.List;
      panelLeft.Controls.Add(m_ReportTemplateSelectionControl);
      m_ReportTemplateSelectionControl.Dock = DockStyle.Fill;
      m_ReportTemplateSelectionControl.ThumbnailSize = new Size(32, 32);

      m_PlotSelectionControl = new PlotSelectionControl();
      m_PlotSelectionControl.LabelNoSheetObjectFound = Resources.NoPlotFound;
      m_PlotSelectionControl.Options = PlotSelectionControl.PreviewOptions.OnlyPlotsWithoutResultCharts;
      
      panelRight.Controls.Add(m_PlotSelectionControl);
      m_PlotSelectionControl.Dock = DockStyle.Fill;
      this.m_PlotSelectionControl.TabStop = false;
    }

    /// <summary>
    /// Adds the categories in order: user folder, default file, then the extra page. The second
    /// argument is true for the user folder when it is added, and for the default file only when
    /// the user folder was not added. For example, if UserPlotsLocation is null or its folder name
    /// is empty, the default file gets true.
    /// </summary>
    private void AddTemplateCategories(string defaultTemplatePath)
    {
      bool userPlotFolderExist = false;
      // User specific folder
      if (LogonData.GlobalPolicies.UserPlotsLocation != null)
      {
        string userFolderName = TemplateSelectionControl.GetFolderName(LogonData.GlobalPolicies.UserPlotsLocation);
        if (!string.IsNullOrEmpty(userFolderName))
        {
          m_ReportTemplateSelectionControl.AddTemplateCategory(new TemplateCategoryInfo(userFolderName, LogonData.GlobalPolicies.UserPlotsLocation, TemplateCategoryInfo.TemplateView.TemplatePicker), true);
          userPlotFolderExist = true;
        }
      }

      // Default folder
      m_ReportTemplateSelectionControl.AddTemplateCategory(new TemplateCategoryInfo(Resources.InsertPlots_BraroTec, new Uri(defaultTemplatePath), TemplateCategoryInfo.TemplateView.TemplatePicker), !userPlotFolderExist);

      // Other page for future if we want to display other plot such as expected peaks 
      var otherPageUri = ReportTemplateCreationControl.GetOtherTemplatesUrl(ContextHelper);
      if (otherPageUri != null)
      {
        // This is the only category that uses the ObjectPicker view, and it always gets false.
        m_ReportTemplateSelectionControl.AddTemplateCategory(new TemplateCategoryInfo(Resources.InsertPlots_OtherPlots, otherPageUri, TemplateCategoryInfo.TemplateView.ObjectPicker), false);
      }
    }
    // Event: Raised when the ok button is clicked
    public event EventHandler InsertButtonClicked;
    #endregion

    #region Private event handler

    private void OnReportTemplatePicked(object sender, EventArgs eventArgs)
    {
      // The second argument to Render is always true. The third says whether the picked template
      // is the one open in the designer.
      m_PlotSelectionControl.Render(m_ReportTemplateSelectionControl.SelectedReportTemplate, true, IsCurrentReportTemplateSelected(CurrentReportTemplate, m_ReportTemplateSelectionControl.SelectedReportTemplate));
      // Only disables the button here; it is turned back on by OnPlotSelected when a plot is
      // chosen.
      if (m_ReportTemplateSelectionControl.SelectedReportTemplate == null)
      {
        objectCreationFooterControl.Button1Enabled = false;
      }
    }

    private void OnPlotSelected(object sender, EventArgs eventArgs)
    {
      if (SelectedPlotObject != null)
      {
        objectCreationFooterControl.Button1Enabled = true;
      }
      else
      {
        objectCreationFooterControl.Button1Enabled = false;
      }
    }

    /// <summary>
    /// Does not close the form; closing is left to the Close button or to the subscriber.
    /// </summary>
    private void OnInsertButtonClicked(object sender, EventArgs e)
    {
      if (InsertButtonClicked != null)
      {
        InsertButtonClicked(this, new EventArgs());
      }
    }
    private void OnCloseButtonClicked(object sender, EventArgs e)
    {
      Close();
    }

    private void OnHelpButtonClicked(object sender, CancelEventArgs e)
    {
      // Prevent the standard help button behavior: we do NOT want a context help
      e.Cancel = true;
      // Shows the topic linked to this form in InitializeComponent instead of the pointer-style
      // context help.
      simpleHelpManagerProvider.Manager.DisplayTopicId(this, simpleHelpManagerProvider.GetAssociatedHelpTopic(this));
    }

    /// <summary>
    /// Unhooks and disposes the two selection controls created in code, then nulls them so a later
    /// call skips them.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }

      if (m_ReportTemplateSelectionControl != null)
      {
        m_ReportTemplateSelectionControl.ReportTemplatePicked -= OnReportTemplatePicked;
        m_ReportTemplateSelectionControl.Dispose();
        m_ReportTemplateSelectionControl = null;
      }

      if (m_PlotSelectionControl != null)
      {
        m_PlotSelectionControl.PlotSelected -= OnPlotSelected;
        m_PlotSelectionControl.Dispose();
        m_PlotSelectionControl = null;
      }
      base.Dispose(disposing);
    }

    #endregion


    #region Windows Form Designer generated code
    
    /// <summary>
    /// Designer-generated layout. The footer's first button is wired to insert and its second to
    /// close, and the help button is wired to OnHelpButtonClicked.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertPlotForm));
      this.splitContainer = new Syncfusion.Windows.Forms.Tools.SplitContainerAdv();
      this.panelLeft = new Mivotor.Common.Controls.SimpleBackgroundPanel();
      this.panelRight = new Mivotor.Common.Controls.SimpleBackgroundPanel();
      this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
      this.objectCreationFooterControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ObjectCreationFooterControl();
      this.objectCreationHeaderControl = new Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.ObjectCreationHeaderControl();
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).BeginInit();
      this.splitContainer.Panel1.SuspendLayout();
      this.splitContainer.Panel2.SuspendLayout();
      this.splitContainer.SuspendLayout();
      this.SuspendLayout();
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
      this.splitContainer.Panel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(((Syncfusion.Drawing.GradientStyle)(4)), System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(194)))), ((int)(((byte)(203))))), System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(227)))), ((int)(((byte)(231))))));
      this.splitContainer.Panel1.Controls.Add(this.panelLeft);
      // 
      // splitContainer.Panel2
      // 
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.splitContainer.Panel2, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.splitContainer.Panel2.BackgroundColor = new Syncfusion.Drawing.BrushInfo(((Syncfusion.Drawing.GradientStyle)(4)), System.Drawing.Color.FromArgb(((int)(((byte)(190)))), ((int)(((byte)(194)))), ((int)(((byte)(203))))), System.Drawing.Color.FromArgb(((int)(((byte)(223)))), ((int)(((byte)(227)))), ((int)(((byte)(231))))));
      this.splitContainer.Panel2.Controls.Add(this.panelRight);
      this.splitContainer.SplitterDistance = 380;
      this.splitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Office2007;
      // 
      // panelLeft
      // 
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.panelLeft, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.panelLeft.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
      resources.ApplyResources(this.panelLeft, "panelLeft");
      this.panelLeft.Name = "panelLeft";
      this.panelLeft.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
      // 
      // panelRight
      // 
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.panelRight, Mivotor.Chromeleon.Help.HelpTopicId.None);
      this.panelRight.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(231)))), ((int)(((byte)(243)))), ((int)(((byte)(255)))));
      resources.ApplyResources(this.panelRight, "panelRight");
      this.panelRight.Name = "panelRight";
      this.panelRight.Office2007ColorSchema = Syncfusion.Windows.Forms.Office2007Theme.Default;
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
      // objectCreationHeaderControl
      // 
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.objectCreationHeaderControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
      resources.ApplyResources(this.objectCreationHeaderControl, "objectCreationHeaderControl");
      this.objectCreationHeaderControl.Icon = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.MorePlots_32x32;
      this.objectCreationHeaderControl.Name = "objectCreationHeaderControl";
      this.objectCreationHeaderControl.TabStop = false;
      // 
      // InsertPlotForm
      // 
      this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.RepDes_InsertPlot);
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.splitContainer);
      this.Controls.Add(this.objectCreationFooterControl);
      this.Controls.Add(this.objectCreationHeaderControl);
      this.HelpButton = true;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "InsertPlotForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelpButtonClicked);
      this.splitContainer.Panel1.ResumeLayout(false);
      this.splitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
      this.splitContainer.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion

    System.ComponentModel.IContainer components;
    /// <summary>
    /// Created in the private constructor rather than the designer, and released in Dispose.
    /// </summary>
    private TemplateSelectionControl m_ReportTemplateSelectionControl;
    private PlotSelectionControl m_PlotSelectionControl;
    private ObjectCreationHeaderControl objectCreationHeaderControl;
    private ObjectCreationFooterControl objectCreationFooterControl;
    private SplitContainerAdv splitContainer;
    private SimpleBackgroundPanel panelLeft;
    private SimpleBackgroundPanel panelRight;
    private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;
  }
}
