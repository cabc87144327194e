namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    partial class SheetSettingsControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SheetSettingsControl));
            this.m_PrintColumnHeadings = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_PrintRowHeadings = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_PrintBlackAndWhite = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_PrintGridlines = new Syncfusion.Windows.Forms.Tools.CheckBoxAdv();
            this.m_ImageLeftToRight = new System.Windows.Forms.PictureBox();
            this.m_ImagePageOrderTopToBottom = new System.Windows.Forms.PictureBox();
            this.m_PageOrderLeftToRight = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.m_PageOrderTopToBottom = new Syncfusion.Windows.Forms.Tools.RadioButtonAdv();
            this.separatorLinePrint = new Mivotor.Common.Controls.SeparatorLine();
            this.separatorLinePageOrder = new Mivotor.Common.Controls.SeparatorLine();
            ((System.ComponentModel.ISupportInitialize)(this.m_PrintColumnHeadings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PrintRowHeadings)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PrintBlackAndWhite)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PrintGridlines)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ImageLeftToRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ImagePageOrderTopToBottom)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PageOrderLeftToRight)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PageOrderTopToBottom)).BeginInit();
            this.SuspendLayout();
            // 
            // m_PrintColumnHeadings
            // 
            this.m_PrintColumnHeadings.BorderColor = System.Drawing.SystemColors.WindowFrame;
            this.m_PrintColumnHeadings.GradientEnd = System.Drawing.SystemColors.ControlDark;
            this.m_PrintColumnHeadings.GradientStart = System.Drawing.SystemColors.Control;
            this.m_PrintColumnHeadings.HotBorderColor = System.Drawing.SystemColors.WindowFrame;
            this.m_PrintColumnHeadings.ImageCheckBoxSize = new System.Drawing.Size(13, 13);
            resources.ApplyResources(this.m_PrintColumnHeadings, "m_PrintColumnHeadings");
            this.m_PrintColumnHeadings.Name = "m_PrintColumnHeadings";
            this.m_PrintColumnHeadings.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_PrintColumnHeadings.ShadowColor = System.Drawing.Color.Black;
            this.m_PrintColumnHeadings.ShadowOffset = new System.Drawing.Point(2, 2);
            this.m_PrintColumnHeadings.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_PrintColumnHeadings.ThemesEnabled = false;
            this.m_PrintColumnHeadings.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
            // 
            // m_PrintRowHeadings
            // 
            this.m_PrintRowHeadings.BorderColor = System.Drawing.SystemColors.WindowFrame;
            this.m_PrintRowHeadings.GradientEnd = System.Drawing.SystemColors.ControlDark;
            this.m_PrintRowHeadings.GradientStart = System.Drawing.SystemColors.Control;
            this.m_PrintRowHeadings.HotBorderColor = System.Drawing.SystemColors.WindowFrame;
            this.m_PrintRowHeadings.ImageCheckBoxSize = new System.Drawing.Size(13, 13);
            resources.ApplyResources(this.m_PrintRowHeadings, "m_PrintRowHeadings");
            this.m_PrintRowHeadings.Name = "m_PrintRowHeadings";
            this.m_PrintRowHeadings.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_PrintRowHeadings.ShadowColor = System.Drawing.Color.Black;
            this.m_PrintRowHeadings.ShadowOffset = new System.Drawing.Point(2, 2);
            this.m_PrintRowHeadings.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_PrintRowHeadings.ThemesEnabled = false;
            this.m_PrintRowHeadings.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
            // 
            // m_PrintBlackAndWhite
            // 
            this.m_PrintBlackAndWhite.BorderColor = System.Drawing.SystemColors.WindowFrame;
            this.m_PrintBlackAndWhite.GradientEnd = System.Drawing.SystemColors.ControlDark;
            this.m_PrintBlackAndWhite.GradientStart = System.Drawing.SystemColors.Control;
            this.m_PrintBlackAndWhite.HotBorderColor = System.Drawing.SystemColors.WindowFrame;
            this.m_PrintBlackAndWhite.ImageCheckBoxSize = new System.Drawing.Size(13, 13);
            resources.ApplyResources(this.m_PrintBlackAndWhite, "m_PrintBlackAndWhite");
            this.m_PrintBlackAndWhite.Name = "m_PrintBlackAndWhite";
            this.m_PrintBlackAndWhite.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_PrintBlackAndWhite.ShadowColor = System.Drawing.Color.Black;
            this.m_PrintBlackAndWhite.ShadowOffset = new System.Drawing.Point(2, 2);
            this.m_PrintBlackAndWhite.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_PrintBlackAndWhite.ThemesEnabled = false;
            this.m_PrintBlackAndWhite.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
            // 
            // m_PrintGridlines
            // 
            this.m_PrintGridlines.BorderColor = System.Drawing.SystemColors.WindowFrame;
            this.m_PrintGridlines.GradientEnd = System.Drawing.SystemColors.ControlDark;
            this.m_PrintGridlines.GradientStart = System.Drawing.SystemColors.Control;
            this.m_PrintGridlines.HotBorderColor = System.Drawing.SystemColors.WindowFrame;
            this.m_PrintGridlines.ImageCheckBoxSize = new System.Drawing.Size(13, 13);
            resources.ApplyResources(this.m_PrintGridlines, "m_PrintGridlines");
            this.m_PrintGridlines.Name = "m_PrintGridlines";
            this.m_PrintGridlines.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_PrintGridlines.ShadowColor = System.Drawing.Color.Black;
            this.m_PrintGridlines.ShadowOffset = new System.Drawing.Point(2, 2);
            this.m_PrintGridlines.Style = Syncfusion.Windows.Forms.Tools.CheckBoxAdvStyle.Office2007;
            this.m_PrintGridlines.ThemesEnabled = false;
            this.m_PrintGridlines.CheckedChanged += new Syncfusion.Windows.Forms.Tools.CheckedChangedEventHandler(this.OnCheckedChanged);
            // 
            // m_ImageLeftToRight
            // 
            this.m_ImageLeftToRight.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PageOrderLeftToRight;
            resources.ApplyResources(this.m_ImageLeftToRight, "m_ImageLeftToRight");
            this.m_ImageLeftToRight.Name = "m_ImageLeftToRight";
            this.m_ImageLeftToRight.TabStop = false;
            // 
            // m_ImagePageOrderTopToBottom
            // 
            this.m_ImagePageOrderTopToBottom.Image = global::Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Properties.Resources.PageOrderTopToDown;
            resources.ApplyResources(this.m_ImagePageOrderTopToBottom, "m_ImagePageOrderTopToBottom");
            this.m_ImagePageOrderTopToBottom.Name = "m_ImagePageOrderTopToBottom";
            this.m_ImagePageOrderTopToBottom.TabStop = false;
            // 
            // m_PageOrderLeftToRight
            // 
            this.m_PageOrderLeftToRight.BorderColor = System.Drawing.SystemColors.WindowFrame;
            this.m_PageOrderLeftToRight.GradientEnd = System.Drawing.SystemColors.ControlDark;
            this.m_PageOrderLeftToRight.GradientStart = System.Drawing.SystemColors.Control;
            this.m_PageOrderLeftToRight.HotBorderColor = System.Drawing.SystemColors.WindowFrame;
            this.m_PageOrderLeftToRight.ImageCheckBoxSize = new System.Drawing.Size(13, 13);
            resources.ApplyResources(this.m_PageOrderLeftToRight, "m_PageOrderLeftToRight");
            this.m_PageOrderLeftToRight.Name = "m_PageOrderLeftToRight";
            this.m_PageOrderLeftToRight.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_PageOrderLeftToRight.ShadowColor = System.Drawing.Color.Black;
            this.m_PageOrderLeftToRight.ShadowOffset = new System.Drawing.Point(2, 2);
            this.m_PageOrderLeftToRight.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_PageOrderLeftToRight.ThemesEnabled = false;
            this.m_PageOrderLeftToRight.CheckChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // m_PageOrderTopToBottom
            // 
            this.m_PageOrderTopToBottom.BorderColor = System.Drawing.SystemColors.WindowFrame;
            this.m_PageOrderTopToBottom.GradientEnd = System.Drawing.SystemColors.ControlDark;
            this.m_PageOrderTopToBottom.GradientStart = System.Drawing.SystemColors.Control;
            this.m_PageOrderTopToBottom.HotBorderColor = System.Drawing.SystemColors.WindowFrame;
            this.m_PageOrderTopToBottom.ImageCheckBoxSize = new System.Drawing.Size(13, 13);
            resources.ApplyResources(this.m_PageOrderTopToBottom, "m_PageOrderTopToBottom");
            this.m_PageOrderTopToBottom.Name = "m_PageOrderTopToBottom";
            this.m_PageOrderTopToBottom.Office2007ColorScheme = Syncfusion.Windows.Forms.Office2007Theme.Managed;
            this.m_PageOrderTopToBottom.ShadowColor = System.Drawing.Color.Black;
            this.m_PageOrderTopToBottom.ShadowOffset = new System.Drawing.Point(2, 2);
            this.m_PageOrderTopToBottom.Style = Syncfusion.Windows.Forms.Tools.RadioButtonAdvStyle.Office2007;
            this.m_PageOrderTopToBottom.ThemesEnabled = false;
            this.m_PageOrderTopToBottom.CheckChanged += new System.EventHandler(this.OnCheckChanged);
            // 
            // separatorLinePrint
            // 
            resources.ApplyResources(this.separatorLinePrint, "separatorLinePrint");
            this.separatorLinePrint.BackColor = System.Drawing.Color.Transparent;
            this.separatorLinePrint.Image = null;
            this.separatorLinePrint.LineColor = System.Drawing.Color.LightGray;
            this.separatorLinePrint.Name = "separatorLinePrint";
            this.separatorLinePrint.TabStop = false;
            // 
            // separatorLinePageOrder
            // 
            resources.ApplyResources(this.separatorLinePageOrder, "separatorLinePageOrder");
            this.separatorLinePageOrder.BackColor = System.Drawing.Color.Transparent;
            this.separatorLinePageOrder.Image = null;
            this.separatorLinePageOrder.LineColor = System.Drawing.Color.LightGray;
            this.separatorLinePageOrder.Name = "separatorLinePageOrder";
            this.separatorLinePageOrder.TabStop = false;
            // 
            // SheetSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_ImageLeftToRight);
            this.Controls.Add(this.m_ImagePageOrderTopToBottom);
            this.Controls.Add(this.separatorLinePageOrder);
            this.Controls.Add(this.m_PageOrderLeftToRight);
            this.Controls.Add(this.m_PrintColumnHeadings);
            this.Controls.Add(this.m_PageOrderTopToBottom);
            this.Controls.Add(this.separatorLinePrint);
            this.Controls.Add(this.m_PrintRowHeadings);
            this.Controls.Add(this.m_PrintBlackAndWhite);
            this.Controls.Add(this.m_PrintGridlines);
            this.Name = "SheetSettingsControl";
            ((System.ComponentModel.ISupportInitialize)(this.m_PrintColumnHeadings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PrintRowHeadings)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PrintBlackAndWhite)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PrintGridlines)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ImageLeftToRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_ImagePageOrderTopToBottom)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PageOrderLeftToRight)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_PageOrderTopToBottom)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_PrintRowHeadings;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_PrintBlackAndWhite;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_PrintGridlines;
        private Syncfusion.Windows.Forms.Tools.CheckBoxAdv m_PrintColumnHeadings;
        private System.Windows.Forms.PictureBox m_ImagePageOrderTopToBottom;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_PageOrderLeftToRight;
        private Syncfusion.Windows.Forms.Tools.RadioButtonAdv m_PageOrderTopToBottom;
        private System.Windows.Forms.PictureBox m_ImageLeftToRight;
        private Mivotor.Common.Controls.SeparatorLine separatorLinePrint;
        private Mivotor.Common.Controls.SeparatorLine separatorLinePageOrder;
    }
}
