namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    partial class SetupConditionDropDownControl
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

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SetupConditionDropDownControl));
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv1 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv2 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv3 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv4 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv5 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv6 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv7 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv8 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv9 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv10 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv11 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv12 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv13 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv14 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv15 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv16 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv17 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv18 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv19 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            Syncfusion.Windows.Forms.Tools.TreeNodeAdv treeNodeAdv20 = new Syncfusion.Windows.Forms.Tools.TreeNodeAdv();
            this.treeViewAdv1 = new Syncfusion.Windows.Forms.Tools.TreeViewAdv();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.treeViewAdv1)).BeginInit();
            this.SuspendLayout();
            // 
            // treeViewAdv1
            // 
            this.treeViewAdv1.Border3DStyle = System.Windows.Forms.Border3DStyle.Flat;
            this.treeViewAdv1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.treeViewAdv1, "treeViewAdv1");
            this.treeViewAdv1.GridOfficeScrollBars = Syncfusion.Windows.Forms.OfficeScrollBars.None;
            this.treeViewAdv1.GutterSpace = 4;
            // 
            // 
            // 
            this.treeViewAdv1.HelpTextControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeViewAdv1.HelpTextControl.Location = ((System.Drawing.Point)(resources.GetObject("treeViewAdv1.HelpTextControl.Location")));
            this.treeViewAdv1.HelpTextControl.Name = "helpText";
            this.treeViewAdv1.HelpTextControl.Size = ((System.Drawing.Size)(resources.GetObject("treeViewAdv1.HelpTextControl.Size")));
            this.treeViewAdv1.HelpTextControl.TabIndex = ((int)(resources.GetObject("treeViewAdv1.HelpTextControl.TabIndex")));
            this.treeViewAdv1.HelpTextControl.Text = resources.GetString("treeViewAdv1.HelpTextControl.Text");
            this.treeViewAdv1.LeftImageList = this.imageList1;
            this.treeViewAdv1.Name = "treeViewAdv1";
            treeNodeAdv1.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv1.EnsureDefaultOptionedChild = true;
            treeNodeAdv1.Expanded = true;
            treeNodeAdv1.Tag = "EACH_INJECTION";
            resources.ApplyResources(treeNodeAdv1, "treeNodeAdv1");
            treeNodeAdv2.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv2.EnsureDefaultOptionedChild = true;
            treeNodeAdv2.Height = 4;
            treeNodeAdv2.ShowCheckBox = false;
            resources.ApplyResources(treeNodeAdv2, "treeNodeAdv2");
            treeNodeAdv3.Background = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.Gray);
            treeNodeAdv3.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv3.EnsureDefaultOptionedChild = true;
            treeNodeAdv3.Height = 1;
            treeNodeAdv3.ShowCheckBox = false;
            resources.ApplyResources(treeNodeAdv3, "treeNodeAdv3");
            treeNodeAdv4.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv4.EnsureDefaultOptionedChild = true;
            treeNodeAdv4.Expanded = true;
            treeNodeAdv4.Height = 4;
            treeNodeAdv4.ShowCheckBox = false;
            resources.ApplyResources(treeNodeAdv4, "treeNodeAdv4");
            treeNodeAdv5.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv5.EnsureDefaultOptionedChild = true;
            treeNodeAdv5.Expanded = true;
            treeNodeAdv5.Height = 17;
            treeNodeAdv5.LeftImageIndices = new int[] { 0 };
            treeNodeAdv5.Tag = "BLANK";
            resources.ApplyResources(treeNodeAdv5, "treeNodeAdv5");
            treeNodeAdv6.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv6.EnsureDefaultOptionedChild = true;
            treeNodeAdv6.Height = 17;
            treeNodeAdv6.LeftImageIndices = new int[] { 1 };
            treeNodeAdv6.Tag = "MATRIX";
            resources.ApplyResources(treeNodeAdv6, "treeNodeAdv6");
            treeNodeAdv7.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv7.EnsureDefaultOptionedChild = true;
            treeNodeAdv7.Height = 17;
            treeNodeAdv7.LeftImageIndices = new int[] { 2 };
            treeNodeAdv7.Tag = "SPIKED";
            resources.ApplyResources(treeNodeAdv7, "treeNodeAdv7");
            treeNodeAdv8.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv8.EnsureDefaultOptionedChild = true;
            treeNodeAdv8.Height = 17;
            treeNodeAdv8.LeftImageIndices = new int[] { 5 };
            treeNodeAdv8.Tag = "UNSPIKED";
            resources.ApplyResources(treeNodeAdv8, "treeNodeAdv8");
            treeNodeAdv9.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv9.EnsureDefaultOptionedChild = true;
            treeNodeAdv9.Height = 17;
            treeNodeAdv9.LeftImageIndices = new int[] { 3 };
            treeNodeAdv9.Tag = "STANDARD";
            resources.ApplyResources(treeNodeAdv9, "treeNodeAdv9");
            treeNodeAdv10.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv10.EnsureDefaultOptionedChild = true;
            treeNodeAdv10.Height = 17;
            treeNodeAdv10.LeftImageIndices = new int[] { 6 };
            treeNodeAdv10.Tag = "VALIDATE";
            resources.ApplyResources(treeNodeAdv10, "treeNodeAdv10");
            treeNodeAdv11.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv11.EnsureDefaultOptionedChild = true;
            treeNodeAdv11.Height = 17;
            treeNodeAdv11.LeftImageIndices = new int[] { 4 };
            treeNodeAdv11.Tag = "UNKNOWN";
            resources.ApplyResources(treeNodeAdv11, "treeNodeAdv11");
            treeNodeAdv12.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv12.EnsureDefaultOptionedChild = true;
            treeNodeAdv12.Height = 4;
            treeNodeAdv12.LeftImageIndices = new int[0];
            treeNodeAdv12.ShowCheckBox = false;
            resources.ApplyResources(treeNodeAdv12, "treeNodeAdv12");
            treeNodeAdv13.Background = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.Gray);
            treeNodeAdv13.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv13.EnsureDefaultOptionedChild = true;
            treeNodeAdv13.Height = 1;
            treeNodeAdv13.ShowCheckBox = false;
            resources.ApplyResources(treeNodeAdv13, "treeNodeAdv13");
            treeNodeAdv14.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv14.EnsureDefaultOptionedChild = true;
            treeNodeAdv14.Height = 4;
            treeNodeAdv14.ShowCheckBox = false;
            resources.ApplyResources(treeNodeAdv14, "treeNodeAdv14");
            treeNodeAdv15.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv15.EnsureDefaultOptionedChild = true;
            treeNodeAdv15.Height = 17;
            treeNodeAdv15.LeftImageIndices = new int[] { 0 };
            treeNodeAdv15.Tag = "FIRST_INJECTION";
            resources.ApplyResources(treeNodeAdv15, "treeNodeAdv15");
            treeNodeAdv16.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv16.EnsureDefaultOptionedChild = true;
            treeNodeAdv16.Height = 17;
            treeNodeAdv16.LeftImageIndices = new int[] { 0 };
            treeNodeAdv16.Tag = "LAST_INJECTION";
            resources.ApplyResources(treeNodeAdv16, "treeNodeAdv16");
            treeNodeAdv17.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv17.EnsureDefaultOptionedChild = true;
            treeNodeAdv17.Height = 17;
            treeNodeAdv17.LeftImageIndices = new int[] { 0 };
            treeNodeAdv17.Tag = "LAST_INJECTION_OF_STANDARDS";
            resources.ApplyResources(treeNodeAdv17, "treeNodeAdv17");
            treeNodeAdv18.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv18.EnsureDefaultOptionedChild = true;
            treeNodeAdv18.Height = 4;
            treeNodeAdv18.ShowCheckBox = false;
            resources.ApplyResources(treeNodeAdv18, "treeNodeAdv18");
            treeNodeAdv19.Background = new Syncfusion.Drawing.BrushInfo(System.Drawing.Color.Gray);
            treeNodeAdv19.CheckState = System.Windows.Forms.CheckState.Checked;
            treeNodeAdv19.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv19.EnsureDefaultOptionedChild = true;
            treeNodeAdv19.Height = 1;
            treeNodeAdv19.ShowCheckBox = false;
            resources.ApplyResources(treeNodeAdv19, "treeNodeAdv19");
            treeNodeAdv20.Background = new Syncfusion.Drawing.BrushInfo();
            treeNodeAdv20.ChildStyle.EnsureDefaultOptionedChild = true;
            treeNodeAdv20.ChildStyle.ThemesEnabled = false;
            treeNodeAdv20.EnsureDefaultOptionedChild = true;
            treeNodeAdv20.Expanded = true;
            resources.ApplyResources(treeNodeAdv20, "treeNodeAdv20");
            treeNodeAdv20.Height = 20;
            treeNodeAdv20.ShowCheckBox = true;
            treeNodeAdv20.ShowOptionButton = false;
            treeNodeAdv20.ShowPlusMinus = false;
            treeNodeAdv20.Tag = "MORE_CONDITIONS";
            treeNodeAdv20.ThemesEnabled = false;
            this.treeViewAdv1.Nodes.AddRange(new Syncfusion.Windows.Forms.Tools.TreeNodeAdv[] {
            treeNodeAdv1,
            treeNodeAdv2,
            treeNodeAdv3,
            treeNodeAdv4,
            treeNodeAdv5,
            treeNodeAdv6,
            treeNodeAdv7,
            treeNodeAdv8,
            treeNodeAdv9,
            treeNodeAdv10,
            treeNodeAdv11,
            treeNodeAdv12,
            treeNodeAdv13,
            treeNodeAdv14,
            treeNodeAdv15,
            treeNodeAdv16,
            treeNodeAdv17,
            treeNodeAdv18,
            treeNodeAdv19,
            treeNodeAdv20});
            this.treeViewAdv1.Office2007ScrollBars = true;
            this.treeViewAdv1.Office2007ScrollBarsColorScheme = Syncfusion.Windows.Forms.Office2007ColorScheme.Managed;
            this.treeViewAdv1.ShowCheckBoxes = true;
            this.treeViewAdv1.ShowLines = false;
            this.treeViewAdv1.ShowPlusMinus = false;
            this.treeViewAdv1.ThemesEnabled = false;
            // 
            // 
            // 
            this.treeViewAdv1.ToolTipControl.BackColor = System.Drawing.SystemColors.Info;
            this.treeViewAdv1.ToolTipControl.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.treeViewAdv1.ToolTipControl.Location = ((System.Drawing.Point)(resources.GetObject("treeViewAdv1.ToolTipControl.Location")));
            this.treeViewAdv1.ToolTipControl.Name = "toolTip";
            this.treeViewAdv1.ToolTipControl.Size = ((System.Drawing.Size)(resources.GetObject("treeViewAdv1.ToolTipControl.Size")));
            this.treeViewAdv1.ToolTipControl.TabIndex = ((int)(resources.GetObject("treeViewAdv1.ToolTipControl.TabIndex")));
            this.treeViewAdv1.ToolTipControl.Text = resources.GetString("treeViewAdv1.ToolTipControl.Text");
            this.treeViewAdv1.AfterSelect += new System.EventHandler(this.AfterSelect);
            this.treeViewAdv1.AfterCheck += new Syncfusion.Windows.Forms.Tools.TreeNodeAdvEventHandler(this.AfterCheck);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            resources.ApplyResources(this.imageList1, "imageList1");
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // SetupConditionDropDownControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.treeViewAdv1);
            this.Name = "SetupConditionDropDownControl";
            resources.ApplyResources(this, "$this");
            ((System.ComponentModel.ISupportInitialize)(this.treeViewAdv1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.TreeViewAdv treeViewAdv1;
        private System.Windows.Forms.ImageList imageList1;
    }
}
