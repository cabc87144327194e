using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    public class MarginsVisualizationControl : UserControl
    {
        public enum Margins
        {
            None = 0,
            Top,
            Left,
            Bottom,
            Right,
            Header,
            Footer
        }

        private readonly Color SelectedMarginColor = Color.Orange;
        private readonly Color MarginColor = Color.DarkGray;

        private IPageSetup m_PageSetup;
        private Margins m_SelectedMargin;
        private IContainer components;

        public MarginsVisualizationControl()
        {
            InitializeComponent();
        }

        [Browsable(false)]
        public IPageSetup PageSetup
        {
            get { return m_PageSetup; }
            set
            {
                m_PageSetup = value;
                Refresh();
            }
        }

        public void SelectMargin(Margins margin)
        {
            m_SelectedMargin = margin;
            Refresh();
        }

        private Pen GetMarginPen(Margins margin)
        {
            return margin == m_SelectedMargin ? new Pen(SelectedMarginColor) : new Pen(MarginColor);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (m_PageSetup != null)
            {
                var pageSettings = m_PageSetup.ReadPageSettings();

                float paperWidth = (float) (pageSettings.PaperSize.Width/100.0);
                float paperHeight = (float) (pageSettings.PaperSize.Height/100.0);

                if (paperWidth <= 0 || paperHeight <= 0)
                    return;

                Rectangle area = ClientRectangle;
                float sheetScale = m_PageSetup.Orientation == PageOrientation.Portrait
                    ? Math.Min(area.Width/paperWidth, area.Height/paperHeight)
                    : Math.Min(area.Width/paperHeight, area.Height/paperWidth);
                if (m_PageSetup.Orientation == PageOrientation.Portrait)
                {
                    paperWidth = (float) (pageSettings.PaperSize.Width/100.0)*sheetScale;
                    paperHeight = (float) (pageSettings.PaperSize.Height/100.0)*sheetScale;
                }
                else
                {
                    paperWidth = (float) (pageSettings.PaperSize.Height/100.0)*sheetScale;
                    paperHeight = (float) (pageSettings.PaperSize.Width/100.0)*sheetScale;
                }

                float x = (float) (area.Width/2.0 - paperWidth/2.0);
                float y = (float) (area.Height/2.0 - paperHeight/2.0);

                var paper = new RectangleF(x, y, paperWidth, paperHeight);
                e.Graphics.FillRectangle(Brushes.White, paper);
                e.Graphics.DrawRectangle(Pens.Black, paper.Left, paper.Top, paper.Width, paper.Height);

                float yy = (float) (paper.Top + m_PageSetup.TopMargin*sheetScale);
                e.Graphics.DrawLine(GetMarginPen(Margins.Top), paper.Left, yy, paper.Right, yy);
                yy = (float) (paper.Top + m_PageSetup.HeaderMargin*sheetScale);
                e.Graphics.DrawLine(GetMarginPen(Margins.Header), paper.Left, yy, paper.Right, yy);
                yy = (float) (paper.Bottom - m_PageSetup.BottomMargin*sheetScale);
                e.Graphics.DrawLine(GetMarginPen(Margins.Bottom), paper.Left, yy, paper.Right, yy);
                yy = (float) (paper.Bottom - m_PageSetup.FooterMargin*sheetScale);
                e.Graphics.DrawLine(GetMarginPen(Margins.Footer), paper.Left, yy, paper.Right, yy);

                float xx = (float) (paper.Left + m_PageSetup.LeftMargin*sheetScale);
                e.Graphics.DrawLine(GetMarginPen(Margins.Left), xx, paper.Top, xx, paper.Bottom);
                xx = (float) (paper.Right - m_PageSetup.RightMargin*sheetScale);
                e.Graphics.DrawLine(GetMarginPen(Margins.Right), xx, paper.Top, xx, paper.Bottom);

                // Display sample content
                Image sample = Properties.Resources.Sheet_32x32;

                x = paper.Left;
                y = paper.Top;

                if (m_PageSetup.CenterHorizontally)
                    x += (float) (paper.Width/2.0 - sample.Width/2.0);
                if (m_PageSetup.CenterVertically)
                    y += (float) (paper.Height/2.0 - sample.Height/2.0);

                x = (float) Math.Max(x, paper.Left + m_PageSetup.LeftMargin*sheetScale);
                y = (float) Math.Max(y, paper.Top + m_PageSetup.TopMargin*sheetScale);

                e.Graphics.DrawImage(sample, new PointF(x, y));
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MarginsVisualizationControl));
            this.SuspendLayout();
            // 
            // MarginsVisualizationControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MarginsVisualizationControl";
            this.ResumeLayout(false);

        }
    }
}
