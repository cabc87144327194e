/*
 * Loads the known pane layout combinations from an XML file next to the assembly. It uses them to
 * extend an existing layout with extra panes. The new pane id set is scored against every known
 * combination. An exact match is used directly. Otherwise the closest superset is used with its
 * surplus panes removed. If nothing fits, a plain vertical split is made. The chosen layout then
 * takes over the split ratios of the current layout wherever the tree shapes agree. Both
 * combination lists are loaded once and cached for the life of the instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Windows.Forms;
using System.IO;
using System.Reflection;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
	#region class LayoutPaneCombinationManager
	
	internal class LayoutPaneCombinationManager
	{
		#region Private Constants
		
		/// <summary>
		/// The file name has no extension and is resolved against the directory of the executing
		/// assembly.
		/// </summary>
		private const string LayoutConfigFileName	= "Mivotor.Datapresentation.PaneLayouts";
		
		#endregion
		#region Private fields
		
		private List<LayoutPaneCombination> m_KnownCombinations;
		private List<LayoutPaneCombination> m_GalleryCombinations;
		
		#endregion
		#region Internal properties
		
		internal List<LayoutPaneCombination> KnownCombinations
		{
			get
			{
				if (m_KnownCombinations == null)
				{
					// The field is assigned before loading because the load method reads
					// KnownCombinations itself. Without this order it would recurse without end.
					// If the load throws, the field keeps its (possibly partial) list and no later
					// access retries.
					m_KnownCombinations = new List<LayoutPaneCombination>();
					LoadPaneLayoutsFromConfigFile();
				}
				return m_KnownCombinations;
			}
		}

		internal List<LayoutPaneCombination> GalleryCombinations
		{
			get
			{
			    if (m_GalleryCombinations == null)
			    {
			        // Built once from KnownCombinations, in configuration order, keeping only
			        // entries whose ingallery attribute is set and not "0".
			        m_GalleryCombinations = new List<LayoutPaneCombination>();
			        foreach (var layout in KnownCombinations)
			        {
			            if (layout.ShowInGallery)
			            {
			                m_GalleryCombinations.Add(layout);
			            }
			        }
			    }
			    return m_GalleryCombinations;
			}
		}
		#endregion
		#region Construction
		
		internal LayoutPaneCombinationManager()
		{
		}
		#endregion
		#region Private methods

		/// <summary>
		/// Loads all standard pane layouts from the config file.
		/// </summary>
		private void LoadPaneLayoutsFromConfigFile()
		{
			// Clears the list just created by the KnownCombinations getter.
			KnownCombinations.Clear();
			string exeDir					= Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			String path						= Path.Combine(exeDir, LayoutConfigFileName);

			var config						= new XmlDocument();
			// With no resolver, external entities or DTDs referenced by the file are not fetched.
			config.XmlResolver				= null;
			// A missing or malformed file throws here, and the exception reaches whoever first
			// read KnownCombinations.
			config.Load(path);

			// The root element must be DataPresentation. Each PaneLayouts/Layout element becomes
			// one combination whose first child node holds the layout tree.
			var layoutNodes					= config.SelectNodes("DataPresentation/PaneLayouts/Layout");
			if (layoutNodes != null)
			{
				foreach (XmlNode layoutsNode in layoutNodes)
				{
					LayoutPaneCombination combination;
					combination				= new LayoutPaneCombination(layoutsNode);
					KnownCombinations.Add(combination);
				}
			}
		}

		/// <summary>
		/// ComparePaneList returns 0 for the same pane set. It returns a positive count of the
		/// combination's panes absent from idList, or a negative value if idList has panes the
		/// combination lacks. For example, ids {A,B,C} score 1 against {A,B,C,D} and -1 against
		/// {A,B}.
		/// </summary>
		private int FindBestMatchingKnownPaneCombination(IEnumerable<string> idList, out LayoutPaneCombination bestCombination)
		{
			int bestValue = int.MaxValue;
			bestCombination = null;
			foreach (LayoutPaneCombination combination in KnownCombinations)
			{
				int compResult = combination.ComparePaneList(idList);
				// The first exact match wins immediately, so an earlier exact match in the file
				// beats a later one.
				if (compResult == 0)
				{
					bestCombination = combination;
					bestValue = compResult;
					break;
				}

				// Negative scores are skipped, because such a combination cannot show every
				// requested pane. On a tie the earlier combination is kept.
				if (compResult > 0)
				{
					if (compResult < bestValue)
					{
						bestCombination = combination;
						bestValue = compResult;
					}
				}
			}

			// When nothing scores 0 or above, this returns int.MaxValue with bestCombination null.
			return bestValue;
		}

		/// <summary>
		/// Copies the splitter positions from the basePanelayout to the given layout as far as the layouts fit
		/// </summary>
		/// <param name="newLayout"></param>
		/// <param name="baseLayout"></param>
		/// <returns></returns>
		private PaneLayoutItem ResyncPaneSizes(PaneLayoutItem newLayout, PaneLayoutItem baseLayout)
		{
			// The same instance has nothing to copy.
			if (newLayout == baseLayout)
			{
				return newLayout;
			}

			if (newLayout == null || baseLayout == null)
			{
				return newLayout;
			}

			// Only two splitters with the same orientation are merged. Leaves and mismatches
			// return newLayout unchanged, so the recursion stops where the two trees diverge.
			if (!newLayout.IsSplitter || !baseLayout.IsSplitter)
			{
				return newLayout;
			}

			if (newLayout.SplitterOrientation != baseLayout.SplitterOrientation)
			{
				return newLayout;
			}

			// recursively resync sizes of sub-items
			PaneLayoutItem newSubItem1	= ResyncPaneSizes(newLayout.SubItem1, baseLayout.SubItem1);
			PaneLayoutItem newSubItem2	= ResyncPaneSizes(newLayout.SubItem2, baseLayout.SubItem2);

			// When no ratio or sub-item changed, the original instance is returned, so a caller
			// may receive a stored combination's Layout object itself.
			if (newLayout.RelativeFirstSplitPaneSize == baseLayout.RelativeFirstSplitPaneSize && newSubItem1 == newLayout.SubItem1 && newSubItem2 == newLayout.SubItem2)
			{
				return newLayout;
			}

			// Builds a new split item with the base's ratio, plus newLayout's orientation and Tag,
			// instead of changing newLayout's fields here.
			return PaneLayoutItem.CreateSplitPane(newLayout.SplitterOrientation, baseLayout.RelativeFirstSplitPaneSize, newSubItem1, newSubItem2, newLayout.Tag);
		}

		#endregion
		#region Public Methods

		/// <summary>
		/// Build a pane layout with all given panes. If only one panel is given only one pane will be there.
		/// panes are placed first horizontally, then for each nested split it toggles.
		/// </summary>
		/// <param name="paneIds"></param>
		/// <param name="horizontal"></param>
		/// <returns></returns>
		public PaneLayoutItem BuildPaneLayout(IEnumerable<string> paneIds, bool horizontal)
		{
			// Example: ids [A,B,C] with horizontal true split at middle 1. A is on one side. On
			// the other is a vertical split of B and C, with every split at 0.5.
			List<string> list = new List<string>(paneIds);
			switch (list.Count)
			{
				// An empty input still yields one pane, with an empty id.
				case 0: return PaneLayoutItem.CreateDataPresentationObjectPane(String.Empty);
				case 1:	return PaneLayoutItem.CreateDataPresentationObjectPane(list[0]);
				default:
					// pass on a different direction
					var list1		= new List<string>();
					var list2		= new List<string>();

					// Integer division puts the extra id of an odd count into the second half.
					var middle		= list.Count/2;
					for (var i = 0; i < middle; i++)
					{
						list1.Add(list[i]);
					}
					for (var i = middle; i < list.Count; i++)
					{
						list2.Add(list[i]);
					}
					PaneLayoutItem item1		= BuildPaneLayout(list1, !horizontal);
					PaneLayoutItem item2		= BuildPaneLayout(list2, !horizontal);
					var orientation				= horizontal ? Orientation.Horizontal : Orientation.Vertical;
					return PaneLayoutItem.CreateSplitPane(orientation, 0.5, item1, item2, null);
			}
		}

		public PaneLayoutItem FindOrCreateLayoutWithAdditionalPane(PaneLayoutItem baseLayout, string additionalPaneId)
		{
			// A null or empty id leaves the base layout untouched. A null base becomes a single
			// pane holding the new id.
			if (String.IsNullOrEmpty(additionalPaneId))
			{
				return baseLayout;
			}
			if (baseLayout == null)
			{
				return PaneLayoutItem.CreateDataPresentationObjectPane(additionalPaneId);
			}
			// The target pane set is the panes already shown plus the new one. Duplicates are kept
			// and take part in matching.
			List<string> idList					= new List<string>(baseLayout.GetDataPresentationObjectIdList());
			idList.Add(additionalPaneId);
			LayoutPaneCombination combination;
			int compResult = FindBestMatchingKnownPaneCombination(idList, out combination);
		    PaneLayoutItem layoutItem;
			// No known combination covers the target set, so the new pane is split in vertically
			// beside the whole base layout.
			if (combination == null)
			{
				PaneLayoutItem newPane = PaneLayoutItem.CreateDataPresentationObjectPane(additionalPaneId);
				return PaneLayoutItem.CreateVerticalSplitPane(baseLayout, newPane);
			}
			if (compResult == 0)
			{
				// Exact match: the stored layout is used, with the base layout's split ratios
				// copied in where the trees line up.
				return ResyncPaneSizes(combination.Layout, baseLayout);
			}

			// there is a combination candidate but it contains more panes that possibly will be closed
			List<string> removePaneIds			= new List<string>(combination.PaneList);
			foreach (string id in idList)
			{
				removePaneIds.Remove(id);
			}
			layoutItem = combination.Layout;
			foreach (string id in removePaneIds)
			{
				// Surplus panes are taken out one at a time, each call working on the result of
				// the previous one.
				layoutItem = PaneLayoutItem.GetLayoutWithOneRemovedPane(layoutItem, id);
			}
			return ResyncPaneSizes(layoutItem, baseLayout);
		}


		public PaneLayoutItem FindOrCreateLayoutWithAdditionalPanes(PaneLayoutItem baseLayout, IEnumerable<string> additionalPaneIds)
		{
			// Same flow as the single-pane version. A null sequence returns the base unchanged,
			// but an empty sequence still goes through matching.
			if (additionalPaneIds == null)
			{
				return baseLayout;
			}
			if (baseLayout == null)
			{
				return BuildPaneLayout(additionalPaneIds, true);
			}
			List<string> idList					= new List<string>(baseLayout.GetDataPresentationObjectIdList());
			idList.AddRange(additionalPaneIds);
			LayoutPaneCombination combination;
			int compResult = FindBestMatchingKnownPaneCombination(idList, out combination);

			PaneLayoutItem layoutItem;
			if (combination == null)
			{
				// The fallback lays out only the additional ids, then places them in a vertical
				// split beside the base layout.
				PaneLayoutItem newPane = BuildPaneLayout(additionalPaneIds, true);
				return PaneLayoutItem.CreateVerticalSplitPane(baseLayout, newPane);
			}
			if (compResult == 0)
			{
				return ResyncPaneSizes(combination.Layout, baseLayout);
			}

			// there is a combination candidate but it contains more panes that possibly will be closed
			List<string> removePaneIds			= new List<string>(combination.PaneList);
			foreach (string id in idList)
			{
				removePaneIds.Remove(id);
			}
			layoutItem = combination.Layout;
			foreach (string id in removePaneIds)
			{
				layoutItem = PaneLayoutItem.GetLayoutWithOneRemovedPane(layoutItem, id);
			}
			return ResyncPaneSizes(layoutItem, baseLayout);
		}
		#endregion

	}
	#endregion
}
