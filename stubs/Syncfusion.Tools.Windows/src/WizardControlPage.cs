// Stand-in for Syncfusion.Windows.Forms.Tools.WizardControlPage (Syncfusion.Tools.Windows): one page of a
// WizardControl, a panel whose title and description the wizard shows in its banner, whose NextEnabled
// state drives the wizard's Next button, and which says which buttons the wizard shows while it is the
// selected page and which page comes next (NextPage) or before (PreviousPage). PageLoad is raised when the
// wizard shows the page, FinishClick when Finish is clicked on it.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
    public class WizardControlPage : Panel, ISupportInitialize
    {
        private string m_Title = string.Empty;
        private string m_Description = string.Empty;
        private bool m_NextEnabled = true;

        public WizardControlPage()
        {
        }

        public WizardControlPage(IContainer container)
        {
            container?.Add(this);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        public event EventHandler PageLoad;

        public event EventHandler FinishClick;

        public event EventHandler NextClick;

        public event EventHandler BackClick;

        /// <summary>Raised before the page is left by Next or Finish; a cancel keeps the page.</summary>
        public event CancelEventHandler ValidatePage;

        public string Title
        {
            get { return m_Title; }
            set { m_Title = value ?? string.Empty; Update(); }
        }

        public string Description
        {
            get { return m_Description; }
            set { m_Description = value ?? string.Empty; Update(); }
        }

        public bool NextEnabled
        {
            get { return m_NextEnabled; }
            set { m_NextEnabled = value; Update(); }
        }

        public bool BackEnabled { get; set; } = true;

        public bool FinishEnabled { get; set; } = true;

        public bool NextVisible { get; set; } = true;

        public bool BackVisible { get; set; } = true;

        public bool FinishVisible { get; set; } = true;

        public bool HelpVisible { get; set; } = true;

        public bool CancelVisible { get; set; } = true;

        /// <summary>Whether Cancel stands where Finish would (kept as set).</summary>
        public bool CancelOverFinish { get; set; }

        public bool FullPage { get; set; }

        public string LayoutName { get; set; }

        /// <summary>The page Next goes to; null for the next page of the wizard's list.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WizardControlPage NextPage { get; set; }

        /// <summary>The page Back goes to; null for the page shown before.</summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public WizardControlPage PreviousPage { get; set; }

        internal WizardControl Wizard { get; set; }

        internal void RaisePageLoad()
        {
            PageLoad?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseFinishClick()
        {
            FinishClick?.Invoke(this, EventArgs.Empty);
        }

        internal bool RaiseValidatePage()
        {
            var args = new CancelEventArgs();
            ValidatePage?.Invoke(this, args);
            return !args.Cancel;
        }

        internal void RaiseNextClick()
        {
            NextClick?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseBackClick()
        {
            BackClick?.Invoke(this, EventArgs.Empty);
        }

        private new void Update()
        {
            Wizard?.UpdateState();
        }
    }

    /// <summary>The panel that holds a wizard's pages (WizardControl.WizardPageContainer).</summary>
    public class WizardContainer : Panel
    {
    }
}
