using System;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.Properties;
using Brimerel.Chromeleon;
using System.Drawing;

namespace Mivotor.Chromeleon.CommonControls
{
    public partial class SplashForm : Form
    {
        private System.ComponentModel.IContainer components;
        private Label m_LabelProductName;
        private Label m_LabelCopyright;
        private Label m_LabelProtect1;
        private Label m_LabelChromatography;       
        private TableLayoutPanel m_TableLayout;
        private Panel m_SplashPanel;

        public SplashForm()
        {
            InitializeComponent();
            // This static property turns off cross-thread checks for every control in the process,
            // not only this form.
            Control.CheckForIllegalCrossThreadCalls = false;
            m_LabelChromatography.Text = Resources.ChromatographyDataSystem;
            m_LabelProtect1.Text = Resources.CopyrightProtection;
        }

        public void ShowSplashForm()
        {
            Show();
            // On the first call, Show raises Load, so the setup runs twice; the second pass
            // repeats the same steps.
            AddBackgroundAndLabel();
        }

        protected override void OnLoad(EventArgs e)
        {
            AddBackgroundAndLabel();
            base.OnLoad(e);
        }

        private void AddBackgroundAndLabel()
        {
            // Skips the setup in the designer, where resources and ProductInfo are not read.
            if (!DesignMode)
            {
                m_LabelProductName.SuspendLayout();
                m_LabelCopyright.SuspendLayout();
                m_TableLayout.SuspendLayout();
                // Suspending layout on the labels, table and form lets all the text and color
                // changes be laid out in one pass at the ResumeLayout calls below.
                SuspendLayout();

                BackColor = Color.White;
                m_TableLayout.BackColor = Color.White;
                Image ori = Resources.Splash;
                // This Bitmap constructor scales the image to the form's current size, so a
                // 400x300 image on a 600x400 form becomes 600x400.
                var transformed = new Bitmap(ori, Width, Height);
                m_SplashPanel.BackgroundImage = transformed;

                Icon = Resources.ChromLach;
                
                m_SplashPanel.BackColor = Color.White;
                CenterToScreen();
                m_LabelProductName.Text = ProductInfo.ShortName;
                m_LabelCopyright.Text = ProductInfo.Copyright + " " + Resources.AllRightsReserved;
                m_LabelChromatography.Text =Resources.ChromatographyDataSystem;
                m_LabelProtect1.Text = Resources.CopyrightProtection;
                m_LabelProductName.BackColor = Color.White;
                m_LabelCopyright.BackColor = Color.White;
                m_LabelChromatography.BackColor = Color.White;
                m_LabelProtect1.BackColor = Color.White;
                m_TableLayout.BackColor = System.Drawing.Color.White;
                
                m_LabelProductName.Visible = true;
                m_LabelCopyright.Visible = true;
                m_LabelChromatography.Visible = true;
                m_LabelProtect1.Visible = true;
                m_TableLayout.Visible = true;
             
                m_LabelProductName.ResumeLayout();
                m_LabelCopyright.ResumeLayout();
                m_TableLayout.ResumeLayout();
                ResumeLayout();
                // Refresh repaints at once instead of waiting for a queued paint message.
                Refresh();
            }
        }

       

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
    }
}
