/*
 * Hosts a sequence of wizard pages in a panel between a header and a button row, showing one page
 * at a time. The presenter built at the end of the constructor receives this view and the context.
 * The PageControls setter subscribes to each page's PageValidated event, adds each page's view
 * hidden and selects the first page. Navigation asks the current page to deactivate before
 * switching, and page validation decides through UpdateButtons which of Back, Next and Finish are
 * enabled. m_CurrentIndex is the shared state: -1 means no page is shown, otherwise it indexes
 * m_PageControls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.CommonControls.WizardControl
{
    /// <summary>
    /// The common wizard frame (written from the callers in 028): a header with the context's description
    /// and the current page's title, the current page, and Back / Next / Finish / Cancel. A page shows as
    /// itself when it is a control, or as its hosted control (<see cref="IPageHost"/>). Next and Finish
    /// follow the page's validation; Finish raises <see cref="SelectionCompleted"/> once the last page
    /// agrees to be left, Cancel raises <see cref="Cancel"/>.
    /// </summary>
    public class CommonWizardControl : UserControl, IWizardControlView
    {
        private readonly IWizardContext m_Context;
        private readonly Panel m_Header;
        private readonly PictureBox m_PictureBoxIcon;
        private readonly Label m_LabelTitle;
        private readonly Label m_LabelDescription;
        private readonly Panel m_PagePanel;
        private readonly FlowLayoutPanel m_ButtonPanel;
        private readonly Button m_ButtonBack;
        private readonly Button m_ButtonNext;
        private readonly Button m_ButtonFinish;
        private readonly Button m_ButtonCancel;
        private IList<IPageControl> m_PageControls = new List<IPageControl>();
        /// <summary>
        /// -1 while no page is shown; CurrentPage then returns null.
        /// </summary>
        private int m_CurrentIndex = -1;

        public CommonWizardControl(IWizardContext context)
        {
            m_Context = context;

            m_PictureBoxIcon = new PictureBox { Dock = DockStyle.Right, Width = 40, SizeMode = PictureBoxSizeMode.CenterImage };
            m_LabelTitle = new Label { Dock = DockStyle.Top, Height = 22, Font = new Font(Font, FontStyle.Bold) };
            m_LabelDescription = new Label { Dock = DockStyle.Fill };
            m_Header = new Panel { Dock = DockStyle.Top, Height = 56, Padding = new Padding(8, 6, 8, 4), BackColor = SystemColors.Window };
            m_Header.Controls.Add(m_LabelDescription);
            m_Header.Controls.Add(m_LabelTitle);
            // Docking runs from the last-added control, so the icon takes the right edge first,
            // the title takes the top of the rest and the description fills what remains.
            m_Header.Controls.Add(m_PictureBoxIcon);

            m_PagePanel = new Panel { Dock = DockStyle.Fill, Padding = new Padding(4) };

            m_ButtonCancel = new Button { Text = "Cancel", AutoSize = true };
            m_ButtonFinish = new Button { Text = "Finish", AutoSize = true };
            m_ButtonNext = new Button { Text = "Next >", AutoSize = true };
            m_ButtonBack = new Button { Text = "< Back", AutoSize = true };
            m_ButtonPanel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft, Padding = new Padding(4) };
            // The flow runs right to left, so Cancel sits at the right edge and the row reads
            // Back, Next, Finish, Cancel from left to right.
            m_ButtonPanel.Controls.AddRange(new Control[] { m_ButtonCancel, m_ButtonFinish, m_ButtonNext, m_ButtonBack });
            m_ButtonBack.Click += (s, e) => Navigate(-1, LeavePageReason.Back);
            m_ButtonNext.Click += (s, e) => Navigate(1, LeavePageReason.Next);
            m_ButtonFinish.Click += OnFinishClick;
            m_ButtonCancel.Click += OnCancelClick;

            Controls.Add(m_PagePanel);
            Controls.Add(m_ButtonPanel);
            // Added last so the header docks first at the top, then the button row at the bottom,
            // and the page panel fills the middle.
            Controls.Add(m_Header);
            Size = new Size(600, 450);

            new WizardControlPresenter<CommonWizardControl, IWizardContext>(this, context).LoadPages();
        }

        /// <summary>Raised when the last page was left with Finish.</summary>
        public event EventHandler<WizardControlEventArgs> SelectionCompleted;

        /// <summary>Raised when the user cancels the wizard.</summary>
        public new event EventHandler<WizardControlEventArgs> Cancel;

        /// <summary>The image shown in the header.</summary>
        public Image Icon
        {
            get { return m_PictureBoxIcon.Image; }
            set { m_PictureBoxIcon.Image = value; }
        }

        public bool CancelEnabled
        {
            get { return m_ButtonCancel.Enabled; }
            set { m_ButtonCancel.Enabled = value; }
        }

        public IList<IPageControl> PageControls
        {
            set
            {
                // Unhooks the previous pages so a page dropped from the wizard no longer changes
                // the header or the buttons.
                foreach (IPageControl page in m_PageControls)
                    page.PageValidated -= OnPageValidated;
                m_PagePanel.Controls.Clear();
                // A null list is taken as empty: no page is shown, and Back, Next and Finish all
                // end up disabled.
                m_PageControls = value ?? new List<IPageControl>();
                m_CurrentIndex = -1;
                foreach (IPageControl page in m_PageControls)
                {
                    page.PageValidated += OnPageValidated;
                    Control control = PageView(page);
                    // A page that is neither a control nor a host still counts as a page and gets
                    // a header, but nothing is shown for it in the panel.
                    if (control != null)
                    {
                        control.Dock = DockStyle.Fill;
                        control.Visible = false;
                        m_PagePanel.Controls.Add(control);
                    }
                }
                if (m_PageControls.Count > 0)
                    SelectPageControl(0);
                else
                    UpdateButtons();
            }
        }

        public IPageControl CurrentPage
        {
            get { return m_CurrentIndex >= 0 && m_CurrentIndex < m_PageControls.Count ? m_PageControls[m_CurrentIndex] : null; }
        }

        public bool SelectPageControl(int itemIndex)
        {
            // An out-of-range request returns false and leaves the current page shown, so a step
            // past either end stays where it is.
            if (itemIndex < 0 || itemIndex >= m_PageControls.Count)
                return false;
            // Selecting here does not ask the old page to deactivate; Navigate does that before
            // calling in.
            IPageControl current = CurrentPage;
            if (current != null)
            {
                current.Visible = false;
                // Both the page and its view are hidden, because for a hosted page they are
                // different objects.
                Control view = PageView(current);
                if (view != null)
                    view.Visible = false;
            }
            m_CurrentIndex = itemIndex;
            IPageControl page = m_PageControls[itemIndex];
            Control pageView = PageView(page);
            if (pageView != null)
                pageView.Visible = true;
            page.Visible = true;
            m_LabelTitle.Text = page.Title;
            // A page without its own description shows the context's description.
            m_LabelDescription.Text = String.IsNullOrEmpty(page.Description) ? m_Context.Description : page.Description;
            page.OnActivatePage();
            UpdateButtons();
            return true;
        }

        /// <summary>
        /// Shows an error of the current page in the header and stops the way forward until the page
        /// validates again.
        /// </summary>
        public void SetError(string errorTitle, string errorMessage)
        {
            // These header texts are overwritten; OnPageValidated restores the page's title,
            // description and normal text colour once the current page validates again.
            m_LabelTitle.Text = errorTitle;
            m_LabelDescription.Text = errorMessage;
            m_LabelDescription.ForeColor = Color.Red;
            m_ButtonNext.Enabled = false;
            m_ButtonFinish.Enabled = false;
        }

        private static Control PageView(IPageControl page)
        {
            IPageHost host = page as IPageHost;
            if (host != null)
                return host.HostedControl;
            return page as Control;
        }

        private void Navigate(int step, LeavePageReason reason)
        {
            IPageControl page = CurrentPage;
            // A page that returns false from OnDeactivatePage keeps the wizard on it.
            if (page != null && !page.OnDeactivatePage(reason))
                return;
            SelectPageControl(m_CurrentIndex + step);
        }

        private void OnPageValidated(object sender, EventArgs e)
        {
            // Other pages may validate too, but only the shown page changes the header and the
            // buttons.
            if (sender == CurrentPage)
            {
                IPageControl page = CurrentPage;
                m_LabelTitle.Text = page.Title;
                m_LabelDescription.ForeColor = ForeColor;
                m_LabelDescription.Text = String.IsNullOrEmpty(page.Description) ? m_Context.Description : page.Description;
                UpdateButtons();
                // Auto-advance goes through Navigate, so the page can still refuse. Example: with
                // 3 pages on index 1, a valid AutoNext page moves to index 2; on index 2 it stays,
                // since there is no next page.
                if (page.AutoNext && page.ValidationResult == ValidationResult.Ok && m_CurrentIndex < m_PageControls.Count - 1)
                    Navigate(1, LeavePageReason.Next);
            }
        }

        private void UpdateButtons()
        {
            IPageControl page = CurrentPage;
            bool valid = page != null && page.ValidationResult == ValidationResult.Ok;
            // Example: with 3 pages on index 2 and a valid page, Back and Finish are on and Next
            // is off. With no pages the index is -1, which equals Count - 1, but with no page
            // nothing is valid, so all three are off.
            bool last = m_CurrentIndex == m_PageControls.Count - 1;
            m_ButtonBack.Enabled = m_CurrentIndex > 0;
            m_ButtonNext.Enabled = valid && !last;
            m_ButtonFinish.Enabled = valid && last;
        }

        private void OnFinishClick(object sender, EventArgs e)
        {
            IPageControl page = CurrentPage;
            // Validation is checked again here, and the last page is asked to deactivate with the
            // Finish reason and can refuse; Finish never changes the shown page.
            if (page == null || page.ValidationResult != ValidationResult.Ok || !page.OnDeactivatePage(LeavePageReason.Finish))
                return;
            if (SelectionCompleted != null)
                SelectionCompleted(this, new WizardControlEventArgs { WizardContext = m_Context });
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            // Set before the event is raised so handlers already see the wizard as cancelled; no
            // page is asked to deactivate.
            m_Context.CancelledWizard = true;
            if (Cancel != null)
                Cancel(this, new WizardControlEventArgs { WizardContext = m_Context });
        }
    }
}
