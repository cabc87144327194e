namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Ribbon
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Syncfusion.Windows.Forms.Tools;

	/// <summary>
	/// Describes how a DataPresentation object must modify the ribbon,
	/// e.g. replacing the ribbon by a new one, adding one or more RibbonItems and so on.
	/// </summary>
	[CLSCompliant(false)]
	public class RibbonPresence : IRibbonPresence
	{
		private String m_OwnerTypeId;
		private RibbonLevel m_RibbonLevel;
		private IEnumerable<IRibbonItem> m_RibbonItems;

		#region functions for compatibility with the old ribbon interface

		/// <summary>
		/// This operation count the number of items in the list. If <code>ribbonItems</code>
		/// is null (indicating an empty sequence), the function returns 0 immediately.
		/// </summary>
		/// <param name="ribbonItems">The list of items to be counted or null.</param>
		/// <returns>The number of items in the list.</returns>
		private static int CountItems(IEnumerable<IRibbonItem> ribbonItems)
		{
			if (ribbonItems == null)
			{
				return 0;
			}
			int count = 0;
			foreach (IRibbonItem item in ribbonItems)
			{
				count++;
			}
			return count;
		}

		#endregion

		/// <summary>
		/// Prevents instances with a default constructor.
		/// </summary>
		/// <param name="ownerTypeId">The DataPresentation object type-id of the owner.</param>
		/// <param name="ribbonLevel">The RibbonLevel as an integer.</param>
		/// <param name="ribbonItems">
		/// This parameter has to be the first of 2 nullable arguments.
		/// That's why the order is odd.
		/// </param>
		public RibbonPresence(String ownerTypeId, Int32 ribbonLevel, IEnumerable<IRibbonItem> ribbonItems)
		{
			m_OwnerTypeId = ownerTypeId;

			// Levels 0 to 3 map to fixed ribbon levels; any other value, including negatives and
			// values above 3, falls through to DataPresentationObjectContext rather than being
			// rejected.
			switch (ribbonLevel)
			{
			case 0:
				m_RibbonLevel = RibbonLevel.FrameWork;
				break;

			case 1:
				m_RibbonLevel = RibbonLevel.DataPresentationCategory;
				break;

			case 2:
				m_RibbonLevel = RibbonLevel.DataPresentationObject;
				break;

			case 3:
				m_RibbonLevel = RibbonLevel.DataPresentationSubObject;
				break;

			default:
				m_RibbonLevel = RibbonLevel.DataPresentationObjectContext;
				break;
			}

			// The sequence is stored as given, not copied, so later changes to the caller's
			// collection show through RibbonItems; null means the presence adds nothing to the
			// ribbon.
			m_RibbonItems = ribbonItems;
		}



		/// <summary>
		/// Initializes an instance using the objectType, the level and one ribbonItem.
		/// The item is copied into a list.
		/// </summary>
		/// <param name="ownerTypeId">The DataPresentation object type-id of the owner.</param>
		/// <param name="ribbonLevel">The RibbonLevel as an integer.</param>
		/// <param name="ribbonItem">The ribbon item to used as a sequence of ribbon items.</param>
		public RibbonPresence(String ownerTypeId, Int32 ribbonLevel, IRibbonItem ribbonItem)
		{
			// The single item goes into a new one-element list even when it is null, so
			// RibbonItems is never null here but may yield a null item.
			List<IRibbonItem> list = new List<IRibbonItem>();
			list.Add(ribbonItem);
			m_OwnerTypeId = ownerTypeId;

			// Same mapping as the sequence constructor: 0 to 3 select a level, everything else
			// becomes DataPresentationObjectContext.
			switch (ribbonLevel)
			{
			case 0:
				m_RibbonLevel = RibbonLevel.FrameWork;
				break;

			case 1:
				m_RibbonLevel = RibbonLevel.DataPresentationCategory;
				break;

			case 2:
				m_RibbonLevel = RibbonLevel.DataPresentationObject;
				break;

			case 3:
				m_RibbonLevel = RibbonLevel.DataPresentationSubObject;
				break;

			default:
				m_RibbonLevel = RibbonLevel.DataPresentationObjectContext;
				break;
			}

			m_RibbonItems = list;
		}

		/// <summary>
		/// Initializes an instance with an object type, a level. The list of items is set
		/// to its default value.
		/// </summary>
		/// <param name="ownerTypeId">The DataPresentation object type-id of the owner.</param>
		/// <param name="ribbonLevel">The RibbonLevel as an integer.</param>
		public RibbonPresence(String ownerTypeId, Int32 ribbonLevel)
		{
			m_OwnerTypeId = ownerTypeId;

			// Same integer-to-level mapping as the other legacy constructors; an unknown value
			// such as 7 or -1 gives DataPresentationObjectContext.
			switch (ribbonLevel)
			{
			case 0:
				m_RibbonLevel = RibbonLevel.FrameWork;
				break;

			case 1:
				m_RibbonLevel = RibbonLevel.DataPresentationCategory;
				break;

			case 2:
				m_RibbonLevel = RibbonLevel.DataPresentationObject;
				break;

			case 3:
				m_RibbonLevel = RibbonLevel.DataPresentationSubObject;
				break;

			default:
				m_RibbonLevel = RibbonLevel.DataPresentationObjectContext;
				break;
			}

			// A null sequence makes the ribbon manager skip this presence when adding, showing or
			// hiding items.
			m_RibbonItems = null;
		}

		#region (most) new constructors

		/// <summary>
		/// Prevents instances with a default constructor.
		/// </summary>
		/// <param name="ownerTypeId">The DataPresentation object type-id of the owner.</param>
		/// <param name="ribbonLevel">The ribbon level.</param>
		/// <param name="ribbonItems">
		/// This parameter has to be the first of 2 nullable arguments.
		/// That's why the order is odd.
		/// </param>
		public RibbonPresence(String ownerTypeId, RibbonLevel ribbonLevel, IEnumerable<IRibbonItem> ribbonItems)
		{
			m_OwnerTypeId = ownerTypeId;
			m_RibbonLevel = ribbonLevel;
			// The sequence is kept by reference; a null here is allowed and treated as "no items".
			m_RibbonItems = ribbonItems;
		}



		/// <summary>
		/// Initializes an instance using the objectType, the level and one ribbonItem.
		/// The item is copied into a list.
		/// </summary>
		/// <param name="ownerTypeId">The DataPresentation object type-id of the owner.</param>
		/// <param name="ribbonLevel">The ribbon level.</param>
		/// <param name="ribbonItem">The ribbon item to used as a sequence of ribbon items.</param>
		public RibbonPresence(String ownerTypeId, RibbonLevel ribbonLevel, IRibbonItem ribbonItem)
		{
			List<IRibbonItem> list = new List<IRibbonItem>();
			list.Add(ribbonItem);
			m_OwnerTypeId = ownerTypeId;
			m_RibbonLevel = ribbonLevel;
			m_RibbonItems = list;
		}

		/// <summary>
		/// Initializes an instance with an object type, a level. The list of items is set
		/// to its default value.
		/// </summary>
		/// <param name="ownerTypeId">The DataPresentation object type-id of the owner.</param>
		/// <param name="ribbonLevel">The ribbon level.</param>
		public RibbonPresence(String ownerTypeId, RibbonLevel ribbonLevel)
		{
			m_OwnerTypeId = ownerTypeId;
			m_RibbonLevel = ribbonLevel;
			m_RibbonItems = null;
		}
		#endregion

		#region Other constructors
		/// <summary>
		/// Creates a ribbon item from the given tab group with the given tab items and constructs a RibbonPresence
		/// </summary>
		/// <param name="ownerTypeId">The owner type id.</param>
		/// <param name="ribbonLevel">The ribbon level.</param>
		/// <param name="group">The ribbon tab group.</param>
		/// <param name="tabItems">The list of main ribbon tab items.</param>
		public RibbonPresence(String ownerTypeId, RibbonLevel ribbonLevel, ToolStripTabGroup group, IList<ToolStripTabItem> tabItems)
		{
			m_OwnerTypeId = ownerTypeId;
			m_RibbonLevel = ribbonLevel;

			List<IRibbonItem> list = new List<IRibbonItem>();
			// Wraps the group and its tab items into exactly one RibbonItem, so the presence
			// always holds a single item.
			list.Add(new RibbonItem(group, tabItems));
			m_RibbonItems = list;
		}

		/// <summary>
		/// Creates a ribbon item from the given tab group with the given main tab items and constructs a RibbonPresence
		/// </summary>
		/// <param name="ownerTypeId">The DataPresentation object type-id of the owner.</param>
		/// <param name="ribbonLevel">The ribbon level.</param>
		/// <param name="group">The ribbon tab group.</param>
		/// <param name="tabItem">The main ribbon tab item.</param>
		public RibbonPresence(String ownerTypeId, RibbonLevel ribbonLevel, ToolStripTabGroup group, ToolStripTabItem tabItem)
		{
			m_OwnerTypeId = ownerTypeId;
			m_RibbonLevel = ribbonLevel;

			List<IRibbonItem> list = new List<IRibbonItem>();
			// One item holding the group and a single main tab.
			list.Add(new RibbonItem(group, tabItem));
			m_RibbonItems = list;
		}

		/// <summary>
		/// Initializes an instance with an object type, a level, one ribbon tab item. Grouping is not used.
		/// </summary>
		/// <param name="ownerTypeId">The DataPresentation object type-id of the owner.</param>
		/// <param name="ribbonLevel">The ribbon level.</param>
		/// <param name="tabItem">The ribbon tab item.</param>
		public RibbonPresence(String ownerTypeId, RibbonLevel ribbonLevel, ToolStripTabItem tabItem)
		{
			m_OwnerTypeId = ownerTypeId;
			m_RibbonLevel = ribbonLevel;

			List<IRibbonItem> list = new List<IRibbonItem>();
			// No group is set, so the manager adds the tab as a plain main item without assigning
			// it to a tab group.
			list.Add(new RibbonItem(tabItem));
			m_RibbonItems = list;
		}

		/// <summary>
		/// Initializes an instance with an object type, a level and a merge container placed in the given group.
		/// </summary>
		/// <param name="ownerTypeId">The DataPresentation object type-id of the owner.</param>
		/// <param name="ribbonLevel">The ribbon level.</param>
		/// <param name="group">The group where the mergeContainer will be placed.</param>
		/// <param name="mergeContainer">The merge container with runtime merged components.</param>
		public RibbonPresence(String ownerTypeId, RibbonLevel ribbonLevel, ToolStripTabGroup group, RibbonPanelMergeContainer mergeContainer)
		{
			// The merge container becomes the panel of a newly created tab, and the tab caption is
			// taken from the container's text; mergeContainer must not be null because its Text is
			// read.
			ToolStripTabItem tabItem = new ToolStripTabItem();
			tabItem.Panel = mergeContainer;
			tabItem.Text = mergeContainer.Text;

			m_OwnerTypeId = ownerTypeId;
			m_RibbonLevel = ribbonLevel;

			List<IRibbonItem> list = new List<IRibbonItem>();
			list.Add(new RibbonItem(group, tabItem));
			m_RibbonItems = list;
		}

		/// <summary>
		/// Initializes an instance with an object type, a level, one ribbon tab item. Grouping is not used.
		/// </summary>
		/// <param name="ownerTypeId">The DataPresentation object type-id of the owner.</param>
		/// <param name="ribbonLevel">The ribbon level.</param>
		/// <param name="mergeContainer">The merge container with runtime merged components.</param>
		public RibbonPresence(String ownerTypeId, RibbonLevel ribbonLevel, RibbonPanelMergeContainer mergeContainer)
		{
			// Same wrapping as the grouped variant, but the resulting tab belongs to no tab group.
			ToolStripTabItem tabItem = new ToolStripTabItem();
			tabItem.Panel = mergeContainer;
			tabItem.Text = mergeContainer.Text;

			m_OwnerTypeId = ownerTypeId;
			m_RibbonLevel = ribbonLevel;

			List<IRibbonItem> list = new List<IRibbonItem>();
			list.Add(new RibbonItem(tabItem));
			m_RibbonItems = list;
		}

		#endregion


		/// <summary>
		/// The DataPresentation object type-id of the owner.
		/// </summary>
		public String OwnerTypeId
		{
			get { return m_OwnerTypeId; }
		}

		/// <summary>
		/// The RibbonLevel.
		/// </summary>
		public RibbonLevel RibbonLevel
		{
			get { return m_RibbonLevel; }
		}

		/// <summary>
		/// The sequence of ribbon items or null.
		/// </summary>
		public IEnumerable<IRibbonItem> RibbonItems
		{
			get { return m_RibbonItems; }
		}

		/// <summary>
		/// Returns a textual description of the presence.
		/// </summary>
		public override string ToString()
		{
			// m_RibbonItems is concatenated directly, so the output shows the collection's own
			// ToString, not the individual items.
			return "RibbonPresence(" + m_OwnerTypeId + ", " + m_RibbonLevel + ", " + m_RibbonItems + ")";
		}

		private Object m_ControlledObject;

		/// <summary>
		/// The object that contains the visible tabs and tab groups to be handled by this presence.
		///  Used in case the object that controls the ribbon with its presence is not the same as the original source for the
		/// IRibbonTabGroupOwner the ribbonPresence will be cloned from.
		/// </summary>
		public virtual Object ControlledObject
		{
			get { return m_ControlledObject; }
			set { m_ControlledObject = value; }
		}
	}
}
