using System;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
	#region class LayoutPaneCombination
	
	/// <summary>
	/// A known pane layout read from configuration, together with its name, picture name and
	/// gallery flag.
	/// </summary>
	internal class LayoutPaneCombination
	{
		#region private fields
		
		private PaneLayoutItem		m_Layout;
		private string				m_Name;
		private string				m_ImageName;
		private bool				m_ShowInGallery;
		private List<string>		m_PaneList;
		
		#endregion
		#region properties
		
		public PaneLayoutItem Layout
		{
			get
			{
				return m_Layout;
			}
		}
		
		public string Name
		{
			get
			{
				return m_Name;
			}
		}

		public string ImageName
		{
			get
			{
				return m_ImageName;
			}
		}

		public bool ShowInGallery
		{
			get
			{
				return m_ShowInGallery;
			}
		}
		
		/// <summary>
		/// Sorted list of paneids
		/// </summary>
		public List<string> PaneList
		{
			get
			{
			    // Computed once and cached. A null layout yields an empty list. The sort lets
			    // ComparePaneList walk both lists in step.
			    if (m_PaneList == null)
			    {
			        if (m_Layout == null)
			        {
			            m_PaneList = new List<string>();
			        }
			        else
			        {
			            m_PaneList = new List<string>(m_Layout.GetDataPresentationObjectIdList());
			            m_PaneList.Sort();
			        }
			    }

			    return m_PaneList;
			}
		}
		#endregion
		#region Construction

		public LayoutPaneCombination(string name, string imageName, PaneLayoutItem layout, bool showInGallery)
		{
			m_Layout			= layout;
			m_Name				= name;
			m_ImageName			= imageName;
			m_ShowInGallery		= showInGallery;
		}
		/// <summary>
		/// The layout is taken from the node's first child. Name and image stay null, and the
		/// gallery flag stays false, when their attributes are absent.
		/// </summary>
		public LayoutPaneCombination(System.Xml.XmlNode node)
		{
			m_Name				= null;
			m_ImageName			= null;
			m_ShowInGallery		= false;

			// Get layout
			m_Layout			= PaneLayoutItem.CreateFromXmlNode(node.FirstChild);
			
			// Get attributes
			XmlAttribute attr	= node.Attributes["name"];
			if (attr != null)
			{
				m_Name           = attr.Value;
			}
			attr                = node.Attributes["image"];
			if (attr != null)
			{
				m_ImageName      = attr.Value;
			}
			attr                = node.Attributes["ingallery"];
			if (attr != null)
			{
				var value        = attr.Value;
                if (!string.IsNullOrEmpty(value))
                {
                    // Any non-empty value other than "0" turns the gallery on, e.g. "1" or "yes".
                    // An empty value leaves it off.
                    m_ShowInGallery = value != "0";
                }
			}


		}
		#endregion
		#region public methods

		/// <summary>
		/// Returns the difference between paneIds of the current layout and the given list of paneIds.
		/// Therefore one should sort both lists. Then as long as the entries match the compare goes ahead.
		/// If one list has entries that are not available in the other list the number of steps in the list
		/// is added to missing or missmatching count of the result
		/// </summary>
		/// <param name="otherPaneList">the list to compare this list to. not necessarily sorted</param>
		/// <returns></returns>
		public int ComparePaneList(IEnumerable<string> otherPaneList)
		{
			List<string> sortedOtherPaneList = new List<string>(otherPaneList);
			sortedOtherPaneList.Sort();

			int			count		= PaneList.Count;
			int			otherCount	= sortedOtherPaneList.Count;

			int			badItems	= 0;
			int			missing		= 0;
			
			int	index1				= 0;
			int	index2				= 0;
			while (index1 < count && index2 < otherCount)
			{
				string item1		= PaneList[index1];
				string item2		= sortedOtherPaneList[index2];
				if (item1 == item2)
				{
					index1++;
					index2++;
					continue;
				}
				
				// Both lists must be ordered by the same comparison. List.Sort and string.Compare
				// both use the current culture here.
				int compareResult   = string.Compare(item1, item2);
				if (compareResult < 0)
				{
					missing++;			// item is in our list but not in other
					index1++;
					continue;
				}
				else // > 0
				{
					badItems++;			// item is in other list but not in our
					index2++;
					continue;
				}
			}
			if (index1 < count)
			{
				missing += (count - index1);
			}
			if (index2 < otherCount)
			{
				badItems += (otherCount - index2);
			}

		    // Extra panes outweigh missing ones: if the other list has any pane this layout lacks,
		    // the result is negative whatever the missing count.
		    if (badItems > 0)
			{
				return -badItems;
			}
			return missing;
		}
		#endregion
	}
	#endregion
}
