/*
 * A bottom-docked strip with two buttons whose clicks are raised again as the control's own
 * events, plus pass-through properties for each button's enabled state and caption.
 */
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    /// <summary>
    /// The footer of the object creation dialogs: the button that creates the object (Button1) and the one that
    /// closes the dialog (Button2), at the bottom right.
    /// </summary>
    public class ObjectCreationFooterControl : UserControl
    {
        private readonly Button m_Button1 = new Button();
        private readonly Button m_Button2 = new Button();

        public ObjectCreationFooterControl()
        {
            m_Button1.Text = "OK";
            m_Button2.Text = "Cancel";
            // Anchored right and bottom, so the buttons stay in the bottom-right corner when the
            // docked width changes.
            m_Button1.Anchor = m_Button2.Anchor = AnchorStyles.Right | AnchorStyles.Bottom;
            Height = 40;
            // Positions come from the control's width at construction: Button2 sits 8 pixels from
            // the right edge and Button1 8 pixels to its left.
            m_Button2.Location = new System.Drawing.Point(Width - m_Button2.Width - 8, 8);
            m_Button1.Location = new System.Drawing.Point(m_Button2.Left - m_Button1.Width - 8, 8);
            // Raised again with the footer as sender instead of the inner button. With no handler
            // attached, nothing happens.
            m_Button1.Click += (sender, e) => Button1Clicked?.Invoke(this, e);
            m_Button2.Click += (sender, e) => Button2Clicked?.Invoke(this, e);
            Controls.Add(m_Button1);
            Controls.Add(m_Button2);
            Dock = DockStyle.Bottom;
        }

        public event EventHandler Button1Clicked;

        public event EventHandler Button2Clicked;

        public bool Button1Enabled
        {
            get { return m_Button1.Enabled; }
            set { m_Button1.Enabled = value; }
        }

        public bool Button2Enabled
        {
            get { return m_Button2.Enabled; }
            set { m_Button2.Enabled = value; }
        }

        public string Button1Text
        {
            get { return m_Button1.Text; }
            set { m_Button1.Text = value; }
        }

        public string Button2Text
        {
            get { return m_Button2.Text; }
            set { m_Button2.Text = value; }
        }
    }
}
