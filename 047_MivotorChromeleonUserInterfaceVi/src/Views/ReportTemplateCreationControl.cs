using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.Help;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// Two-pane control that lists template categories on the left and previews the picked template
    /// on the right; it raises OkButtonClicked and CancelButtonClicked and leaves closing to its
    /// host.
    /// </summary>
    public class ReportTemplateCreationControl : System.Windows.Forms.UserControl
    {
        #region Constructors

        /// <summary>
        /// Shared setup for both public constructors; each of them must still set up a context and
        /// then call AddTemplateCategories.
        /// </summary>
        private ReportTemplateCreationControl()
        {
            InitializeComponent();

            //Instantiate a template selection control and add it to the left panel of the SplitContainer.
            m_SelectionControl = new TemplateSelectionControl();
            panelLeft.Controls.Add(m_SelectionControl);
            m_SelectionControl.Dock = System.Windows.Forms.DockStyle.Fill;
            //Some special properties for the template selection control.
            m_SelectionControl.ThumbnailSize = new System.Drawing.Size(92, 120);
            m_SelectionControl.DrawThumbnailBorder = true;
            // The same gap is used both vertically and horizontally between thumbnails.
            m_SelectionControl.SetItemSpace(50); //50 Pixels for vertical and horizontal gap.

            //Instantiate a report template preview control and add it to the right panel of the SplitContainer.
            m_PreviewControl = new ReportTemplatePreviewControl();
            m_PreviewControl.LabelNoReportTemplateFound = Resources.NoReportTemplateFound;
            panelRight.Controls.Add(m_PreviewControl);
            m_PreviewControl.Dock = System.Windows.Forms.DockStyle.Fill;
            // Keeps the preview out of the tab order, although OnLoad still gives it focus
            // directly.
            m_PreviewControl.TabStop = false;

            // Subscribed only here and removed in Dispose, so these handlers are never attached
            // twice.
            m_SelectionControl.ReportTemplatePicked += OnReportTemplatePicked;
            m_SelectionControl.ReportTemplateDoublePicked += OnOnReportTemplateDoublePicked;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTemplateCreationControl"/> class.
        /// </summary>
        /// <param name="env">The data presentation environment in which the control is being shown.</param>
        public ReportTemplateCreationControl(IDataPresentationEnvironment env)
            : this()
        {
            Environment = env;
            // The context helper has to exist before AddTemplateCategories, because
            // GetOtherTemplatesUrl reads it to choose the third category.
            ContextHelper = new DataPresentationContextHelper(env.Context);

            // Set before the categories are added, so the thumbnails can be rendered against this
            // environment.
            m_SelectionControl.Environment = env;
            AddTemplateCategories();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportTemplateCreationControl"/> class.
        /// </summary>
        /// <param name="parentItem"></param>
        /// <param name="instrumentUri">The URI of the current instrument module, which is needed to invoke an object picker.</param>
        public ReportTemplateCreationControl(IParentItem parentItem, Uri instrumentUri)
            : this()
        {
            // SetLocation builds the environment and context helper itself and sets
            // m_CurrentLocation, so it must run before AddTemplateCategories, which needs both.
            SetLocation(parentItem.Url);
            // Only this constructor sets InstrumentUri; with the environment-based constructor it
            // stays null.
            InstrumentUri = instrumentUri;
            AddTemplateCategories();
        }

        #endregion Constructors

        #region Public Properties

        /// <summary>
        /// Returns the selected report template in the control.
        /// </summary>
        public Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition SelectedReportTemplate
        {
            get { return m_SelectionControl.SelectedReportTemplate; }
        }

        /// <summary>
        /// Gets or sets the current report template in the control.
        /// </summary>
        public Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition CurrentReportTemplate
        {
            get { return m_SelectionControl.CurrentReportTemplateInReportDesigner; }
            set { m_SelectionControl.CurrentReportTemplateInReportDesigner = value; }
        }

        /// <summary>
        /// If true, enables the cancel button for this control.
        /// </summary>
        public bool CancelButtonEnabled
        {
            // Button2 on the footer is the cancel button; Button1, the OK button, is driven by
            // OnReportTemplatePicked.
            get { return objectCreationFooterControl1.Button2Enabled; }
            set { objectCreationFooterControl1.Button2Enabled = value; }
        }

        #endregion Public Properties

        #region Private Properties

        /// <summary>
        /// Gets or sets the set of data item + context objects e.g. sample, chromatogram, peak,...
        /// Required to generate a report definition template preview.
        /// </summary>
        private IDataPresentationEnvironment Environment { get; set; }
        private DataPresentationContextHelper ContextHelper { get; set; }
        private Uri InstrumentUri { get; set; }

        #endregion Private Properties

        #region Private Helper Methods

        /// <summary>
        /// Adds different template categories and populates the control with the appropriate report template thumbnails.
        /// </summary>
        private void AddTemplateCategories()
        {
            // Attempt to find a report template selection that is specified by policy, and if so add it. If such a path
            // is found, we bypass creating a local BraroTec folder and use the policy-specified one.
            bool policiesSpecifiedTemplatesFound = false;
            // A location is set but GetFolderName may return nothing for it, in which case that
            // category is skipped and the default one is selected instead.
            if (LogonData.GlobalPolicies.UserReportTemplatesLocation != null)
            {
                string policyFolderName = TemplateSelectionControl.GetFolderName(LogonData.GlobalPolicies.UserReportTemplatesLocation);
                if (!string.IsNullOrEmpty(policyFolderName))
                {
                    m_SelectionControl.AddTemplateCategory(new TemplateCategoryInfo(policyFolderName, LogonData.GlobalPolicies.UserReportTemplatesLocation, TemplateCategoryInfo.TemplateView.TemplatePicker), isDefault: true);
                    policiesSpecifiedTemplatesFound = true;
                }
            }

            // Always added, whatever the policy. It is selected only when no policy category was
            // added, so at most one of the two starts out selected.
            m_SelectionControl.AddTemplateCategory(new TemplateCategoryInfo(Resources.CreateReportTemplate_BraroTec, new Uri(DefaultReportTemplatePath), TemplateCategoryInfo.TemplateView.TemplatePicker), isDefault: !policiesSpecifiedTemplatesFound);

            // Null only when there is no context helper and no root item, and in that case the
            // third category is left out.
            Uri otherTemplatesUrl = GetOtherTemplatesUrl(ContextHelper);
            if (otherTemplatesUrl != null)
            {
                // Check if the URL is the root item. If it is, redirect to our current location, since we cannot
                // access report templates at the root level.
                if ((m_CurrentLocation != null) && (otherTemplatesUrl.Equals(ItemCache.RootItem.Url)))
                    otherTemplatesUrl = m_CurrentLocation;
                // Opened through the object picker rather than listed as thumbnails.
                m_SelectionControl.AddTemplateCategory(new TemplateCategoryInfo(Resources.CreateReportTemplate_OtherTemplates, otherTemplatesUrl, TemplateCategoryInfo.TemplateView.ObjectPicker), isDefault: false);
            }
        }

        /// <summary>
        /// Puts the injection into the context along with a chromatogram and its first peak. A null
        /// injection only clears CurrentSample; the chromatogram and peak are left as they were.
        /// </summary>
        private void SetInjection(IInjection inj, String preferredChannel)
        {
            ContextHelper.CurrentSample = inj;
            if (inj != null)
            {
                // Determine the 'main' channel for this sequence.
                IChannel ch = null;
                // With no preferred channel, the first channel found on the injection is used; if
                // it has none, no chromatogram is set.
                if (string.IsNullOrEmpty(preferredChannel))
                {
                    // This sequence has no channel specified; find all inj channels and use them.
                    var channels = ChannelHelpers.GetChannelList(new List<IInjection> { inj }, true);
                    if (channels.Any())
                    {
                        ch = channels.First();
                    }
                }
                else
                {
                    // Set the context's channel to be what was specified from the query.
                    ch = new Channel(preferredChannel);
                }

                // Finally, set the current chromatogram in the context based upon our channel settings.
                if (ch != null)
                {
                    var chrom = inj.TryGetChromatogram(ch);

                    // Set even when TryGetChromatogram returns null, and in that case CurrentPeak
                    // is not touched.
                    ContextHelper.CurrentChromatogram = chrom;

                    if (chrom != null)
                        ContextHelper.CurrentPeak = chrom.Peaks.FirstOrDefault();
                }
            }
        }

        /// <summary>
        /// Builds a fresh environment from the item at the location. A sequence or an injection
        /// query fills the context; any other item type leaves it empty apart from the environment.
        /// </summary>
        private void SetLocation(Uri location)
        {
            // Set up the environment, create undo stacks.
            IDataPresentationEnvironment env = BatchReporting.Utilities.CreateEnvironment();
            // The stack name is specific to this control, which keeps its undo history apart from
            // other stacks in the environment.
            env.UndoRedo.ActivateStack("reporttemplatecreationcontrol");
            ContextHelper = new DataPresentationContextHelper(env.Context);

            // Get the data item at the specified location, it should be a sequence
            var item = ItemCache.GetItem(location);

            var seq = item as ISequence;
            if (seq != null)
            {
                ContextHelper.CurrentSequence = seq;
                ContextHelper.CurrentSampleList = seq.Injections;
                // An empty sequence keeps its sample list but gets no current injection,
                // chromatogram or peak.
                if (seq.Injections.Count> 0)
                    SetInjection(seq.Injections[0], seq.PreferredChannel);
            }
            else
            {
                var query = item as IInjectionQueryDataItem;
                if (query != null)
                {
                    // Setup the query.
                    ContextHelper.CurrentInjectionQuery = query;
                    InjectionQuery iq = new InjectionQuery();
                    // The query is run right away, so its result list is fixed at the moment the
                    // dialog opens.
                    var injections = iq.Execute(query, item.DataSource);

                    // Set the active context values based upon the first injection defined in the query results.
                    // It needs to set this even if the list is empty to avoid crashes from resulting null context items.
                    if (injections != null)
                    {
                        // Copied into a list so that it can be indexed and checked with Any.
                        ContextHelper.CurrentSampleList = new List<IInjection>(injections);
                        if (ContextHelper.CurrentSampleList.Any())
                            SetInjection(ContextHelper.CurrentSampleList[0], query.PreferredChannel);
                    }
                    else
                    {
                        ContextHelper.CurrentSampleList = null;
                        SetInjection(null, null);
                    }
                }
            }

            // Than set the created context to the selection and preview control.
            Environment = env;
            m_SelectionControl.Environment = env;

            // Keep track of our current location in the data tree
            m_CurrentLocation = location;

            // Refresh the preview for our current environment.
            if (SelectedReportTemplate != null)
            {
                SelectedReportTemplate.Environment = env;
                // The sheet has to be laid out and computed again before the preview is refreshed,
                // or the preview would still show the old context's data.
                SelectedReportTemplate.CurrentSheet.Render(RenderOptions.RenderAllSheetObjects);
                m_PreviewControl.Refresh();
            }
        }

        /// <summary>
        /// Order of preference: current sequence, then injection query, then the parent of the
        /// eWorkflow, then the data root. A null helper gives null.
        /// </summary>
        internal static Uri GetOtherTemplatesUrl(DataPresentationContextHelper contextHelper)
        {
            Uri otherTemplatesUrl = null;
            if (contextHelper != null)
            {
                if (contextHelper.CurrentSequence != null)
                {
                    otherTemplatesUrl = contextHelper.CurrentSequence.Url;
                }
                else if (contextHelper.CurrentInjectionQuery != null)
                {
                    otherTemplatesUrl = contextHelper.CurrentInjectionQuery.Url;
                }
                else if (contextHelper.CurrentEWorkflow != null)
                {
                    otherTemplatesUrl = contextHelper.CurrentEWorkflow.Parent.Url;
                }
                else if (ItemCache.RootItem != null)
                {
                    otherTemplatesUrl = ItemCache.RootItem.Url;
                }
            }
            return otherTemplatesUrl;
        }

        #endregion Private Helper Methods

        #region Events

        public event EventHandler OkButtonClicked;
        public event EventHandler CancelButtonClicked;

        #endregion Events

        #region UI Events

        private void OnLoad(object sender, EventArgs e)
        {
            /* Set the focus to the preview area. Otherwise the first item of the selectionControl would get focus
               and activate key examination. */
            m_PreviewControl.Focus();
        }

        private void OnReportTemplatePicked(object sender, EventArgs eventArgs)
        {
            //Set the selected report template to preview and activate the OK button.
            m_PreviewControl.Preview(SelectedReportTemplate);
            objectCreationFooterControl1.Button1Enabled = SelectedReportTemplate != null;
        }

        /// <summary>
        /// A double-click behaves exactly like pressing OK.
        /// </summary>
        private void OnOnReportTemplateDoublePicked(object sender, EventArgs eventArgs)
        {
            if (OkButtonClicked != null)
                OkButtonClicked(this, new EventArgs());
        }

        private void OnOkButtonClicked(object sender, EventArgs e)
        {
            if (OkButtonClicked != null)
                OkButtonClicked(this, new EventArgs());
        }

        private void OnCancelButtonClicked(object sender, EventArgs e)
        {
            if (CancelButtonClicked != null)
                CancelButtonClicked(this, new EventArgs());
        }

        /// <summary>
        /// Unhooks and disposes the child controls that were created in code, because they are not
        /// in the designer's components container. The fields are then nulled so a second call does
        /// nothing.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            if (m_SelectionControl != null)
            {
                m_SelectionControl.ReportTemplatePicked -= OnReportTemplatePicked;
                m_SelectionControl.ReportTemplateDoublePicked -= OnOnReportTemplateDoublePicked;
                m_SelectionControl.Dispose();
                m_SelectionControl = null;
            }

            if (m_PreviewControl != null)
            {
                m_PreviewControl.Dispose();
                m_PreviewControl = null;
            }

            base.Dispose(disposing);
        }

        #endregion Event Handlers

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportTemplateCreationControl));
            this.splitContainer = new Syncfusion.Windows.Forms.Tools.SplitContainerAdv();
            this.panelLeft = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.panelRight = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.objectCreationFooterControl1 = new ObjectCreationFooterControl();
            this.objectCreationHeaderControl = new ObjectCreationHeaderControl();
            this.simpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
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
            this.splitContainer.HotExpandLine = System.Drawing.Color.FromArgb(101, 107, 207);
            this.splitContainer.Name = "splitContainer";
            // 
            // splitContainer.Panel1
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.splitContainer.Panel1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.splitContainer.Panel1.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(190, 194, 203), System.Drawing.Color.FromArgb(223, 227, 231));
            this.splitContainer.Panel1.Controls.Add(this.panelLeft);
            // 
            // splitContainer.Panel2
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.splitContainer.Panel2, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.splitContainer.Panel2.BackgroundColor = new Syncfusion.Drawing.BrushInfo(Syncfusion.Drawing.GradientStyle.Vertical, System.Drawing.Color.FromArgb(190, 194, 203), System.Drawing.Color.FromArgb(223, 227, 231));
            this.splitContainer.Panel2.Controls.Add(this.panelRight);
            this.splitContainer.SplitterDistance = 583;
            this.splitContainer.Style = Syncfusion.Windows.Forms.Tools.Enums.Style.Office2007Silver;
            // 
            // panelLeft
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.panelLeft, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.panelLeft.BackColor = System.Drawing.Color.FromArgb(231, 243, 255);
            resources.ApplyResources(this.panelLeft, "panelLeft");
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Office2007ColorSchema = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            this.panelLeft.TabStop = true;
            // 
            // panelRight
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.panelRight, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.panelRight.BackColor = System.Drawing.Color.FromArgb(231, 243, 255);
            resources.ApplyResources(this.panelRight, "panelRight");
            this.panelRight.Name = "panelRight";
            this.panelRight.Office2007ColorSchema = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // objectCreationFooterControl1
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.objectCreationFooterControl1, Mivotor.Chromeleon.Help.HelpTopicId.None);
            this.objectCreationFooterControl1.Button1Enabled = true;
            resources.ApplyResources(this.objectCreationFooterControl1, "objectCreationFooterControl1");
            this.objectCreationFooterControl1.Button2Enabled = true;
            this.objectCreationFooterControl1.Name = "objectCreationFooterControl1";
            this.objectCreationFooterControl1.Button1Clicked += new System.EventHandler(this.OnOkButtonClicked);
            this.objectCreationFooterControl1.Button2Clicked += new System.EventHandler(this.OnCancelButtonClicked);
            // 
            // objectCreationHeaderControl
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this.objectCreationHeaderControl, Mivotor.Chromeleon.Help.HelpTopicId.None);
            resources.ApplyResources(this.objectCreationHeaderControl, "objectCreationHeaderControl");
            this.objectCreationHeaderControl.Icon = Resources.ReportDesigner_32x32;
            this.objectCreationHeaderControl.Name = "objectCreationHeaderControl";
            this.objectCreationHeaderControl.TabStop = false;
            // 
            // ReportTemplateCreationControl
            // 
            this.simpleHelpManagerProvider.SetAssociatedHelpTopic(this, Mivotor.Chromeleon.Help.HelpTopicId.RepDes_CreateReportTemplate);
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.Controls.Add(this.splitContainer);
            this.Controls.Add(this.objectCreationFooterControl1);
            this.Controls.Add(this.objectCreationHeaderControl);
            this.Name = "ReportTemplateCreationControl";
            resources.ApplyResources(this, "$this");
            this.Load += new System.EventHandler(this.OnLoad);
            this.splitContainer.Panel1.ResumeLayout(false);
            this.splitContainer.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer)).EndInit();
            this.splitContainer.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion Component Designer generated code

        #region Finals

        /// <summary>
        /// The default Report Template, that is shown when the create Report Template Dialog is opened.
        /// </summary>
        public static readonly string DefaultReportTemplatePath = Path.Combine(System.Windows.Forms.Application.StartupPath, "ReportDefinitionTemplates/" + "DefaultReportTemplates.cmbx");

        #endregion Finals

        #region Member Variables

        private TemplateSelectionControl                m_SelectionControl;

        private ReportTemplatePreviewControl            m_PreviewControl;

        /// <summary>
        /// Keeps track of our location in the data viewer. Used to direct the ObjectPicker dialog to the correct
        /// directory if the root item is chosen. Which item opened in the data viewer is not available through the
        /// context, but the parent item currently being show is passed to the form constructor.
        /// </summary>
        private Uri                                     m_CurrentLocation;

        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Tools.SplitContainerAdv splitContainer;
        private ObjectCreationFooterControl objectCreationFooterControl1;
        private ObjectCreationHeaderControl objectCreationHeaderControl;
        private Mivotor.Common.Controls.SimpleBackgroundPanel panelLeft;
        private Mivotor.Common.Controls.SimpleBackgroundPanel panelRight;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider simpleHelpManagerProvider;

        #endregion Member Variables

    }
}
