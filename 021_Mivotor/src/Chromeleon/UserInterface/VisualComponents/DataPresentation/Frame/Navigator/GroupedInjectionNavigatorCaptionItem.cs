/*
 * Acts as the top caption of the injection navigator. It builds its rows from the current
 * injection navigation group, or from one flat group of the current sample list when no group is
 * set or grouping is off. It listens to the data-presentation context: a new navigation group
 * rebuilds all rows, while sample or overlay changes only refresh selection and overlay marks on
 * the existing rows. Every rebuild disposes the old rows, builds the new tree and then pushes the
 * current overlay data into each top-level row.
 */
using System.Collections.Generic;
using System.Drawing;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Controls;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
	public class GroupedInjectionNavigatorCaptionItem : NavigatorCaptionItem
	{
        /// <summary>
        /// Passed to every InjectionNavigatorItem this caption builds, together with
        /// m_SaveButtonsEnabled.
        /// </summary>
        private bool m_OverlayButtonsEnabled;
        private bool m_SaveButtonsEnabled;
	    private Font m_InjectionItemFont;

		private bool m_NoGrouping;

		/// <summary>
		/// The setter pushes the font to the top-level group captions and injection rows; deeper
		/// rows depend on the group captions passing it on.
		/// </summary>
		public Font InjectionItemFont {
			get {
				return m_InjectionItemFont;
			}
			set {
				m_InjectionItemFont = value;

                foreach (var item in SubItems)
                {
                    var caption = item as InjectionNavigatorGroupCaptionItem;
                    if (caption != null)
                    {
                        caption.InjectionItemFont = m_InjectionItemFont;
                    }
                    var subItem = item as InjectionNavigatorItem;
                    if (subItem != null)
                    {
                        subItem.Font = m_InjectionItemFont;
                    }
                }
			}
		}

        /// <summary>
        /// Changing the value rebuilds the rows. An open group is closed first and reopened
        /// afterwards, so the list shows the new rows.
        /// </summary>
        public bool NoGrouping
        {
            get
            {
                return m_NoGrouping;
            }
            set
            {
                if (m_NoGrouping == value) return;
                m_NoGrouping = value;

                var wasOpen = IsGroupOpen;
                if (wasOpen) CloseGroup();

                LoadInjectionItems();

                if (wasOpen) OpenGroup();
            }
        }

	    /// <summary>
	    /// Subscribes to the context events and loads the rows at once; Dispose removes both
	    /// subscriptions.
	    /// </summary>
	    public GroupedInjectionNavigatorCaptionItem(IDataPresentationEnvironment environment, bool saveButtonsEnabled, bool overlayButtonsEnabled)
            : base(environment)
        {
            environment.Context.OnSampleChanged += Context_OnSampleChanged;
            environment.Context.OnOtherDataObjectChanged += Context_OnOtherDataObjectChanged;

            Text = Resources.NAME_CAPTION_INJECTION_NAVIGATOR;
            m_SaveButtonsEnabled = saveButtonsEnabled;
            m_OverlayButtonsEnabled = overlayButtonsEnabled;
            LoadInjectionItems();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                Environment.Context.OnSampleChanged -= Context_OnSampleChanged;
                Environment.Context.OnOtherDataObjectChanged -= Context_OnOtherDataObjectChanged;
            }

            base.Dispose(disposing);
        }

	    /// <summary>
	    /// "ChromatogramOverlayData" refreshes overlay and selection marks in place.
	    /// "InjectionNavigationGroup" rebuilds the rows from the sent group, or a flat list if it
	    /// is null, and keeps the scroll position.
	    /// </summary>
	    private void Context_OnOtherDataObjectChanged(object sender, OtherContextData.EventArgs e)
        {
            if (e.Id == "ChromatogramOverlayData")
            {
                var overlayData = e.Data.OverlayData;
                UpdateOverlayState(overlayData);
                UpdateSelectedState(overlayData);
            }
            else if (e.Id == "InjectionNavigationGroup")
            {
                InjectionNavigationGroup group = null;
                if (e.Data != null)
                {
                    group = e.Data.DataObject as InjectionNavigationGroup;
                }
                // The owner's top index is saved before the rebuild and restored after reopening,
                // so the visible rows do not jump.
                var topIndex = Owner == null ? 0 : Owner.TopIndex;

                var wasOpen = IsGroupOpen;
                if (wasOpen) CloseGroup();

                LoadInjectionItems(group);

                if (wasOpen) OpenGroup();
                if (Owner != null) Owner.TopIndex = topIndex;
            }
        }

		/// <summary>
		/// A null sample while the sequence reloads is ignored, so selection marks are not cleared
		/// during the reload.
		/// </summary>
		private void Context_OnSampleChanged(object sender, SampleContextData.EventArgs e)
		{
            if (e.SampleContextData.Sample == null && ContextHelper.IsSequenceReloading)
            {
                return;
            }
            UpdateSelectedState();
		}

        /// <summary>
        /// foreach casts every top-level sub-item to IUpdateableInjectionNavigatorItem, so each one
        /// must implement it or the loop throws.
        /// </summary>
        private void UpdateSelectedState(ChromatogramOverlayData overlayData)
        {
            foreach (IUpdateableInjectionNavigatorItem updateableItem in SubItems)
            {
                updateableItem.UpdateSelectedState(overlayData);
            }
        }

		private void UpdateOverlayState(ChromatogramOverlayData overlayData)
        {
            foreach (IUpdateableInjectionNavigatorItem updateableItem in SubItems)
            {
                updateableItem.UpdateOverlayState(overlayData);
            }
        }

        private void UpdateSelectedState()
        {
            var overlayData = ContextHelper.CurrentChromatogramOverlays;
            UpdateSelectedState(overlayData);
        }

        /// <summary>
        /// A null sequence gives an empty list, not an error.
        /// </summary>
        private static List<InjectionData> MakeDataList(IEnumerable<IInjection> injections)
        {
            var list = new List<InjectionData>();
            if (injections != null)
            {
                foreach (var injection in injections)
                {
                    list.Add(new InjectionData(injection));
                }
            }
            return list;
        }

        private InjectionNavigationGroup CreateFlatInjectionGroups()
        {
            var dataList = MakeDataList(ContextHelper.CurrentSampleList);
            return new InjectionNavigationGroup(Resources.NAME_CAPTION_INJECTION_NAVIGATOR, dataList);
        }

        /// <summary>
        /// Recurses through nested groups. Group captions show the text and count, for example
        /// "Blanks (3)". The ref index numbers injection rows across all groups, so two subgroups
        /// with 3 and 2 injections get indices 0–2 and 3–4.
        /// </summary>
        private List<IRichListBoxItem> CreateGroupSubItems(NavigatorCaptionItem parent, InjectionNavigationGroup group, ref int index)
        {
            var subItems = new List<IRichListBoxItem>();

            if (group.IsGroupOfGroups)
            {
                foreach (var subGroup in group.Groups)
                {
                    var ui = new InjectionNavigatorGroupCaptionItem(parent);
                    var text = $"{subGroup.Text} ({subGroup.InjectionCount})";
                    ui.Text = text;
                    ui.SubItems = CreateGroupSubItems(ui, subGroup, ref index);
                    subItems.Add(ui);
                }
            }
            else
            {
                foreach (var injectionData in group.Injections)
                {
                    var subItem = new InjectionNavigatorItem(Environment, injectionData, m_SaveButtonsEnabled, m_OverlayButtonsEnabled, parent);
                    subItem.Index = index++;
                    subItems.Add(subItem);
                }
            }

            return subItems;
        }

        /// <summary>
        /// A null group or NoGrouping replaces the given group with the flat list of the current
        /// samples, and numbering starts again at 0.
        /// </summary>
        private List<IRichListBoxItem> BuildNewSubItemList(InjectionNavigationGroup group)
        {
            if (group == null || m_NoGrouping)
            {
                group = CreateFlatInjectionGroups();
            }

            var index = 0;
            return CreateGroupSubItems(parent: this, group: group, index: ref index);
        }

        /// <summary>
        /// The old rows are disposed before the new list is built, and state is pushed only after
        /// SubItems has been replaced.
        /// </summary>
        private void LoadInjectionItems(InjectionNavigationGroup group)
        {
            ClearAndDisposeSubItems();
            SubItems = BuildNewSubItemList(group);
            var chromatogramOverlayData = ContextHelper.CurrentChromatogramOverlays;
            UpdateSelectedState(chromatogramOverlayData);
            UpdateOverlayState(chromatogramOverlayData);
        }

        /// <summary>
        /// Same as the overload above, but takes its group from the context.
        /// </summary>
        private void LoadInjectionItems()
        {
            ClearAndDisposeSubItems();
            SubItems = BuildNewSubItemList(ContextHelper.CurrentInjectionNavigationGroup);
            var chromatogramOverlayData = ContextHelper.CurrentChromatogramOverlays;
            UpdateSelectedState(chromatogramOverlayData);
            UpdateOverlayState(chromatogramOverlayData);
        }

		/// <summary>
		/// Only group captions take the new font here; injection rows get theirs through
		/// InjectionItemFont.
		/// </summary>
		protected override void OnFontChanged(System.EventArgs e)
		{
		    base.OnFontChanged(e);

		    foreach (var item in SubItems)
		    {
		        var sgi = item as InjectionNavigatorGroupCaptionItem;
		        if (sgi != null)
		        {
		            sgi.Font = Font;
		        }
		    }
		}
	}
}
