/*
 * Drives one checkable ribbon button that links or unlinks the selected chromatogram sheet objects
 * to a link source. The control listens to its change command target's StatusChanged event and
 * recomputes the button's checked and enabled state in UpdateControls. When the user toggles the
 * button, OnCheckedChanged builds a command that rewrites the linked source id of each selected
 * sheet object and runs it through the same target. Both paths share the m_Initializing flag, so
 * check changes made during a refresh are not taken as user clicks. Nothing happens until a target
 * is assigned.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// Represents general chromatogram link UI for when it's on the UI Ribbon.
    /// </summary>
    public class GeneralChromatogramLinkRibbonToolStripControl : UserControl
    {
        #region Data Members

        /// <summary>
        /// Answers the status queries and executes the commands; the property setter moves the
        /// StatusChanged subscription whenever this is replaced.
        /// </summary>
        IChangeCommandTarget m_ChangeCommandTarget;
        /// <summary>
        /// True only while UpdateControls writes the button state, so that OnCheckedChanged ignores
        /// the CheckedChanged events those writes raise.
        /// </summary>
        bool m_Initializing;

        #endregion

        #region Construction

        /// <summary>
        /// Constructs a new <see cref="GeneralChromatogramLinkRibbonToolStripControl"/>.
        /// </summary>
        public GeneralChromatogramLinkRibbonToolStripControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Gets the <see cref="Syncfusion.Windows.Forms.Tools.ToolStripEx"/> object hosted by this Control.
        /// </summary>
        public Syncfusion.Windows.Forms.Tools.ToolStripEx ToolStrip
        {
            get
            {
                return toolStripExLinkOptions;
            }
        }

        /// <summary>
        /// Gets or sets the <see cref="IChangeCommandTarget"/> for this object.
        /// </summary>
        public IChangeCommandTarget ChangeCommandTarget
        {
            get { return m_ChangeCommandTarget; }
            set
            {
                // The handler is removed from the old target before it is added to the new one, so
                // a replaced target no longer triggers refreshes. Assigning null leaves the button
                // as it was, because UpdateControls returns at once.
                if (m_ChangeCommandTarget != null)
                    m_ChangeCommandTarget.StatusChanged -= OnChangeCommandTarget_StatusChanged;
                m_ChangeCommandTarget = value;
                if (m_ChangeCommandTarget != null)
                    m_ChangeCommandTarget.StatusChanged += OnChangeCommandTarget_StatusChanged;
                UpdateControls();
            }
        }

        /// <summary>
        /// Enables/Disables the buttons.
        /// </summary>
        public void UpdateControls()
        {
            if (ChangeCommandTarget == null)
                return;

            try
            {
                // This is set before any Checked assignment, and the finally block clears it on
                // the early return or on an exception.
                m_Initializing = true;

                IDataPresentationEnvironment environment =
                    ChangeCommandTarget.QueryStatus("Environment") as IDataPresentationEnvironment;
                // With no environment, a category other than printer layout, or no link source
                // container, the button keeps its previous checked and enabled state.
                if (environment == null
                    || !(environment.ActiveCategory is PrinterLayoutCategory)
                    || environment.ActiveLinkSourceContainer == null)
                {
                    return;
                }

                System.Collections.IEnumerable availableLinkSources = environment.ActiveLinkSourceContainer.
                    GetLinkSources(false);

                IEnumerable<LinkedSheetObjectInfo> selectedLinkedSheetObjectInfoCollection =
                    ChangeCommandTarget.QueryStatusObject<IEnumerable<LinkedSheetObjectInfo>>(
                    "ReportDefinitionSelectedLinkedSheetObjectInfoCollection",
                    LinkSourceType.Chromatogram);
                // A cross join keeps each available source whose Id equals some selected object's
                // LinkedSourceId. For example, sources A and B with selected objects linked to B
                // and to an empty id yield [B].
                IEnumerable<ILinkSource> result =
                    from availableLinkSource in availableLinkSources.Cast<ILinkSource>()
                    from selectedLinkedSheetObject in selectedLinkedSheetObjectInfoCollection.Cast<LinkedSheetObjectInfo>()
                    where selectedLinkedSheetObject.LinkedSourceId == availableLinkSource.Id
                    select availableLinkSource;

                // The button is checked only if a selected object points at an available source,
                // the selection is not empty, and every selected id is non-empty. In the example
                // above, the empty id leaves it unchecked.
                bool buttonStateChecked = result.Count() > 0 && selectedLinkedSheetObjectInfoCollection.Count() > 0
                    && selectedLinkedSheetObjectInfoCollection.All(s => (!string.IsNullOrEmpty(s.LinkedSourceId)));
                toolStripButtonLink.Checked = buttonStateChecked;

                int availableLinkSources_Count = availableLinkSources.Cast<ILinkSource>().Count();

                // With no sources the button is disabled. Otherwise its enabled state depends on
                // whether the target accepts an unlink command, one with an empty id, for the
                // current selection.
                if (availableLinkSources_Count == 0)
                    toolStripButtonLink.Enabled = false;
                else if (ChangeCommandTarget.MayExecute(CreateChangeLinkSourceIdOfSheetObjectCommand(
                    selectedLinkedSheetObjectInfoCollection, string.Empty)) == MayExecuteResult.OK)
                {
                    toolStripButtonLink.Enabled = true;
                }
                else
                {
                    toolStripButtonLink.Enabled = false;
                }
            }
            finally
            {
                m_Initializing = false;
            }
        }

        /// <summary>
        /// Set accelarator key for the toolbar button.
        /// </summary>
        /// <param name="accelerator"></param>
        /// <param name="key"></param>
        public void SetLinkButtonAcceleratorKey(Syncfusion.Windows.Forms.Tools.SuperAccelerator accelerator, string key)
        {
            accelerator.SetAccelerator(toolStripButtonLink, key);
        }

        void OnChangeCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Only these two status ids cause a refresh; all other status changes are ignored.
            if (e.StatusId == "CommandTargetListChanged" || e.StatusId == "LinkSettingsChanged")
                UpdateControls();
        }

        void OnCheckedChanged(object sender, System.EventArgs e)
        {
            if (ChangeCommandTarget == null)
                return;

            if (m_Initializing)
                return;

            // need to get selected LinkSource id to set selected sheet object's linkedSourceId.
            string linkedSourceId = string.Empty;

            // Checking links the selection to the source that LinkSettingsControlsHelper picks,
            // and unchecking leaves the id empty, which unlinks it.
            if (toolStripButtonLink.Checked)
            {
                ILinkSource io = LinkSettingsControlsHelper.GetLinkSource(LinkSourceType.Chromatogram, ChangeCommandTarget);
                if (io == null)
                {
                    // There is no source to link to, so the refresh resets Checked to match the
                    // current selection, which undoes the click without running a command.
                    UpdateControls();
                    return;
                }
                linkedSourceId = io.Id;
            }

            // get selected sheet object collection from status bags.
            IEnumerable<LinkedSheetObjectInfo> selectedLinkedSheetObjectInfoCollection = ChangeCommandTarget.QueryStatusObject<IEnumerable<LinkedSheetObjectInfo>>(
                "ReportDefinitionSelectedLinkedSheetObjectInfoCollection",
                LinkSourceType.Chromatogram);
            IChangeCommand changeCommand = CreateChangeLinkSourceIdOfSheetObjectCommand(selectedLinkedSheetObjectInfoCollection, linkedSourceId);

            // If the target refuses the command, nothing runs and the button stays toggled until
            // the next status refresh.
            if (ChangeCommandTarget.MayExecute(changeCommand) == MayExecuteResult.OK)
                ChangeCommandTarget.Execute(changeCommand);
        }

        static IChangeCommand CreateChangeLinkSourceIdOfSheetObjectCommand(IEnumerable<LinkedSheetObjectInfo> oldLinkedSheetObjectInfoCollection,
            string newLinkedSourceId)
        {
            // Each new info copies the sheet object id and link source type and takes the new id.
            // The command receives the new list together with the untouched original collection.
            IList<LinkedSheetObjectInfo> newLinkedSheetObjectInfoList = new List<LinkedSheetObjectInfo>();
            foreach (LinkedSheetObjectInfo linkSourceObject in oldLinkedSheetObjectInfoCollection)
            {
                newLinkedSheetObjectInfoList.Add(new LinkedSheetObjectInfo(
                    linkSourceObject.SheetObjectId, linkSourceObject.LinkSourceType, newLinkedSourceId));
            }

            return new ChangeCommand<IEnumerable<LinkedSheetObjectInfo>, IEnumerable<LinkedSheetObjectInfo>>(
                "ChangeLinkedSourceIdOfSheetObject",
                "ChangeLinkedSourceIdOfSheetObject",
                "Change Linked Source",
                "Change Linked Source",
                newLinkedSheetObjectInfoList,
                oldLinkedSheetObjectInfoCollection);
        }

        #endregion

        #region IDisposable Overrides

        /// <summary>
        /// Releases all resources used by this control.
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; 
        /// false to release only unmanaged resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GeneralChromatogramLinkRibbonToolStripControl));
            this.ribbonPanelMergeContainer1 = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
            this.toolStripExLinkOptions = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripButtonLink = new System.Windows.Forms.ToolStripButton();
            this.ribbonPanelMergeContainer1.SuspendLayout();
            this.toolStripExLinkOptions.SuspendLayout();
            this.SuspendLayout();
            // 
            // ribbonPanelMergeContainer1
            // 
            this.ribbonPanelMergeContainer1.Controls.Add(this.toolStripExLinkOptions);
            resources.ApplyResources(this.ribbonPanelMergeContainer1, "ribbonPanelMergeContainer1");
            this.ribbonPanelMergeContainer1.Name = "ribbonPanelMergeContainer1";
            this.ribbonPanelMergeContainer1.ScrollPosition = 0;
            // 
            // toolStripExLinkOptions
            // 
            this.toolStripExLinkOptions.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Far;
            resources.ApplyResources(this.toolStripExLinkOptions, "toolStripExLinkOptions");
            this.toolStripExLinkOptions.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExLinkOptions.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExLinkOptions.Image = Resources.Link_16x16;
            this.toolStripExLinkOptions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonLink});
            this.toolStripExLinkOptions.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStripExLinkOptions.Name = "toolStripExLinkOptions";
            this.toolStripExLinkOptions.ShowCaption = true;
            this.toolStripExLinkOptions.ShowLauncher = false;
            // 
            // toolStripButtonLink
            // 
            this.toolStripButtonLink.CheckOnClick = true;
            this.toolStripButtonLink.Image = Resources.Link_32x32;
            resources.ApplyResources(this.toolStripButtonLink, "toolStripButtonLink");
            this.toolStripButtonLink.Name = "toolStripButtonLink";
            this.toolStripButtonLink.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            // 
            // GeneralChromatogramLinkRibbonToolStripControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ribbonPanelMergeContainer1);
            this.Name = "GeneralChromatogramLinkRibbonToolStripControl";
            this.ribbonPanelMergeContainer1.ResumeLayout(false);
            this.ribbonPanelMergeContainer1.PerformLayout();
            this.toolStripExLinkOptions.ResumeLayout(false);
            this.toolStripExLinkOptions.PerformLayout();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainer1;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExLinkOptions;
        /// <summary>
        /// CheckOnClick makes a click toggle Checked. The CheckedChanged handler therefore fires
        /// both for clicks and for UpdateControls writes, which is why m_Initializing exists.
        /// </summary>
        private System.Windows.Forms.ToolStripButton toolStripButtonLink;

        #endregion
    }
}
