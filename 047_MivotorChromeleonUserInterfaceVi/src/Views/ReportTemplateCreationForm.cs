/*
 * Hosts the template chooser control in a form and adds a second step to its OK action: an object
 * picker where the user chooses where the selected template should be copied and under which name.
 * A successful pick stores a destination folder URL and a template name, sets DialogResult to OK
 * and closes the form. Callers then read Destination, ReportTemplateName and the selected
 * template's XML or data item. Cancel closes with DialogResult.Cancel, and Dispose detaches the
 * two handlers wired in the constructor.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// Form for the creation of new report templates.
    /// </summary>
    public class ReportTemplateCreationForm : Syncfusion.Windows.Forms.Office2007Form
    {
        #region Constructors

        /// <summary>
        /// Builds only the designer components; the public constructor chains here first so that
        /// simpleBackgroundPanel exists before the chooser control is added to it.
        /// </summary>
        private ReportTemplateCreationForm()
        {
            InitializeComponent();
        }

        public ReportTemplateCreationForm(IParentItem parentItem, Uri instrumentUri)
            : this()
        {
            m_ReportTemplateCreationControl = new ReportTemplateCreationControl(parentItem, instrumentUri);
            simpleBackgroundPanel.Controls.Add(m_ReportTemplateCreationControl);
            m_ReportTemplateCreationControl.Dock = System.Windows.Forms.DockStyle.Fill;
            // The control raises OkButtonClicked both for its footer OK button and when a
            // thumbnail is double-picked, so both paths lead to the picker step.
            m_ReportTemplateCreationControl.OkButtonClicked += OkButtonClicked;
            m_ReportTemplateCreationControl.CancelButtonClicked += OnCancelButtonClicked;
            // The parent item's URL becomes the picker's starting folder, and the instrument URI
            // is handed on to the picker.
            m_ParentItem = parentItem;
            m_InstrumentUri = instrumentUri;
        }

        #endregion Constructors

        #region Public Properties

        public Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition SelectedReportTemplate
        {
            get { return m_ReportTemplateCreationControl.SelectedReportTemplate; }
        }

        /// <summary>
        /// Stays null until a pick succeeds, and is reset to null at the start of every OK attempt.
        /// </summary>
        public Uri Destination
        {
            get { return m_Destination; }
        }

        public string ReportTemplateName
        {
            get { return m_ReportTemplateName; }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Returns null when no template is selected.
        /// </summary>
        public XmlDocument GetXmlDataOfSelectedReportTemplate()
        {
            return SelectedReportTemplate != null ? SelectedReportTemplate.DataItem.XmlData : null;
        }

        public Mivotor.Chromeleon.Data.IReportDefinition GetSelectedReportTemplateItem()
        {
            return SelectedReportTemplate != null ? SelectedReportTemplate.DataItem : null;
        }

        #endregion Public Methods

        #region Private Helper Methods

        /// <summary>
        /// Takes the last segment of the unescaped path and drops its extension. For example, the
        /// path "Seq 1/Report.v2.cmbx" splits on both slash kinds to "Report.v2.cmbx", which gives
        /// "Report.v2".
        /// </summary>
        private static string GetFileNameWithoutExtensionOf(Uri newItemUrl)
        {
            string itemPath = newItemUrl.GetComponents(UriComponents.Path, UriFormat.Unescaped);
            string[] itemNameArray = itemPath.Split(new[] { '\\', '/' });

            return StripExtension(itemNameArray[itemNameArray.Length - 1]);
        }

        /// <summary>
        /// Only the text after the last dot is removed: "a.b.c" gives "a.b", a name with no dot is
        /// returned unchanged, and ".x" gives an empty name.
        /// </summary>
        private static string StripExtension(string fileName)
        {
            int index = fileName.LastIndexOf('.');
            return (index < 0) ? fileName : fileName.Substring(0, index);
        }

        #endregion Private Helper Methods

        #region Event Handlers

        private void OkButtonClicked(object sender, EventArgs eventArgs)
        {
            if (SelectedReportTemplate == null)
            {
                return;
            }

            using (ObjectPickerDialog picker = new ObjectPickerDialog())
            {
                picker.InitialUrl = m_ParentItem.Url;
                picker.AddFilter(ItemTypeId.ReportDefinition);
                picker.PickMode = PickMode.PickLocation;
                picker.PickButtonText = Resources.PickerCopyReportTemplateButton;
                picker.Title = Resources.PickerCopyReportTemplateTitle;
                // Reached only after a template was picked; the footer starts with OK enabled
                // before anything is picked, so the handler returns early in that case.
                picker.InitialName = SelectedReportTemplate.DataItem.Name;
                picker.InstrumentUri = m_InstrumentUri;
                picker.HideLockedObjects = true;
                picker.OverwritePrompt = true;
                // Without this reset, a cancelled or unresolved pick would keep an earlier
                // destination and the check below would close the form.
                m_Destination = null;

                if (picker.ShowDialog() == DialogResult.OK && picker.SelectedUrls.Count > 0)
                {
                    IDataItem pickedItem;
                    // If the picked URL is an existing report definition, meaning the user chose
                    // to overwrite it, the copy goes into that item's parent folder and keeps the
                    // item's current name.
                    if (ItemCache.TryGetItem(picker.SelectedUrls[0], out pickedItem))
                    {
                        var rtemplate = pickedItem as Mivotor.Chromeleon.Data.IReportDefinition;
                        if (rtemplate != null)
                        {
                            m_Destination = rtemplate.Parent.Url;
                            m_ReportTemplateName = rtemplate.Name;
                        }
                    }
                    else if (ItemCache.TryGetItem(picker.SelectedUrls[0].ParentUri(), out pickedItem))
                    {
                        var folder = pickedItem as IParentItem;
                        if (folder != null)
                        {
                            m_Destination = pickedItem.Url;
                            m_ReportTemplateName = GetFileNameWithoutExtensionOf(picker.SelectedUrls[0]);
                        }
                    }

                    // If neither lookup gave a destination, the form stays open so the user can
                    // press OK and pick again.
                    if (m_Destination != null)
                    {
                        DialogResult = DialogResult.OK;
                        Close();
                    }
                }
            }
        }

        private void OnCancelButtonClicked(object sender, EventArgs eventArgs)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // The handlers are detached before the child control is disposed, so the control keeps
            // no reference back to this form.
            if (m_ReportTemplateCreationControl != null)
            {
                m_ReportTemplateCreationControl.OkButtonClicked -= OkButtonClicked;
                m_ReportTemplateCreationControl.CancelButtonClicked -= OnCancelButtonClicked;
                m_ReportTemplateCreationControl.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion Event Handlers

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportTemplateCreationForm));
            this.simpleBackgroundPanel = new Mivotor.Common.Controls.SimpleBackgroundPanel();
            this.SuspendLayout();
            // 
            // simpleBackgroundPanel
            // 
            this.simpleBackgroundPanel.BackColor = System.Drawing.Color.FromArgb(231, 243, 255);
            resources.ApplyResources(this.simpleBackgroundPanel, "simpleBackgroundPanel");
            this.simpleBackgroundPanel.Name = "simpleBackgroundPanel";
            this.simpleBackgroundPanel.Office2007ColorSchema = unchecked((Syncfusion.Windows.Forms.Office2007Theme)(-1));
            // 
            // ReportTemplateCreationForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.simpleBackgroundPanel);
            this.Name = "ReportTemplateCreationForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }

        #endregion Windows Form Designer generated code

        #region Member Variables

        private ReportTemplateCreationControl           m_ReportTemplateCreationControl;
        private IParentItem                             m_ParentItem;
        private Uri                                     m_InstrumentUri;
        private Uri                                     m_Destination;
        /// <summary>
        /// Set only in the same steps that set m_Destination, so the two values always come from
        /// the same pick.
        /// </summary>
        private string                                  m_ReportTemplateName;

        private System.ComponentModel.IContainer components;
        private Mivotor.Common.Controls.SimpleBackgroundPanel simpleBackgroundPanel;
        
        #endregion Member Variables

    }
}
