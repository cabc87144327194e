/*
 * A ribbon tool strip with one checkable link button that shows and edits the chromatogram link
 * state of a command target. Assigning ChangeCommandTarget subscribes to the target's status
 * changes and refreshes the button. UpdateControls reads the enabled and checked state through
 * LinkSettingsControlsHelper, and a user toggle goes back through the same helper. The
 * m_Initializing flag keeps a programmatic refresh from being treated as a user click. The
 * launcher shows the property window on its chromatogram link settings page.
 */
using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.PropertyWindow;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    public partial class ChromatogramLinkRibbonToolStripControl : UserControl
    {
        public ChromatogramLinkRibbonToolStripControl()
        {
            InitializeComponent();
        }

        public ToolStripEx ToolStrip
        {
            get { return toolStripExLinkOptions; }
        }

        public IChangeCommandTarget ChangeCommandTarget
        {
            get
            {
                return m_ChangeCommandTarget;
            }
            set
            {
                // Unsubscribing from the old target first stops a replaced target from still
                // driving this control. The setter then refreshes at once, so the button matches
                // the new target.
                if (m_ChangeCommandTarget != null)
                    m_ChangeCommandTarget.StatusChanged -= OnChangeCommandTarget_StatusChanged;
                m_ChangeCommandTarget = value;
                if (m_ChangeCommandTarget != null)
                    m_ChangeCommandTarget.StatusChanged += OnChangeCommandTarget_StatusChanged;
                UpdateControls();
            }
        }

        public void UpdateControls()
        {
            if (ChangeCommandTarget == null)
                return;

            try
            {
                // Set while the button is updated, so OnCheckedChanged (raised by the Checked
                // assignment) returns without executing a command. The finally clears the flag
                // even if the helper throws.
                m_Initializing = true;
                LinkButtonStatus status = LinkSettingsControlsHelper.GetLinkButtonStatus(LinkSourceType.Chromatogram, ChangeCommandTarget);
                toolStripButtonLink.Enabled = status.IsEnabled;
                toolStripButtonLink.Checked = status.IsChecked;
            }
            finally
            {
                m_Initializing = false;
            }
        }

        public void SetLinkButtonAcceleratorKey(SuperAccelerator accelerator, string key)
        {
            accelerator.SetAccelerator(toolStripButtonLink, key);
        }

        private void OnChangeCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
        {
            // Only target-list changes and link settings changes can alter the button's state.
            // Every other status id is ignored.
            if (e.StatusId == "CommandTargetListChanged" || e.StatusId == LinkSettingsCommands.StatusChanged_LinkSettings)
                UpdateControls();
        }

        private void OnCheckedChanged(object sender, EventArgs e)
        {
            if (ChangeCommandTarget == null)
                return;
            if (m_Initializing)
                return;

            LinkSettingsControlsHelper.ExecuteLinkButtonCheckedChanged(toolStripButtonLink.Checked, LinkSourceType.Chromatogram, ChangeCommandTarget);
        }

        private void OnLauncherClick(object sender, EventArgs e)
        {
            if (ChangeCommandTarget == null)
                return;
            // A target that does not answer the environment query, or answers with another type,
            // makes the launcher do nothing.
            IDataPresentationEnvironment env = ChangeCommandTarget.QueryStatus(LinkTargetCommands.QueryId_Environment) as IDataPresentationEnvironment;
            if (env == null)
                return;

            IDataPresentationPropertyWindow propertyWindow = env.PropertyWindow;
            IPropertyWindowContent content = propertyWindow.Content;
            if (propertyWindow.HasWindow && content != null)
            {
                // Activates the first page that is a ChromatogramLinkSettingsControl. If no page
                // matches, ActivePage is left unchanged, but the window is still made visible.
                for (int pageIndex = 0; pageIndex < content.NumberOfPages; pageIndex++)
                {
                    if (content.GetPage(pageIndex) is ChromatogramLinkSettingsControl)
                    {
                        propertyWindow.ActivePage = pageIndex;
                        break;
                    }
                }
                propertyWindow.Visible = true;
            }
        }

        #region Private Fields
        private IChangeCommandTarget m_ChangeCommandTarget;
        private bool m_Initializing;
        #endregion
    }
}
