namespace Mivotor.Chromeleon.CommonControls
{
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Windows.Forms.VisualStyles;

    partial class SplashForm
    {
        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
            this.m_LabelProtect1 = new System.Windows.Forms.Label();
            this.m_LabelChromatography = new System.Windows.Forms.Label();
            this.m_LabelProductName = new System.Windows.Forms.Label();
            this.m_LabelCopyright = new System.Windows.Forms.Label();
            this.m_TableLayout = new System.Windows.Forms.TableLayoutPanel();
            this.m_SplashPanel = new System.Windows.Forms.Panel();
            this.m_TableLayout.SuspendLayout();
            this.m_SplashPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_LabelProtect1
            // 
            resources.ApplyResources(this.m_LabelProtect1, "m_LabelProtect1");
            this.m_LabelProtect1.ForeColor = System.Drawing.Color.Black;
            this.m_LabelProtect1.Name = "m_LabelProtect1";
            // 
            // m_LabelChromatography
            // 
            resources.ApplyResources(this.m_LabelChromatography, "m_LabelChromatography");
            this.m_LabelChromatography.BackColor = System.Drawing.Color.White;
            this.m_LabelChromatography.ForeColor = System.Drawing.Color.Black;
            this.m_LabelChromatography.Name = "m_LabelChromatography";
            // 
            // m_LabelProductName
            // 
            resources.ApplyResources(this.m_LabelProductName, "m_LabelProductName");
            this.m_LabelProductName.BackColor = System.Drawing.Color.White;
            this.m_LabelProductName.ForeColor = System.Drawing.Color.FromArgb(0, 158, 219);
            this.m_LabelProductName.Name = "m_LabelProductName";
            // 
            // m_LabelCopyright
            // 
            resources.ApplyResources(this.m_LabelCopyright, "m_LabelCopyright");
            this.m_LabelCopyright.ForeColor = System.Drawing.Color.Black;
            this.m_LabelCopyright.Name = "m_LabelCopyright";
            this.m_TableLayout.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.m_TableLayout, "m_TableLayout");
            this.m_TableLayout.Controls.Add(this.m_LabelProductName, 0, 0);
            this.m_TableLayout.Controls.Add(this.m_LabelProtect1, 0, 4);
            this.m_TableLayout.Controls.Add(this.m_LabelChromatography, 0, 1);
            this.m_TableLayout.Controls.Add(this.m_LabelCopyright, 0, 3);
            this.m_TableLayout.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this.m_TableLayout.Name = "m_TableLayout";
            this.m_SplashPanel.BackgroundImage = global::Mivotor.Chromeleon.CommonControls.Properties.Resources.Splash;
            this.m_SplashPanel.Controls.Add(this.m_TableLayout);
            this.m_SplashPanel.ForeColor = System.Drawing.Color.White;
            resources.ApplyResources(this.m_SplashPanel, "m_SplashPanel");
            this.m_SplashPanel.Name = "m_SplashPanel";
            // 
            // SplashForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ControlBox = false;
            this.Controls.Add(this.m_SplashPanel);
            this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "SplashForm";
            this.ShowInTaskbar = false;
            this.TransparencyKey = System.Drawing.Color.Magenta;
            this.m_TableLayout.ResumeLayout(false);
            this.m_TableLayout.PerformLayout();
            this.m_SplashPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
