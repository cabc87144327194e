/*
 * Runs a Windows Forms wizard in which the user picks custom variables to add, either by browsing
 * existing ones (the data vault master list, the current container, or injection or component
 * variables) or by defining a new one. Each radio button on the first page sets shared state:
 * ContainerType, m_BrowseType, the browser's container and field types, and the browse page's
 * title and description. It also points the first page's NextPage at either the browse page or the
 * new-variable page. When the browse page loads, the embedded browser is initialized with the
 * stored browse type, and both finish paths put their results into the browser's
 * SelectedCustomFields list. The Finish button follows a static StateChanged event, which the
 * constructor subscribes to and Dispose unsubscribes from.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.Data;

using Mivotor.Common.Utilities;

using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.CustomVariableManager.Properties;

namespace Mivotor.Chromeleon.CustomVariableManager
{ 
    /// <summary>
    /// The Custom Variable Manager Wizard
    /// </summary>
    public class CustomVariablesWizard : Office2007Form
    {
        #region Private Fields

        /// <summary>
        /// Embedded on the container page; its SelectedCustomFields list is what the wizard hands
        /// back to the caller.
        /// </summary>
        private CustomVariablesBrowser m_CustomVariablesBrowser;
        /// <summary>
        /// Only rebuilt when EnableAllContextOptions is set to false; OnMasterListSelected uses it
        /// as the browse page description in that mode.
        /// </summary>
        private string m_DataTypeText;
        private string m_ContainerTypeText;
        /// <summary>
        /// A clone of the caller's context; the browser created in the constructor receives the
        /// original object instead.
        /// </summary>
        private CustomVariablesContext m_Context;
        /// <summary>
        /// Written by the radio button handlers and read only when the container page loads, so the
        /// last radio clicked decides the browse mode.
        /// </summary>
        private BrowseType m_BrowseType;
        private bool m_EnableAllContextOptions;
        /// <summary>
        /// Keyed by MappingName; Dictionary.Add throws ArgumentException if two filtered fields
        /// share a mapping name.
        /// </summary>
        private readonly Dictionary<string, ICustomField> m_FilteredCustomFields = new Dictionary<string, ICustomField>();
        #endregion Private Fields

        #region Constructors

        /// <summary>
        /// Constructor for the Custom Variables Wizard.
        /// </summary>
        /// <param name="context">The context of the Custom Variables Expansion</param>
        public CustomVariablesWizard(CustomVariablesContext context)
        {
            if (context == null)
            {
                throw new ArgumentNullException("context");
            }

            // Must run before any designer control below is touched, because those fields are null
            // until it returns.
            InitializeComponent();
            m_PictureBox.Image = Properties.Resources.Custom_Variable_32x32;
            m_Context = context.Clone() as CustomVariablesContext;

            // Seeded here because the EnableAllContextOptions setter, called a few lines later,
            // reads ContainerType to build the container texts.
            ContainerType = m_Context.ContainerType;

            foreach (ICustomField customVariable in m_Context.FilteredFields)
            {
                m_FilteredCustomFields.Add(customVariable.MappingName, customVariable);
            }

            // Takes the banner label's location so the browser sits where that label is laid out.
            m_CustomVariablesBrowser = new CustomVariablesBrowser(context) {Location = m_ContainerLabel.Location};
            // Runs the setter, which hides the injection and component radios and builds the
            // context-specific texts; it depends on m_Context and ContainerType already being set.
            EnableAllContextOptions = false;
            m_ContainerPage.Controls.Add(m_CustomVariablesBrowser);
            
            // The browser is initialized lazily on page load, so it picks up the browse type and
            // types chosen on the first page.
            m_ContainerPage.PageLoad += OnContainerPageLoad;
            CustomVariableManagerHelper.StateChanged += OnStateChanged;
        }

        #endregion

        #region Private Properties

        /// <summary>
        /// The container whose variables are browsed: Global for the master list, Sequence in
        /// all-options mode, otherwise the context's container type.
        /// </summary>
        private CustomFieldContext ContainerType
        {
            get;
            set;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The collection of custom fields selected. 
        /// </summary>
        public IList<ICustomField> SelectedCustomFields
        {
            get
            {
                // Returns the browser's live list, so a field created on the new-variable page
                // lands in the same collection as browsed picks.
                return m_CustomVariablesBrowser.SelectedCustomFields;
            }
        }

        /// <summary>
        /// The context of the browser contained in the wizard
        /// </summary>
        public CustomVariablesContext Context
        {
            get
            {
                return m_Context;
            }
        }

        /// <summary>
        /// Whether the all options are available, or only the options specific to a container should be available.
        /// </summary>
        public bool EnableAllContextOptions
        {
            get
            {
                return m_EnableAllContextOptions;
            }
            set
            {
                // Recomputes the first page's radio texts and description; in the all-options
                // branch m_DataTypeText is left with whatever value it had before.
                m_EnableAllContextOptions = value;

                // The injection and component choices exist only in all-options mode.
                m_CustomInjectionVariable.Visible = m_EnableAllContextOptions;
                m_CustomComponentVariable.Visible = m_EnableAllContextOptions;

                if (m_EnableAllContextOptions)
                {
                    // The lowercased Sequence description fills both placeholders of the
                    // ContainerType resource.
                    var sequenceText = EnumHelper.GetEnumDescription(CustomFieldContext.Sequence).ToLowerInvariant();
                    m_ContainerTypeText = string.Format(CultureInfo.CurrentCulture, Properties.Resources.ContainerType,
                        sequenceText, sequenceText);

                    m_RadioButtonMasterList.Text = Properties.Resources.ImportFromDataVault;
                    m_RadioButtonContainerType.Text = m_ContainerTypeText;

                    m_CustomVariableSelectionPage.Description = Properties.Resources.AllContextSelectionPageDescription;
                }
                else
                {
                    // Lowercased enum descriptions of the field type and the container are
                    // combined with resource formats to label the radios and the page.
                    var contextText = EnumHelper.GetEnumDescription(m_Context.CustomFieldType).ToLowerInvariant();
                    var containerText = EnumHelper.GetEnumDescription(ContainerType).ToLowerInvariant();

                    m_DataTypeText = string.Format(CultureInfo.CurrentCulture, Properties.Resources.SelectTypeVariables,
                        Properties.Resources.DataVault.ToLowerInvariant(),
                        contextText);

                    m_ContainerTypeText = string.Format(CultureInfo.CurrentCulture, Properties.Resources.SelectTypeVariables,
                        containerText, containerText);

                    m_RadioButtonMasterList.Text = string.Format(CultureInfo.CurrentCulture, Properties.Resources.DataType,
                        contextText);

                    m_RadioButtonContainerType.Text = string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.ContainerType, contextText, containerText);

                    m_CustomVariableSelectionPage.Description = string.Format(CultureInfo.CurrentCulture,
                        Properties.Resources.SelectionPageDescription, contextText);
                }
            }
        }
        #endregion Public Properties

        #region Internal Properties

        internal bool FinishButtonEnabled
        {
            get
            {
                return m_WizardControl.FinishButton.Enabled;
            }
            set
            {
                m_WizardControl.FinishButton.Enabled = value;
            }
        }
        #endregion Internal Properties

        #region Private Methods

        /// <summary>
        /// Shared by the injection and component choices. ContainerType is reset to the context's
        /// container, while the browser receives the containerType argument and the browse mode
        /// becomes Container.
        /// </summary>
        private void InitializeContainerPage(CustomFieldContext containerType, CustomFieldContext customFieldType, string description)
        {
            ContainerType = m_Context.ContainerType;
            m_CustomVariablesBrowser.ContainerType = containerType;
            m_CustomVariablesBrowser.CustomFieldType = customFieldType;
            m_BrowseType = BrowseType.Container;

            m_ContainerPage.Title = EnumHelper.GetEnumDescription(containerType);
            // Strips mnemonic ampersands taken from radio button text, so a text such as "&Next"
            // is shown as "Next".
            m_ContainerPage.Description = description.Replace("&", string.Empty);

            // Redirects the current (selection) page's Next to the browse page, so the click
            // chooses where the wizard goes.
            m_WizardControl.SelectedWizardPage.NextPage = m_ContainerPage;
            // The wizard control takes the upcoming page's help topic, so help reflects the chosen
            // path before that page is shown.
            HelpTopicId topicId = m_SimpleHelpManagerProvider.GetAssociatedHelpTopic(m_ContainerPage);
            m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_WizardControl, topicId);

        }

        /// <summary>
        /// Null arguments are ignored; otherwise Finish enablement mirrors the event's boolean.
        /// </summary>
        private void OnStateChanged(object sender, DataEventArgs<bool> e)
        {
            if (e != null)
            {
                m_WizardControl.FinishButton.Enabled = e.Data;
            }
        }

        /// <summary>
        /// Validation applies only on the new-variable page. If it fails, the dialog stays open;
        /// otherwise it closes with OK.
        /// </summary>
        private void OnFinish(object sender, EventArgs e)
        {
            bool validated = true;
            if (m_WizardControl.SelectedWizardPage == m_NewCustomVariablePage)
            {
                validated = m_CustomVariableControl.ValidateInputs();
            }
            if (validated)
            {
                DialogResult = DialogResult.OK;
                Close();
            }
        }

        private void OnCancel(object sender, EventArgs e)
        {
            // Discards the browser's selection before closing, so a cancelled run carries no picks
            // back.
            m_CustomVariablesBrowser.ClearSelectedCustomFields();
            Close();
        }

        /// <summary>
        /// Rearranges the buttons into Back, Finish and Cancel columns 0 to 2, and moves Cancel
        /// right after Finish in tab order.
        /// </summary>
        private void OnNext(object sender, EventArgs e)
        {
            m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.BackButton).GridPosX = 0;
            m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.FinishButton).GridPosX = 1;
            m_WizardControl.GridBagLayout.GetConstraintsRef(m_WizardControl.CancelButton).GridPosX = 2;
            m_WizardControl.CancelButton.TabIndex = m_WizardControl.FinishButton.TabIndex + 1;

            // Focus goes to the new-variable control whichever page comes next.
            m_CustomVariableControl.Focus();
        }

        private void OnContainerPageFinish(object sender, EventArgs e)
        {
            // Commits the browsed selection when the browse page's Finish is clicked.
            m_CustomVariablesBrowser.AddSelectedCustomVariables();
        }

        private void OnNewCustomVariable(object sender, EventArgs e)
        {
            m_WizardControl.SelectedWizardPage.NextPage = m_NewCustomVariablePage;
            // Context choices in the new-variable control are allowed only when the wizard's
            // container is Global.
            m_CustomVariableControl.AllowContext = (m_Context.ContainerType == CustomFieldContext.Global);
            // Initialized with the cloned context, not the caller's original.
            m_CustomVariableControl.Initialize(m_Context);

            HelpTopicId topicId = m_SimpleHelpManagerProvider.GetAssociatedHelpTopic(m_NewCustomVariablePage);
            m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_WizardControl, topicId);
        }

        private void OnNewCustomVariableFinish(object sender, EventArgs e)
        {
            // Invalid input adds nothing; OnFinish then re-validates and keeps the dialog open.
            if (m_CustomVariableControl.ValidateInputs())
            {
                ICustomField customField = m_CustomVariableControl.CreateCustomField();
                m_CustomVariablesBrowser.SelectedCustomFields.Add(customField);
            }
        }

        /// <summary>
        /// Browses the Global master list. The field type also becomes Global only in all-options
        /// mode; otherwise the browser keeps its current field type.
        /// </summary>
        private void OnMasterListSelected(object sender, EventArgs e)
        {
            ContainerType = CustomFieldContext.Global;
            m_CustomVariablesBrowser.ContainerType = ContainerType;
            m_BrowseType = BrowseType.Master;

            m_ContainerPage.Title = Properties.Resources.DataVault;

            if (EnableAllContextOptions)
            {
                m_ContainerPage.Description = m_RadioButtonMasterList.Text;
                m_CustomVariablesBrowser.CustomFieldType = this.ContainerType;
            }
            else
            {
                m_ContainerPage.Description = m_DataTypeText;
            }

            // Done after both branches, because either description source may contain mnemonic
            // ampersands.
            m_ContainerPage.Description = m_ContainerPage.Description.Replace("&", string.Empty);

            m_WizardControl.SelectedWizardPage.NextPage = m_ContainerPage;
            HelpTopicId topicId = m_SimpleHelpManagerProvider.GetAssociatedHelpTopic(m_ContainerPage);
            m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_WizardControl, topicId);
        }

        /// <summary>
        /// In all-options mode, both the container and the field type are Sequence; otherwise the
        /// context's own container is browsed.
        /// </summary>
        private void OnContainerTypeSelected(object sender, EventArgs e)
        {
            m_BrowseType = BrowseType.Container;

            if (EnableAllContextOptions)
            {
                ContainerType = CustomFieldContext.Sequence;
                m_ContainerPage.Description = m_RadioButtonContainerType.Text;
                m_CustomVariablesBrowser.CustomFieldType = this.ContainerType;
            }
            else
            {
                ContainerType = m_Context.ContainerType;
                m_ContainerPage.Description = m_ContainerTypeText;
            }

            m_ContainerPage.Description = m_ContainerPage.Description.Replace("&", string.Empty);

            // Title and browser container are set after the branch, so both use the ContainerType
            // just chosen.
            m_ContainerPage.Title = EnumHelper.GetEnumDescription(ContainerType);
            m_CustomVariablesBrowser.ContainerType = ContainerType;
           
            m_WizardControl.SelectedWizardPage.NextPage = m_ContainerPage;
            HelpTopicId topicId = m_SimpleHelpManagerProvider.GetAssociatedHelpTopic(m_ContainerPage);
            m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(m_WizardControl, topicId);
        }

        private void OnInjectionTypeSelected(object sender, EventArgs e)
        {
            // Injection variables are browsed inside the Sequence container.
            InitializeContainerPage(CustomFieldContext.Sequence, CustomFieldContext.Injection, m_CustomInjectionVariable.Text);
        }

        private void OnComponentTypeSelected(object sender, EventArgs e)
        {
            // Component variables are browsed inside the ProcessingMethod container.
            InitializeContainerPage(CustomFieldContext.ProcessingMethod, CustomFieldContext.Component, m_CustomComponentVariable.Text);
        }

        private void OnContainerPageLoad(object sender, EventArgs e)
        {
            // Runs on every load of the browse page, so going back and picking another radio
            // reinitializes the browser with the new mode.
            m_CustomVariablesBrowser.Initialize(m_BrowseType);
        }

        private void OnHelp(object sender, CancelEventArgs e)
        {
            // Looks up the topic of the page currently shown, not the form-level topic.
            var helpTopicId = m_SimpleHelpManagerProvider.GetAssociatedHelpTopic(m_WizardControl.SelectedWizardPage);
            this.m_SimpleHelpManagerProvider.Manager.DisplayTopicId(m_WizardControl.SelectedWizardPage, helpTopicId);
            // Cancelling stops the default title-bar help button behaviour, which would otherwise
            // enter context-help cursor mode.
            e.Cancel = true;
        }

        #endregion Private Methods

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Detaching from the static event stops it from keeping a disposed form reachable
                // and updating its Finish button.
                CustomVariableManagerHelper.StateChanged -= OnStateChanged;
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer container that owns the help provider and the wizard pages, disposed with the
        /// form.
        /// </summary>
        private System.ComponentModel.IContainer components;

        private Syncfusion.Windows.Forms.Tools.WizardControl m_WizardControl;
        private System.Windows.Forms.PictureBox m_PictureBox;
        private Syncfusion.Windows.Forms.Tools.GradientPanel m_GradientPanel;
        private System.Windows.Forms.Label m_CustomVariableLabel;
        private System.Windows.Forms.Label m_ContainerLabel;
        private Syncfusion.Windows.Forms.Tools.WizardContainer m_WizardContainer;
        private Syncfusion.Windows.Forms.Tools.WizardControlPage m_CustomVariableSelectionPage;
        private Syncfusion.Windows.Forms.Tools.WizardControlPage m_ContainerPage;
        private System.Windows.Forms.RadioButton m_RadioButtonMasterList;
        private System.Windows.Forms.RadioButton m_RadioButtonContainerType;
        private System.Windows.Forms.RadioButton m_RadioButtonNewCustomVariable;
        private Syncfusion.Windows.Forms.Tools.WizardControlPage m_NewCustomVariablePage;
        private CustomVariableControl m_CustomVariableControl;
        private Mivotor.Chromeleon.Help.SimpleHelpManagerProvider m_SimpleHelpManagerProvider;
        private RadioButton m_CustomInjectionVariable;
        private RadioButton m_CustomComponentVariable;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Mivotor.Chromeleon.CustomVariableManager.CustomVariablesWizard));
            this.m_SimpleHelpManagerProvider = new Mivotor.Chromeleon.Help.SimpleHelpManagerProvider(this.components);
            this.m_WizardControl = new Syncfusion.Windows.Forms.Tools.WizardControl();
            this.m_GradientPanel = new Syncfusion.Windows.Forms.Tools.GradientPanel();
            this.m_PictureBox = new System.Windows.Forms.PictureBox();
            this.m_CustomVariableLabel = new System.Windows.Forms.Label();
            this.m_ContainerLabel = new System.Windows.Forms.Label();
            this.m_WizardContainer = new Syncfusion.Windows.Forms.Tools.WizardContainer();
            this.m_CustomVariableSelectionPage = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
            this.m_RadioButtonNewCustomVariable = new System.Windows.Forms.RadioButton();
            this.m_RadioButtonContainerType = new System.Windows.Forms.RadioButton();
            this.m_CustomInjectionVariable = new System.Windows.Forms.RadioButton();
            this.m_CustomComponentVariable = new System.Windows.Forms.RadioButton();
            this.m_RadioButtonMasterList = new System.Windows.Forms.RadioButton();
            this.m_ContainerPage = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
            this.m_NewCustomVariablePage = new Syncfusion.Windows.Forms.Tools.WizardControlPage(this.components);
            this.m_CustomVariableControl = new Mivotor.Chromeleon.CustomVariableManager.CustomVariableControl();
            ((System.ComponentModel.ISupportInitialize)(this.m_WizardControl)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_WizardControl.GridBagLayout)).BeginInit();
            this.m_WizardControl.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_GradientPanel)).BeginInit();
            this.m_GradientPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).BeginInit();
            this.m_WizardContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_CustomVariableSelectionPage)).BeginInit();
            this.m_CustomVariableSelectionPage.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ContainerPage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NewCustomVariablePage)).BeginInit();
            this.m_NewCustomVariablePage.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_SimpleHelpManagerProvider
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_WizardControl, ((Mivotor.Chromeleon.Help.HelpTopicId)(1306)));
            // 
            // m_WizardControl
            // 
            this.m_WizardControl.BackButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.BackButton.Anchor")));
            this.m_WizardControl.BackButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_WizardControl.BackButton.ImeMode")));
            this.m_WizardControl.BackButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.BackButton.Location")));
            this.m_WizardControl.BackButton.Name = "backButton";
            this.m_WizardControl.BackButton.Text = resources.GetString("m_WizardControl.BackButton.Text");
            this.m_WizardControl.Banner = null;
            this.m_WizardControl.BannerPanel = this.m_GradientPanel;
            this.m_WizardControl.CancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.CancelButton.Anchor")));
            this.m_WizardControl.CancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.m_WizardControl.CancelButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_WizardControl.CancelButton.ImeMode")));
            this.m_WizardControl.CancelButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.CancelButton.Location")));
            this.m_WizardControl.CancelButton.Name = "cancelButton";
            this.m_WizardControl.CancelButton.Text = resources.GetString("m_WizardControl.CancelButton.Text");
            this.m_WizardControl.Controls.Add(this.m_WizardContainer);
            this.m_WizardControl.Controls.Add(this.m_GradientPanel);
            this.m_WizardControl.Description = this.m_ContainerLabel;
            resources.ApplyResources(this.m_WizardControl, "m_WizardControl");
            this.m_WizardControl.FinishButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.FinishButton.Anchor")));
            this.m_WizardControl.FinishButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_WizardControl.FinishButton.ImeMode")));
            this.m_WizardControl.FinishButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.FinishButton.Location")));
            this.m_WizardControl.FinishButton.Name = "finishButton";
            this.m_WizardControl.FinishButton.Text = resources.GetString("m_WizardControl.FinishButton.Text");
            this.m_WizardControl.GridBagLayout.ContainerControl = this.m_WizardControl;
            this.m_WizardControl.HelpButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_WizardControl.HelpButton.ImeMode")));
            this.m_WizardControl.HelpButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.HelpButton.Location")));
            this.m_WizardControl.HelpButton.Name = "helpButton";
            this.m_WizardControl.HelpButton.Text = resources.GetString("m_WizardControl.HelpButton.Text");
            this.m_WizardControl.HelpButton.Visible = ((bool)(resources.GetObject("m_WizardControl.HelpButton.Visible")));
            this.m_WizardControl.Name = "m_WizardControl";
            this.m_WizardControl.NextButton.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("m_WizardControl.NextButton.Anchor")));
            this.m_WizardControl.NextButton.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("m_WizardControl.NextButton.ImeMode")));
            this.m_WizardControl.NextButton.Location = ((System.Drawing.Point)(resources.GetObject("m_WizardControl.NextButton.Location")));
            this.m_WizardControl.NextButton.Name = "nextButton";
            this.m_WizardControl.NextButton.Text = resources.GetString("m_WizardControl.NextButton.Text");
            this.m_WizardControl.NextButton.Visible = ((bool)(resources.GetObject("m_WizardControl.NextButton.Visible")));
            this.m_WizardControl.SelectedWizardPage = this.m_ContainerPage;
            this.m_WizardControl.Style = Syncfusion.Windows.Forms.Tools.Theme.Default;
            this.m_WizardControl.Title = this.m_CustomVariableLabel;
            this.m_WizardControl.WizardPageContainer = this.m_WizardContainer;
            this.m_WizardControl.WizardPages = new Syncfusion.Windows.Forms.Tools.WizardControlPage[] {
        this.m_CustomVariableSelectionPage,
        this.m_NewCustomVariablePage,
        this.m_ContainerPage};
            this.m_WizardControl.Finish += new System.EventHandler(this.OnFinish);
            this.m_WizardControl.Cancel += new System.EventHandler(this.OnCancel);
            this.m_WizardControl.Next += new System.EventHandler(this.OnNext);
            // 
            // m_GradientPanel
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_GradientPanel, ((Mivotor.Chromeleon.Help.HelpTopicId)(0)));
            this.m_GradientPanel.Border3DStyle = System.Windows.Forms.Border3DStyle.Flat;
            this.m_GradientPanel.Controls.Add(this.m_PictureBox);
            this.m_GradientPanel.Controls.Add(this.m_CustomVariableLabel);
            this.m_GradientPanel.Controls.Add(this.m_ContainerLabel);
            resources.ApplyResources(this.m_GradientPanel, "m_GradientPanel");
            this.m_GradientPanel.Name = "m_GradientPanel";
            // 
            // m_PictureBox
            // 
            resources.ApplyResources(this.m_PictureBox, "m_PictureBox");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_PictureBox, ((Mivotor.Chromeleon.Help.HelpTopicId)(0)));
            this.m_PictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_PictureBox.Name = "m_PictureBox";
            this.m_PictureBox.TabStop = false;
            // 
            // m_CustomVariableLabel
            // 
            resources.ApplyResources(this.m_CustomVariableLabel, "m_CustomVariableLabel");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CustomVariableLabel, ((Mivotor.Chromeleon.Help.HelpTopicId)(0)));
            this.m_CustomVariableLabel.Name = "m_CustomVariableLabel";
            // 
            // m_ContainerLabel
            // 
            resources.ApplyResources(this.m_ContainerLabel, "m_ContainerLabel");
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ContainerLabel, ((Mivotor.Chromeleon.Help.HelpTopicId)(0)));
            this.m_ContainerLabel.Name = "m_ContainerLabel";
            // 
            // m_WizardContainer
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_WizardContainer, ((Mivotor.Chromeleon.Help.HelpTopicId)(1307)));
            this.m_WizardContainer.Controls.Add(this.m_CustomVariableSelectionPage);
            this.m_WizardContainer.Controls.Add(this.m_NewCustomVariablePage);
            this.m_WizardContainer.Controls.Add(this.m_ContainerPage);
            resources.ApplyResources(this.m_WizardContainer, "m_WizardContainer");
            this.m_WizardContainer.Name = "m_WizardContainer";
            // 
            // m_CustomVariableSelectionPage
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CustomVariableSelectionPage, ((Mivotor.Chromeleon.Help.HelpTopicId)(1307)));
            this.m_CustomVariableSelectionPage.BackEnabled = false;
            this.m_CustomVariableSelectionPage.BackVisible = false;
            this.m_CustomVariableSelectionPage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_CustomVariableSelectionPage.Controls.Add(this.m_RadioButtonNewCustomVariable);
            this.m_CustomVariableSelectionPage.Controls.Add(this.m_RadioButtonContainerType);
            this.m_CustomVariableSelectionPage.Controls.Add(this.m_CustomInjectionVariable);
            this.m_CustomVariableSelectionPage.Controls.Add(this.m_CustomComponentVariable);
            this.m_CustomVariableSelectionPage.Controls.Add(this.m_RadioButtonMasterList);
            resources.ApplyResources(this.m_CustomVariableSelectionPage, "m_CustomVariableSelectionPage");
            this.m_CustomVariableSelectionPage.FinishEnabled = false;
            this.m_CustomVariableSelectionPage.FinishVisible = false;
            this.m_CustomVariableSelectionPage.FullPage = false;
            this.m_CustomVariableSelectionPage.HelpVisible = false;
            this.m_CustomVariableSelectionPage.LayoutName = "Card1";
            this.m_CustomVariableSelectionPage.Name = "m_CustomVariableSelectionPage";
            this.m_CustomVariableSelectionPage.NextPage = this.m_NewCustomVariablePage;
            this.m_CustomVariableSelectionPage.PreviousPage = null;
            // 
            // m_RadioButtonNewCustomVariable
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_RadioButtonNewCustomVariable, ((Mivotor.Chromeleon.Help.HelpTopicId)(0)));
            resources.ApplyResources(this.m_RadioButtonNewCustomVariable, "m_RadioButtonNewCustomVariable");
            this.m_RadioButtonNewCustomVariable.Name = "m_RadioButtonNewCustomVariable";
            this.m_RadioButtonNewCustomVariable.UseVisualStyleBackColor = true;
            this.m_RadioButtonNewCustomVariable.Click += new System.EventHandler(this.OnNewCustomVariable);
            // 
            // m_RadioButtonContainerType
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_RadioButtonContainerType, ((Mivotor.Chromeleon.Help.HelpTopicId)(0)));
            resources.ApplyResources(this.m_RadioButtonContainerType, "m_RadioButtonContainerType");
            this.m_RadioButtonContainerType.Name = "m_RadioButtonContainerType";
            this.m_RadioButtonContainerType.UseVisualStyleBackColor = true;
            this.m_RadioButtonContainerType.Click += new System.EventHandler(this.OnContainerTypeSelected);
            // 
            // m_CustomInjectionVariable
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CustomInjectionVariable, ((Mivotor.Chromeleon.Help.HelpTopicId)(0)));
            resources.ApplyResources(this.m_CustomInjectionVariable, "m_CustomInjectionVariable");
            this.m_CustomInjectionVariable.Name = "m_CustomInjectionVariable";
            this.m_CustomInjectionVariable.UseVisualStyleBackColor = true;
            this.m_CustomInjectionVariable.Click += new System.EventHandler(this.OnInjectionTypeSelected);
            // 
            // m_CustomComponentVariable
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CustomComponentVariable, ((Mivotor.Chromeleon.Help.HelpTopicId)(0)));
            resources.ApplyResources(this.m_CustomComponentVariable, "m_CustomComponentVariable");
            this.m_CustomComponentVariable.Name = "m_CustomComponentVariable";
            this.m_CustomComponentVariable.UseVisualStyleBackColor = true;
            this.m_CustomComponentVariable.Click += new System.EventHandler(this.OnComponentTypeSelected);
            // 
            // m_RadioButtonMasterList
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_RadioButtonMasterList, ((Mivotor.Chromeleon.Help.HelpTopicId)(0)));
            resources.ApplyResources(this.m_RadioButtonMasterList, "m_RadioButtonMasterList");
            this.m_RadioButtonMasterList.Checked = true;
            this.m_RadioButtonMasterList.Name = "m_RadioButtonMasterList";
            this.m_RadioButtonMasterList.TabStop = true;
            this.m_RadioButtonMasterList.UseVisualStyleBackColor = true;
            this.m_RadioButtonMasterList.Click += new System.EventHandler(this.OnMasterListSelected);
            // 
            // m_ContainerPage
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_ContainerPage, ((Mivotor.Chromeleon.Help.HelpTopicId)(1309)));
            this.m_ContainerPage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_ContainerPage.CancelOverFinish = false;
            resources.ApplyResources(this.m_ContainerPage, "m_ContainerPage");
            this.m_ContainerPage.FullPage = false;
            this.m_ContainerPage.HelpVisible = false;
            this.m_ContainerPage.LayoutName = "Card3";
            this.m_ContainerPage.Name = "m_ContainerPage";
            this.m_ContainerPage.NextPage = null;
            this.m_ContainerPage.NextVisible = false;
            this.m_ContainerPage.PreviousPage = this.m_CustomVariableSelectionPage;
            this.m_ContainerPage.FinishClick += new System.EventHandler(this.OnContainerPageFinish);
            // 
            // m_NewCustomVariablePage
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_NewCustomVariablePage, ((Mivotor.Chromeleon.Help.HelpTopicId)(1306)));
            this.m_NewCustomVariablePage.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.m_NewCustomVariablePage.CancelOverFinish = false;
            this.m_NewCustomVariablePage.Controls.Add(this.m_CustomVariableControl);
            resources.ApplyResources(this.m_NewCustomVariablePage, "m_NewCustomVariablePage");
            this.m_NewCustomVariablePage.FullPage = false;
            this.m_NewCustomVariablePage.HelpVisible = false;
            this.m_NewCustomVariablePage.LayoutName = "Card2";
            this.m_NewCustomVariablePage.Name = "m_NewCustomVariablePage";
            this.m_NewCustomVariablePage.NextPage = null;
            this.m_NewCustomVariablePage.NextVisible = false;
            this.m_NewCustomVariablePage.PreviousPage = this.m_CustomVariableSelectionPage;
            this.m_NewCustomVariablePage.FinishClick += new System.EventHandler(this.OnNewCustomVariableFinish);
            // 
            // m_CustomVariableControl
            // 
            this.m_CustomVariableControl.AllowContext = false;
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this.m_CustomVariableControl, ((Mivotor.Chromeleon.Help.HelpTopicId)(1306)));
            this.m_CustomVariableControl.ContainerItem = null;
            this.m_CustomVariableControl.Context = null;
            resources.ApplyResources(this.m_CustomVariableControl, "m_CustomVariableControl");
            this.m_CustomVariableControl.Name = "m_CustomVariableControl";
            // 
            // CustomVariablesWizard
            // 
            this.m_SimpleHelpManagerProvider.SetAssociatedHelpTopic(this, ((Mivotor.Chromeleon.Help.HelpTopicId)(1307)));
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.m_WizardControl.CancelButton;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.m_WizardControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.HelpButton = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CustomVariablesWizard";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.HelpButtonClicked += new System.ComponentModel.CancelEventHandler(this.OnHelp);
            ((System.ComponentModel.ISupportInitialize)(this.m_WizardControl.GridBagLayout)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_WizardControl)).EndInit();
            this.m_WizardControl.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_GradientPanel)).EndInit();
            this.m_GradientPanel.ResumeLayout(false);
            this.m_GradientPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_PictureBox)).EndInit();
            this.m_WizardContainer.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.m_CustomVariableSelectionPage)).EndInit();
            this.m_CustomVariableSelectionPage.ResumeLayout(false);
            this.m_CustomVariableSelectionPage.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_ContainerPage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_NewCustomVariablePage)).EndInit();
            this.m_NewCustomVariablePage.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion Windows Form Designer generated code
    }
}
