/*
 * A toggle toolbar item that links or unlinks the chromatogram source of a change-command target.
 * Setting ChangeCommandTarget moves the StatusChanged subscription to the new target and refreshes
 * the item. Status changes for the target list or the link settings refresh it again. A click
 * flips Checked and passes the new state to LinkSettingsControlsHelper.
 */
using System;
using System.Windows.Forms;
using Mivotor.Common.LogicUtil.Commands;
using Syncfusion.Windows.Forms.Tools.XPMenus;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
  public class ChromatogramLinkBarItem : BarItem
  {
    IChangeCommandTarget m_ChangeCommandTarget;

    public ChromatogramLinkBarItem()
    {
      InitializeComponent();

      imageList.Images.Add(Properties.Resources.Link_16x16);
      this.ImageIndex = 0;
    }

    public IChangeCommandTarget ChangeCommandTarget
    {
      get { return m_ChangeCommandTarget; }
      set
      {
        // Unsubscribing from the previous target stops it from driving this item after it is
        // replaced.
        if (m_ChangeCommandTarget != null)
        {
          m_ChangeCommandTarget.StatusChanged -= OnChangeCommandTarget_StatusChanged;
        }
        m_ChangeCommandTarget = value;
        if (m_ChangeCommandTarget != null)
        {
          m_ChangeCommandTarget.StatusChanged += OnChangeCommandTarget_StatusChanged;
        }

        // The refresh does nothing when the target is null, so clearing the target leaves Enabled
        // and Checked as they were.
        UpdateControls();
      }
    }

    public void UpdateControls()
    {
      if (ChangeCommandTarget == null)
      {
        return;
      }

      try
      {
        // The flag is raised while Enabled and Checked are copied from the target's status, so a
        // click handled meanwhile sends no change back. The finally block clears it even if the
        // status lookup throws.
        m_Initializing = true;

        LinkButtonStatus status = LinkSettingsControlsHelper.GetLinkButtonStatus(LinkSourceType.Chromatogram, ChangeCommandTarget);

        this.Enabled = status.IsEnabled;
        this.Checked = status.IsChecked;
      }
      finally
      {
        m_Initializing = false;
      }
    }

    private void OnChangeCommandTarget_StatusChanged(object sender, StatusChangedEventArgs e)
    {
      // Only these two status ids cause a refresh, and all other status changes are ignored.
      if (e.StatusId == "CommandTargetListChanged" ||
          e.StatusId == "LinkSettingsChanged")
      {
        UpdateControls();
      }
    }

    private void OnChromatogramLinkBarItem_Click(object sender, EventArgs e)
    {
      // Checked is flipped before the guards, so the check mark still toggles when there is no
      // target or while the item is initializing.
      this.Checked = !this.Checked;

      if (ChangeCommandTarget == null) { return; }
      if (m_Initializing) { return; }

      LinkSettingsControlsHelper.ExecuteLinkButtonCheckedChanged(Checked, LinkSourceType.Chromatogram, ChangeCommandTarget);
    }

    bool m_Initializing;

    #region Component Designer generated code

    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChromatogramLinkBarItem));
      this.imageList = new System.Windows.Forms.ImageList(this.components);
      // 
      // imageList
      // 
      this.imageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      resources.ApplyResources(this.imageList, "imageList");
      this.imageList.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // ChromatogramLinkBarItem
      // 
      this.ID = "SmartLink";
      this.ImageList = this.imageList;
      resources.ApplyResources(this, "$this");
      this.Click += new System.EventHandler(this.OnChromatogramLinkBarItem_Click);

    }

    #endregion
    private ImageList imageList;
  }
}
