using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.WizardControl;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using HelpManager = Mivotor.Chromeleon.Help.HelpManager;
using ValidationResult = Mivotor.Chromeleon.CommonControls.WizardControl.ValidationResult;

namespace Mivotor.Chromeleon.CommonControls.TemplatePicker
{
    /// <summary>
    /// Wizard page that hosts a TemplatePickerControl. The page becomes valid once a template or
    /// data item is clicked. A double-click also sets AutoNext.
    /// </summary>
    public class TemplatePickerWizardPage : UserControl, IPageControl
    {
        /// <summary>
        /// An event that is raised when validation of the page changes.
        /// </summary>
        public event EventHandler PageValidated;
        /// <summary>
        /// Starts as Failed, so the page does not count as valid until something is selected. No
        /// code here sets it back to Failed.
        /// </summary>
        private ValidationResult m_ValidationResult = ValidationResult.Failed;
        private bool m_AutoNext = false;
        private IContainer components;
        private TemplatePickerControl templatePickerControl;
        private ItemTypeId m_ItemTypeId;

        /// <summary>
        /// Builds the designer controls. Both public constructors chain through here, so
        /// templatePickerControl exists before they use it.
        /// </summary>
        private TemplatePickerWizardPage()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Creates and initializes the TempplatePickerWizardPage
        /// </summary>
        public TemplatePickerWizardPage(ItemTypeId itemTypeId) : this(itemTypeId, null)
        {
        }
        /// <summary>
        /// Creates and initializes the TempplatePickerWizardPage
        /// </summary>
        public TemplatePickerWizardPage(ItemTypeId itemTypeId, IParentItem parentItem) : this()
        {
            m_ItemTypeId = itemTypeId;

            // A null parent uses the overload that takes only the item type.
            if (parentItem == null)
            {
                this.templatePickerControl.InitializeTemplatePicker(itemTypeId);
            }
            else
            {
                this.templatePickerControl.InitializeTemplatePicker(itemTypeId, parentItem);
            }
            this.templatePickerControl.DataItemButtonClicked += this.OnTemplatePickerControl_DataItemButtonClicked;
            this.templatePickerControl.XmlTemplateButtonClicked += this.OnTemplatePickerControl_XmlTemplateButtonClicked;
            this.templatePickerControl.DataItemButtonDoubleClicked += this.OnTemplatePickerControl_DataItemButtonDoubleClicked;
            this.templatePickerControl.XmlTemplateButtonDoubleClicked += this.OnTemplatePickerControl_XmlTemplateButtonDoubleClicked;
            //assign TemplatePickerContainer BackColor to TemplatePickerWizardPage
            //so we don't have different colors
            BackColor = templatePickerControl.BackColor;
        }

        /// <summary>
        /// Specifies whether to automatically go to next page when validation succeededs
        /// </summary>
        public bool AutoNext
        {
            get
            {
                return m_AutoNext;
            }
            set
            {
                m_AutoNext = value;
            }
        }

        /// <summary>
        /// Gets the description of the page
        /// </summary>
        public virtual string Description
        {
            // Empty by default; derived pages can override it.
            get { return string.Empty; }
        }

        /// <summary>
        /// Shows the help topic.
        /// </summary>
        public virtual void ShowHelpTopic()
        {
        }

        /// <summary>
        /// Gets the title of the page.
        /// </summary>
        public virtual string Title
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the validation result for the wizard page.
        /// </summary>
        public ValidationResult ValidationResult
        {
            get { return m_ValidationResult; }
        }

        /// <summary>
        /// Implement logic and validate when the page dactivates. The result of the validation should be reflected
        /// by state of ValidationResult property.
        /// </summary>
        /// <remarks>
        /// This method is called by page control when deactviation is initiated by a user action in the wizard.
        /// </remarks>
        /// <param name="reason"><see cref="LeavePageReason"/></param>
        /// <returns>true when the page can deactivate, false to prevent the deactivation.</returns>
        public bool OnDeactivatePage(LeavePageReason reason)
        {
            // Deactivation is never blocked, whatever the reason.
            return true;
        }

        /// <summary>
        /// Initializes the page when initial activation. The method is implemented by the page control.
        /// </summary>
        public void OnActivatePage()
        {
        }

        /// <summary>
        /// Initialize the template picker control to show the items at the parent
        /// </summary>
        public void InitializeTemplatePicker(IParentItem parent)
        {
            // Reloads the picker for another parent with the item type given to the constructor.
            // ValidationResult and AutoNext keep their current values.
            this.templatePickerControl.InitializeTemplatePicker(this.m_ItemTypeId, parent);
        }

        /// <summary>
        /// Select a button based on the datItem
        /// </summary>
        public void SelectDataItemButton(IDataItem dataItem)
        {
            // The page becomes valid only if the control reports that a matching button was
            // selected. Otherwise nothing changes.
            if (this.templatePickerControl.SelectDataItemButton(dataItem))
            {
                this.m_ValidationResult = ValidationResult.Ok;
                if (this.PageValidated != null)
                {
                    this.PageValidated(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// A single click validates the page but leaves AutoNext as it is.
        /// </summary>
        protected virtual void OnTemplatePickerControl_DataItemButtonClicked(object sender, DataItemSelectedEventArgs e)
        {
            this.m_ValidationResult = ValidationResult.Ok;

            // PageValidated is raised on every selection, even when the result was already Ok.
            if (this.PageValidated != null)
            {
                this.PageValidated(this, new EventArgs());
            }
        }

        protected virtual void OnTemplatePickerControl_XmlTemplateButtonClicked(object sender, XmlTemplateButtonClickedEventArgs e)
        {
            this.m_ValidationResult = ValidationResult.Ok;

            if (this.PageValidated != null)
            {
                this.PageValidated(this, new EventArgs());
            }
        }

        protected virtual void OnTemplatePickerControl_DataItemButtonDoubleClicked(object sender, DataItemSelectedEventArgs e)
        {
            this.m_ValidationResult = ValidationResult.Ok;
            // Set before PageValidated is raised, so handlers read AutoNext as true. Nothing here
            // clears it, so later single clicks still see true.
            m_AutoNext = true;
            if (this.PageValidated != null)
            {
                this.PageValidated(this, new EventArgs());
            }
        }

        protected virtual void OnTemplatePickerControl_XmlTemplateButtonDoubleClicked(object sender, XmlTemplateButtonClickedEventArgs e)
        {
            this.m_ValidationResult = ValidationResult.Ok;
            m_AutoNext = true;
            if (this.PageValidated != null)
            {
                this.PageValidated(this, new EventArgs());
            }
        }

        /// <summary>
        /// Explicit interface member that forwards to Control.Visible.
        /// </summary>
        bool IPageControl.Visible
        {
            get { return this.Visible; }
            set { this.Visible = value; }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TemplatePickerWizardPage));
            this.templatePickerControl = new TemplatePickerControl();
            this.SuspendLayout();
            // 
            // templatePickerControl
            // 
            this.templatePickerControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            resources.ApplyResources(this.templatePickerControl, "templatePickerControl");
            this.templatePickerControl.Name = "templatePickerControl";
            // 
            // TemplatePickerWizardPage
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.templatePickerControl);
            this.Name = "TemplatePickerWizardPage";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
