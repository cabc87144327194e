// Stand-in for Syncfusion.Windows.Forms.Tools.WizardControl (Syncfusion.Tools.Windows): a banner with the
// selected page's title and description, the pages one at a time, and Back / Next / Finish / Cancel buttons.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public class WizardControl : ContainerControl
    {
        internal sealed class PageHost : Panel
        {
            internal WizardControl Wizard;
        }

        private readonly Label m_LabelTitle = new Label { Dock = DockStyle.Top, Height = 22, Font = new Font(Control.DefaultFont, FontStyle.Bold) };
        private readonly Label m_LabelDescription = new Label { Dock = DockStyle.Top, Height = 22 };
        private readonly Panel m_Banner = new Panel { Dock = DockStyle.Top, Height = 52, BackColor = Color.White, Padding = new Padding(8, 4, 8, 4) };
        private readonly PageHost m_Host = new PageHost { Dock = DockStyle.Fill };
        private readonly FlowLayoutPanel m_ButtonBar = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 38, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
        private WizardControlPage[] m_Pages = new WizardControlPage[0];
        private WizardControlPage m_SelectedPage;

        public WizardControl()
        {
            m_Host.Wizard = this;
            m_Banner.Controls.Add(m_LabelDescription);
            m_Banner.Controls.Add(m_LabelTitle);
            CancelButton = new Button { Text = "Cancel" };
            FinishButton = new Button { Text = "Finish" };
            NextButton = new Button { Text = "Next >" };
            BackButton = new Button { Text = "< Back" };
            m_ButtonBar.Controls.AddRange(new Control[] { CancelButton, FinishButton, NextButton, BackButton });
            Controls.Add(m_Host);
            Controls.Add(m_ButtonBar);
            Controls.Add(m_Banner);
            BackButton.Click += (sender, e) => OnBack();
            NextButton.Click += (sender, e) => OnNext();
            FinishButton.Click += (sender, e) => FinishButton_Click?.Invoke(this, EventArgs.Empty);
            CancelButton.Click += (sender, e) => CancelButton_Click?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler NextButton_Click;
        public event EventHandler FinishButton_Click;
        public event EventHandler CancelButton_Click;

        public Button BackButton { get; }
        public Button NextButton { get; }
        public Button FinishButton { get; }
        public Button CancelButton { get; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WizardControlPage[] WizardPages
        {
            get { return m_Pages; }
            set
            {
                m_Host.Controls.Clear();
                m_Pages = value ?? new WizardControlPage[0];
                foreach (var page in m_Pages)
                {
                    page.Dock = DockStyle.Fill;
                    page.Visible = false;
                    m_Host.Controls.Add(page);
                }
                SelectedWizardPage = m_Pages.Length > 0 ? m_Pages[0] : null;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WizardControlPage SelectedWizardPage
        {
            get { return m_SelectedPage; }
            set
            {
                if (m_SelectedPage != null && m_SelectedPage != value)
                    m_SelectedPage.Visible = false;
                m_SelectedPage = value;
                if (m_SelectedPage != null)
                {
                    m_SelectedPage.Visible = true;
                    m_SelectedPage.BringToFront();
                }
                UpdateState();
            }
        }

        private int SelectedIndex => Array.IndexOf(m_Pages, m_SelectedPage);

        private void OnNext()
        {
            if (SelectedIndex < 0 || SelectedIndex + 1 >= m_Pages.Length)
                return;
            SelectedWizardPage = m_Pages[SelectedIndex + 1];
            NextButton_Click?.Invoke(this, EventArgs.Empty);
        }

        private void OnBack()
        {
            if (SelectedIndex <= 0)
                return;
            SelectedWizardPage = m_Pages[SelectedIndex - 1];
        }

        internal void UpdateState()
        {
            m_LabelTitle.Text = m_SelectedPage?.Title ?? string.Empty;
            m_LabelDescription.Text = m_SelectedPage?.Description ?? string.Empty;
            int index = SelectedIndex;
            BackButton.Enabled = index > 0;
            NextButton.Enabled = index >= 0 && index + 1 < m_Pages.Length && m_SelectedPage.NextEnabled;
            FinishButton.Enabled = index == m_Pages.Length - 1;
        }
    }
}
