// Stand-in for Syncfusion.Windows.Forms.Tools.WizardControl (Syncfusion.Tools.Windows): a banner with the
// selected page's title and description, the pages one at a time, and Back / Next / Finish / Cancel / Help
// buttons, shown as the selected page says. The banner may be the caller's panel (BannerPanel) with the
// caller's title and description labels; the pages may sit in the caller's container (WizardPageContainer).
// Next goes to the page's NextPage (or the next page of the list), Back to its PreviousPage (or the page
// shown before); BeforeNext and the page's ValidatePage may keep the page, BeforePageSelect may keep a page from
// being shown. The buttons are ordered by their GridBagLayout positions once these are set.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public class WizardControl : ContainerControl, ISupportInitialize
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
        private readonly Stack<WizardControlPage> m_History = new Stack<WizardControlPage>();
        private WizardControlPage[] m_Pages = new WizardControlPage[0];
        private WizardControlPage m_SelectedPage;
        private Control m_BannerPanel;
        private Control m_PageContainer;

        public WizardControl()
        {
            m_Host.Wizard = this;
            m_Banner.Controls.Add(m_LabelDescription);
            m_Banner.Controls.Add(m_LabelTitle);
            Title = m_LabelTitle;
            Description = m_LabelDescription;
            HelpButton = new ButtonAdv { Text = "Help", Visible = false };
            CancelButton = new ButtonAdv { Text = "Cancel" };
            FinishButton = new ButtonAdv { Text = "Finish" };
            NextButton = new ButtonAdv { Text = "Next >" };
            BackButton = new ButtonAdv { Text = "< Back" };
            m_ButtonBar.Controls.AddRange(new Control[] { HelpButton, CancelButton, FinishButton, NextButton, BackButton });
            GridBagLayout = new GridBagLayout();
            GridBagLayout.LayoutChanged += (sender, e) => OrderButtons();
            Controls.Add(m_Host);
            Controls.Add(m_ButtonBar);
            Controls.Add(m_Banner);
            BackButton.Click += (sender, e) => OnBack();
            NextButton.Click += (sender, e) => OnNext();
            FinishButton.Click += (sender, e) =>
            {
                if (m_SelectedPage != null && !m_SelectedPage.RaiseValidatePage())
                    return;
                m_SelectedPage?.RaiseFinishClick();
                Finish?.Invoke(this, EventArgs.Empty);
                FinishButton_Click?.Invoke(this, EventArgs.Empty);
            };
            CancelButton.Click += (sender, e) =>
            {
                Cancel?.Invoke(this, EventArgs.Empty);
                CancelButton_Click?.Invoke(this, EventArgs.Empty);
            };
            HelpButton.Click += (sender, e) => Help?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler NextButton_Click;
        public event EventHandler FinishButton_Click;
        public event EventHandler CancelButton_Click;

        /// <summary>Raised after Next has shown the next page.</summary>
        public event EventHandler Next;

        public event EventHandler Back;

        public event EventHandler Finish;

        public event EventHandler Cancel;

        public event EventHandler Help;

        /// <summary>Raised when Next is clicked, before the page is left; a cancel keeps the page.</summary>
        public event CancelEventHandler BeforeNext;

        /// <summary>Raised before a page is shown; a cancel keeps the page shown before.</summary>
        public event WizardPageSelectEventHandler BeforePageSelect;

        /// <summary>Whether clicking Back validates the page first (the Back button's CausesValidation).</summary>
        public bool BackButtonCausesValidation
        {
            get { return BackButton.CausesValidation; }
            set { BackButton.CausesValidation = value; }
        }

        /// <summary>Whether the banner lays itself out (kept as set).</summary>
        public bool AutoLayoutBanner { get; set; }

        /// <summary>Whether the title lays itself out (kept as set).</summary>
        public bool AutoLayoutTitle { get; set; }

        /// <summary>Whether the description lays itself out (kept as set).</summary>
        public bool AutoLayoutDescription { get; set; }

        /// <summary>The page shown.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WizardControlPage SelectedPage
        {
            get { return m_SelectedPage; }
        }

        /// <summary>Adds a page after the others (it is shown once selected).</summary>
        public void AddPage(WizardControlPage page)
        {
            m_Pages = m_Pages.Concat(new[] { page }).ToArray();
            page.Wizard = this;
            page.Dock = DockStyle.Fill;
            page.Visible = false;
            WizardPageContainer.Controls.Add(page);
            UpdateState();
        }

        /// <summary>Removes a page from the wizard.</summary>
        public void RemovePage(WizardControlPage page)
        {
            m_Pages = m_Pages.Where(p => p != page).ToArray();
            page.Parent?.Controls.Remove(page);
            if (m_SelectedPage == page)
            {
                m_SelectedPage = null;
            }
            UpdateState();
        }

        public ButtonAdv BackButton { get; }
        public ButtonAdv NextButton { get; }
        public ButtonAdv FinishButton { get; }
        public ButtonAdv CancelButton { get; }
        public ButtonAdv HelpButton { get; }

        public GridBagLayout GridBagLayout { get; }

        public Theme Style { get; set; }

        /// <summary>The picture of the banner (kept as set; the caller's banner panel holds it).</summary>
        public PictureBox Banner { get; set; }

        /// <summary>The caller's banner panel, shown instead of the built-in banner.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Control BannerPanel
        {
            get { return m_BannerPanel ?? m_Banner; }
            set
            {
                m_BannerPanel = value;
                m_Banner.Visible = value == null;
                if (value != null)
                {
                    value.Dock = DockStyle.Top;
                }
            }
        }

        /// <summary>The label that shows the selected page's title.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Label Title { get; set; }

        /// <summary>The label that shows the selected page's description.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Label Description { get; set; }

        /// <summary>The caller's container of the pages, shown instead of the built-in one.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Control WizardPageContainer
        {
            get { return m_PageContainer ?? m_Host; }
            set
            {
                m_PageContainer = value;
                m_Host.Visible = value == null;
                if (value != null)
                {
                    value.Dock = DockStyle.Fill;
                    foreach (WizardControlPage page in m_Pages)
                    {
                        page.Parent = value;
                    }
                    if (value.Parent == this)
                    {
                        value.BringToFront();
                    }
                }
            }
        }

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
                    page.Wizard = this;
                    page.Dock = DockStyle.Fill;
                    page.Visible = false;
                    if (page.Parent == null || page.Parent != m_PageContainer)
                    {
                        WizardPageContainer.Controls.Add(page);
                    }
                }
                m_History.Clear();
                SelectedWizardPage = m_Pages.Length > 0 ? m_Pages[0] : null;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WizardControlPage SelectedWizardPage
        {
            get { return m_SelectedPage; }
            set
            {
                if (value != null && value != m_SelectedPage && BeforePageSelect != null)
                {
                    var args = new WizardPageSelectEventArgs(value);
                    BeforePageSelect(this, args);
                    if (args.Cancel)
                        return;
                }
                if (m_SelectedPage != null && m_SelectedPage != value)
                    m_SelectedPage.Visible = false;
                m_SelectedPage = value;
                if (m_SelectedPage != null)
                {
                    m_SelectedPage.Wizard = this;
                    m_SelectedPage.Visible = true;
                    m_SelectedPage.BringToFront();
                }
                UpdateState();
                m_SelectedPage?.RaisePageLoad();
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        private int SelectedIndex => Array.IndexOf(m_Pages, m_SelectedPage);

        private WizardControlPage NextOf(WizardControlPage page)
        {
            if (page == null)
            {
                return null;
            }
            if (page.NextPage != null)
            {
                return page.NextPage;
            }
            int index = Array.IndexOf(m_Pages, page);
            return index >= 0 && index + 1 < m_Pages.Length ? m_Pages[index + 1] : null;
        }

        private WizardControlPage PreviousOf(WizardControlPage page)
        {
            if (page == null)
            {
                return null;
            }
            if (page.PreviousPage != null)
            {
                return page.PreviousPage;
            }
            if (m_History.Count > 0)
            {
                return m_History.Peek();
            }
            int index = Array.IndexOf(m_Pages, page);
            return index > 0 ? m_Pages[index - 1] : null;
        }

        private void OnNext()
        {
            WizardControlPage next = NextOf(m_SelectedPage);
            if (next == null)
                return;
            var args = new CancelEventArgs();
            BeforeNext?.Invoke(this, args);
            if (args.Cancel || !m_SelectedPage.RaiseValidatePage())
                return;
            m_SelectedPage.RaiseNextClick();
            m_History.Push(m_SelectedPage);
            SelectedWizardPage = next;
            Next?.Invoke(this, EventArgs.Empty);
            NextButton_Click?.Invoke(this, EventArgs.Empty);
        }

        private void OnBack()
        {
            WizardControlPage previous = PreviousOf(m_SelectedPage);
            if (previous == null)
                return;
            m_SelectedPage.RaiseBackClick();
            if (m_History.Count > 0 && m_History.Peek() == previous)
            {
                m_History.Pop();
            }
            SelectedWizardPage = previous;
            Back?.Invoke(this, EventArgs.Empty);
        }

        internal void UpdateState()
        {
            WizardControlPage page = m_SelectedPage;
            if (Title != null && (Title == m_LabelTitle || !string.IsNullOrEmpty(page?.Title)))
                Title.Text = page?.Title ?? string.Empty;
            if (Description != null && (Description == m_LabelDescription || !string.IsNullOrEmpty(page?.Description)))
                Description.Text = page?.Description ?? string.Empty;
            bool hasNext = NextOf(page) != null;
            BackButton.Enabled = PreviousOf(page) != null && (page == null || page.BackEnabled);
            NextButton.Enabled = hasNext && page.NextEnabled;
            FinishButton.Enabled = page != null && page.FinishEnabled && (!hasNext || page.NextPage != null || SelectedIndex == m_Pages.Length - 1 || page.FinishVisible && !page.NextVisible);
            if (page != null)
            {
                BackButton.Visible = page.BackVisible;
                NextButton.Visible = page.NextVisible;
                FinishButton.Visible = page.FinishVisible;
                CancelButton.Visible = page.CancelVisible;
                HelpButton.Visible = HelpButton.Visible && page.HelpVisible;
            }
        }

        /// <summary>Orders the buttons from the left by their GridBagLayout positions.</summary>
        private void OrderButtons()
        {
            List<Control> ordered = GridBagLayout.OrderedControls().Where(c => c.Parent == m_ButtonBar).ToList();
            int index = m_ButtonBar.Controls.Count - 1;
            foreach (Control control in ordered)
            {
                m_ButtonBar.Controls.SetChildIndex(control, index--);
            }
        }
    }

    /// <summary>The page about to be shown (WizardControl.BeforePageSelect); Cancel keeps the page shown before.</summary>
    public class WizardPageSelectEventArgs : CancelEventArgs
    {
        public WizardPageSelectEventArgs(WizardControlPage page)
        {
            Page = page;
        }

        public WizardControlPage Page { get; private set; }
    }

    public delegate void WizardPageSelectEventHandler(object sender, WizardPageSelectEventArgs e);
}
