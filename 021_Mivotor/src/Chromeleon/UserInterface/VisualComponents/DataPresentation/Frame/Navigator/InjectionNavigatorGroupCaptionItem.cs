/*
 * Groups injection navigator items under a caption indented one level deeper than its parent
 * caption. Assigning InjectionData copies the list and rebuilds the sub-items, closing and
 * reopening the group around the rebuild if it was open. InjectionItemFont is pushed down to
 * direct injection items and recursively into nested group captions. Overlay and selection updates
 * are forwarded to every sub-item that implements IUpdateableInjectionNavigatorItem, so nested
 * groups pass them further down.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator
{
    public class InjectionNavigatorGroupCaptionItem : NavigatorCaptionItem, IUpdateableInjectionNavigatorItem
    {
        private List<InjectionData> m_InjectionData;
        private Font m_InjectionItemFont;

        public InjectionNavigatorGroupCaptionItem(NavigatorCaptionItem parent)
            : base(parent.Environment)
        {
            // Each nesting level adds 15 to the parent's left margin.
            LeftMargin = parent.LeftMargin + 15;
        }
        public IEnumerable<InjectionData> InjectionData
        {
            get
            {
                // Created lazily so the getter never returns null, even before the setter has run.
                if (m_InjectionData == null) m_InjectionData = new List<InjectionData>();

                return m_InjectionData;
            }
            set
            {
                // The incoming sequence is copied, so later changes to the caller's collection do
                // not reach this group until it is assigned again.
                m_InjectionData = new List<InjectionData>(value);
                SyncSubItems();
            }
        }

        public Font InjectionItemFont
        {
            get { return m_InjectionItemFont; }
            set
            {
                m_InjectionItemFont = value;
                // Sub-items of other types keep their font.
                foreach (IRichListBoxItem item in SubItems)
                {
                    var subCaptionItem = item as InjectionNavigatorGroupCaptionItem;
                    if (subCaptionItem != null)
                    {
                        subCaptionItem.InjectionItemFont = m_InjectionItemFont;
                    }
                    var subNavigatorItem = item as InjectionNavigatorItem;
                    if (subNavigatorItem != null)
                    {
                        subNavigatorItem.Font = m_InjectionItemFont;
                    }
                }
            }
        }

        private void SyncSubItems()
        {
            var oldGroupOpen = IsGroupOpen;
            if (oldGroupOpen)
            {
                CloseGroup();
            }
            // Existing items are disposed before new ones are built from the current
            // InjectionData.
            ClearAndDisposeSubItems();

            var saveButtonsEnabled = true;
            var overlayButtonsEnabled = false;

            InjectionNavigatorItem injectionNavigatorItem;
            foreach (InjectionData item in InjectionData)
            {
                // New items take the current InjectionItemFont; a later font change reaches them
                // through the InjectionItemFont setter.
                injectionNavigatorItem = new InjectionNavigatorItem(Environment, item, overlayButtonsEnabled, saveButtonsEnabled, this) { Font = InjectionItemFont };
                SubItems.Add(injectionNavigatorItem);
            }

            if (oldGroupOpen)
            {
                OpenGroup();
            }
        }

        #region IUpdateableInjectionNavigatorItem

        /// <summary>
        /// Nested group captions implement the same interface and recurse into their own sub-items.
        /// </summary>
        public void UpdateOverlayState(ChromatogramOverlayData overlayData)
        {
            foreach (IRichListBoxItem item in SubItems)
            {
                var injectionNavigatorItem = item as IUpdateableInjectionNavigatorItem;
                if (injectionNavigatorItem != null)
                {
                    injectionNavigatorItem.UpdateOverlayState(overlayData);
                }
            }
        }

        public void UpdateSelectedState(ChromatogramOverlayData overlayData)
        {
            foreach (IRichListBoxItem item in SubItems)
            {
                var injectionNavigatorItem = item as IUpdateableInjectionNavigatorItem;
                if (injectionNavigatorItem != null)
                {
                    injectionNavigatorItem.UpdateSelectedState(overlayData);
                }
            }
        }

        #endregion
    }
}
