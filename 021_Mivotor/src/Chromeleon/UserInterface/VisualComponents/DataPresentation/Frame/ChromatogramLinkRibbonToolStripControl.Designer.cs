using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    partial class ChromatogramLinkRibbonToolStripControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Vom Komponenten-Designer generierter Code

        /// <summary>
        /// Erforderliche Methode für die Designerunterstützung.
        /// Der Inhalt der Methode darf nicht mit dem Code-Editor geändert werden.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChromatogramLinkRibbonToolStripControl));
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
            this.toolStripExLinkOptions.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.toolStripExLinkOptions, "toolStripExLinkOptions");
            this.toolStripExLinkOptions.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripExLinkOptions.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripExLinkOptions.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.Link_32x32;
            this.toolStripExLinkOptions.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.toolStripExLinkOptions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonLink});
            this.toolStripExLinkOptions.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStripExLinkOptions.Name = "toolStripExLinkOptions";
            this.toolStripExLinkOptions.ShowCaption = true;
            this.toolStripExLinkOptions.ShowLauncher = true;
            this.toolStripExLinkOptions.LauncherClick += new System.EventHandler(this.OnLauncherClick);
            //
            // toolStripButtonLink
            //
            this.toolStripButtonLink.CheckOnClick = true;
            this.toolStripButtonLink.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.Link_32x32;
            resources.ApplyResources(this.toolStripButtonLink, "toolStripButtonLink");
            this.toolStripButtonLink.Name = "toolStripButtonLink";
            this.toolStripButtonLink.CheckedChanged += new System.EventHandler(this.OnCheckedChanged);
            //
            // $this
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ribbonPanelMergeContainer1);
            this.Name = "ChromatogramLinkRibbonToolStripControl";
            this.ribbonPanelMergeContainer1.ResumeLayout(false);
            this.ribbonPanelMergeContainer1.PerformLayout();
            this.toolStripExLinkOptions.ResumeLayout(false);
            this.toolStripExLinkOptions.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainer1;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx toolStripExLinkOptions;
        private ToolStripButton toolStripButtonLink;
    }
}
