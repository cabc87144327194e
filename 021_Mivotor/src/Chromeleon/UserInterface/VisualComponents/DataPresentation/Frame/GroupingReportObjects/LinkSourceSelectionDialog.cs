/*
 * Modal dialog for picking one link source of the LinkSourceType fixed in the constructor. The
 * caller sets AvailableLinkSources, which fills the list with the sources of that type only, each
 * item carrying its source in Tag. The caller may also set SelectedLinkSource to preselect an
 * item. After OK, SelectedLinkSource holds the source of the chosen item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects
{
	public partial class LinkSourceSelectionDialog : Syncfusion.Windows.Forms.Office2007Form
	{
		private ILinkSource m_SelectedLinkSource;
		private IEnumerable<ILinkSource> m_AvailableLinkSources;

		LinkSourceType m_LinkSourceType;

		public LinkSourceSelectionDialog(LinkSourceType linkSourceType)
		{
			this.InitializeComponent();
			m_LinkSourceType = linkSourceType;
		}

		private void OnOKButtonClicked(object sender, EventArgs e)
		{
			// With nothing selected, OK does nothing and the dialog stays open.
			if (listViewLinkSources.SelectedItems.Count > 0)
			{
				ListViewItem lItem = listViewLinkSources.SelectedItems[0];
				m_SelectedLinkSource = lItem.Tag as ILinkSource;
				DialogResult = System.Windows.Forms.DialogResult.OK;
				Close();
			}
		}

		private void OnCancelButtonClicked(object sender, EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;
			Close();
		}

		public IEnumerable<ILinkSource> AvailableLinkSources
		{
			get
			{
				return m_AvailableLinkSources;
			}
			set
			{
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}

				// Assigning the same enumerable reference again does not rebuild the list. A
				// different one replaces every item.
				if (value != m_AvailableLinkSources)
				{
					m_AvailableLinkSources = value;
					listViewLinkSources.Items.Clear();

					foreach (var lLinkSource in value)
					{
						if (lLinkSource.LinkSourceType == m_LinkSourceType)
						{
							var lItem = new ListViewItem(lLinkSource.Name);
							lItem.Tag = lLinkSource;
							listViewLinkSources.Items.Add(lItem);
						}
					}

					// The first matching source is preselected so OK works without a click. An
					// empty list leaves nothing selected.
					if (listViewLinkSources.Items.Count > 0)
					{
						listViewLinkSources.Items[0].Selected = true;
					}

					listViewLinkSources.Focus();
				}
			}
		}

		public ILinkSource SelectedLinkSource
		{
			get
			{
				return m_SelectedLinkSource;
			}
			set
			{
				if (listViewLinkSources != null)
				{
					listViewLinkSources.SelectedIndices.Clear();
					foreach (ListViewItem lItem in listViewLinkSources.Items)
					{
						// Matching uses reference equality on Tag. If no item holds value, the
						// list ends up with no selection, but the field still stores value, and
						// the getter returns it until OK overwrites it.
						if (lItem.Tag == value)
						{
							listViewLinkSources.SelectedIndices.Add(lItem.Index);
							break;
						}
					}
				}

				m_SelectedLinkSource = value;
			}
		}
	}
}
