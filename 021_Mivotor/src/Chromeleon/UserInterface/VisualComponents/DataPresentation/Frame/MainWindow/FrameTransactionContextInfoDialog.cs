/*
 * Shows, for service use, a frame's transaction context in a dialog: the URLs of its modified data
 * items in a list above a property grid of the context itself. Setting Context refills both, and
 * the list is a snapshot taken at that moment that does not follow later changes.
 */
using System.Drawing;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Transactions;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
    /// <summary>
    /// The service mode's view of a frame's transaction context: the items it holds modified, and its
    /// properties.
    /// </summary>
    internal class FrameTransactionContextInfoDialog : Form
    {
        private readonly ListBox m_ModifiedItems;
        private readonly PropertyGrid m_Properties;
        private FrameTransactionContext m_Context;

        public FrameTransactionContextInfoDialog()
        {
            m_Properties = new PropertyGrid { Dock = DockStyle.Fill };
            // Turning IntegralHeight off keeps the list at exactly 160 pixels instead of fitting
            // it to a whole number of rows.
            m_ModifiedItems = new ListBox { Dock = DockStyle.Top, Height = 160, IntegralHeight = false };
            Text = "Transaction Context";
            ClientSize = new Size(640, 520);
            StartPosition = FormStartPosition.CenterParent;
            // The fill-docked grid is added before the top-docked list because WinForms lays out
            // docking from the last added control backward; this way the list takes the top strip
            // and the grid fills the rest.
            Controls.Add(m_Properties);
            Controls.Add(m_ModifiedItems);
        }

        /// <summary>The context shown (null: none, the frame works without one).</summary>
        public FrameTransactionContext Context
        {
            get { return m_Context; }
            set
            {
                m_Context = value;
                // The old entries are cleared first, so a null context leaves an empty list and a
                // grid with nothing selected.
                m_ModifiedItems.Items.Clear();
                if (value != null)
                {
                    foreach (IDataItem item in value.AllModifiedDataItems)
                        m_ModifiedItems.Items.Add(item.Url);
                }
                m_Properties.SelectedObject = value;
            }
        }
    }
}
