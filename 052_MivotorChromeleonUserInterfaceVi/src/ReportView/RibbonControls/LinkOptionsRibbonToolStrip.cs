/*
 * Provides a ribbon tool strip that wraps a chromatogram link control. It exposes the control's
 * tool strip to the ribbon, points the control at the view model's command target and gives its
 * link button the "LL" accelerator sequence.
 */
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls {

  using System.Windows.Forms;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
  using Syncfusion.Windows.Forms.Tools;
  using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.RibbonControls;

  public class LinkOptionsRibbonToolStrip: RibbonToolStrip {
    #region Construction
    public LinkOptionsRibbonToolStrip() {
      this.InitializeComponent(); 
      // The base constructor has already created m_RibbonPanelMergeContainer, so the link
      // control's tool strip can be placed in it here.
      m_LinkRibbonToolStripControl = new ChromatogramLinkRibbonToolStripControl();
      m_RibbonPanelMergeContainer.Controls.Add(m_LinkRibbonToolStripControl.ToolStrip);
    } 

    #endregion

    #region Overrides
    public override ToolStripEx ToolStrip {
      get {
        return m_LinkRibbonToolStripControl.ToolStrip;
      }
    }

    public override void InitAcceleratorKeys(SuperAccelerator accelerator) {
      m_LinkRibbonToolStripControl.SetLinkButtonAcceleratorKey(accelerator, "LL");
    }

    protected override void UpdateControls(string statusId) {
      // Only table-property and command-target-list status changes refresh the link control; other
      // status IDs are ignored.
      if (statusId == "TableProperties" || statusId == "TableProperties" || statusId == "CommandTargetListChanged") {
        m_LinkRibbonToolStripControl.UpdateControls();
      }
    }

    protected override void UpdateAllControls() {
      base.UpdateAllControls();
      // Runs after the base swaps view models and whenever the command target changes, so the link
      // control is pointed at the view model's current target.
      m_LinkRibbonToolStripControl.ChangeCommandTarget = ViewModel.ChangeCommandTarget;
    }

    #endregion

    #region Dispose
    protected override void Dispose(bool disposing) {
      if( disposing && null != components )
        components.Dispose();
      if( null != m_LinkRibbonToolStripControl )
        m_LinkRibbonToolStripControl.Dispose();
      base.Dispose(disposing);
    }
    #endregion
    private void InitializeComponent() {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LinkOptionsRibbonToolStrip));
      this.SuspendLayout();
      resources.ApplyResources(this.m_RibbonPanelMergeContainer, "m_RibbonPanelMergeContainer");
      // 
      // LinkOptionsRibbonToolStrip
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Name = "LinkOptionsRibbonToolStrip";
      this.ResumeLayout(false);
    }

    private ChromatogramLinkRibbonToolStripControl m_LinkRibbonToolStripControl;
    private System.ComponentModel.IContainer components;
  }
}
