/*
 * Keeps a drop-down button whose context menu lists the column fill templates that match the
 * current filter context. Clicking the button opens the menu at the cursor, and choosing an item
 * raises Format with the format string stored on that item. Setting Context rebuilds the menu
 * items.
 */
using System;
using System.Drawing;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms.Tools;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.SequenceEditorControl {
	//
	// Summary:
	//     Represents a user interface control that allows users to select column fill
	//     templates.
	public partial class ColumnFillTemplateChooserControl : UserControl {
		#region Events

		//
		// Summary:
		//     Called when a column fill template is chosen
		public event EventHandler<DataEventArgs<string>> Format;

		#endregion

		#region Members

		//
		// Summary:
		//     The current FillFormatsLoader.ItemFilter context
		private FillFormatsLoader.ItemFilter m_Context;

		#endregion

		#region Properties implementation

		internal FillFormatsLoader.ItemFilter Context {
			get {
				return m_Context;
			}
			set {
				m_Context = value;

				// show items for target context
				m_ContextMenuStrip.Items.Clear();
				foreach(FillFormattedColumnText fmt in FillFormatsLoader.FillFormattedColumnText) {
					// An item is listed when its filter shares at least one flag bit with the
					// context, so a zero context lists nothing.
					if((fmt.ItemFilter & m_Context) != 0) {
						ToolStripItem t = m_ContextMenuStrip.Items.Add(fmt.Description);
						// The Tag holds the format string that OnMenuItemClicked reads back.
						t.Tag = fmt.Format;
					}
				}
				m_ContextMenuStrip.Refresh();
			}
		}

		#endregion

		#region Constructors

		public ColumnFillTemplateChooserControl() {
			InitializeComponent();
		}

		#endregion

		#region Event implementation

		private void OnClick(object sender, EventArgs e) {
			// Screen cursor position is converted to button coordinates so the menu opens where
			// the user clicked.
			Point pt = m_ButtonAdvChooser.PointToClient(Cursor.Position);
			m_ContextMenuStrip.Show(m_ButtonAdvChooser, pt);
		}

		private void OnMenuItemClicked(object sender, ToolStripItemClickedEventArgs e) {
			// A Tag that is not a string yields a null format.
			string format = e.ClickedItem.Tag as string;
			DataEventArgs<string> e1 = new DataEventArgs<string>(format);
			Mivotor.EventsHelper.EventsHelper.Fire<DataEventArgs<string>>(Format, null, e1);
		}

		private void OnEnabledChanged(object sender, EventArgs e) {
			m_ButtonAdvChooser.Enabled = Enabled;
			m_ButtonAdvChooser.UseVisualStyle = Enabled;
		}

		#endregion
	}
}
