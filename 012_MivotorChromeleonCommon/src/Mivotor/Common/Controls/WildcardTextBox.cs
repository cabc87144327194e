// Written from the callers in 039 (the injection name fields of the sequence wizard's injection pages).
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Common.Utilities;

namespace Mivotor.Common.Controls
{
    /// <summary>
    /// A text box for a name template with a button at its right that lists the wildcards the template may
    /// hold (<see cref="WildcardList"/>, pattern and description); choosing one inserts its pattern at the caret.
    /// The text box is the child control named "m_TextBox".
    /// </summary>
    public class WildcardTextBox : UserControl
    {
        private readonly TextBox m_TextBox;
        private readonly Button m_WildcardButton;
        private readonly ContextMenuStrip m_WildcardMenu;
        private readonly List<IWildcard> m_WildcardList = new List<IWildcard>();

        public WildcardTextBox()
        {
            m_TextBox = new TextBox { Name = "m_TextBox", Dock = DockStyle.Fill };
            m_WildcardButton = new Button { Name = "m_WildcardButton", Text = "#", Dock = DockStyle.Right, Width = 24, TabStop = false };
            m_WildcardMenu = new ContextMenuStrip();
            m_WildcardButton.Click += OnWildcardButtonClick;
            m_TextBox.TextChanged += (sender, e) => OnTextChanged(e);
            Controls.Add(m_TextBox);
            Controls.Add(m_WildcardButton);
            Height = m_TextBox.PreferredHeight;
        }

        /// <summary>The wildcards offered by the button.</summary>
        public IList<IWildcard> WildcardList
        {
            get { return m_WildcardList; }
        }

        public override string Text
        {
            get { return m_TextBox.Text; }
            set { m_TextBox.Text = value; }
        }

        private void OnWildcardButtonClick(object sender, EventArgs e)
        {
            m_WildcardMenu.Items.Clear();
            foreach (IWildcard wildcard in m_WildcardList)
            {
                IWildcard chosen = wildcard;
                m_WildcardMenu.Items.Add(wildcard.Pattern + "\t" + wildcard.Description, null, (s, args) => Insert(chosen.Pattern));
            }
            if (m_WildcardMenu.Items.Count > 0)
            {
                m_WildcardMenu.Show(m_WildcardButton, new Point(0, m_WildcardButton.Height));
            }
        }

        private void Insert(string pattern)
        {
            int start = m_TextBox.SelectionStart;
            m_TextBox.SelectedText = pattern;
            m_TextBox.SelectionStart = start + pattern.Length;
            m_TextBox.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_WildcardMenu.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
