/*
 * Groups one navigator entry per injection under a caption and tracks which entry is marked.
 * InitializeInjectionList rebuilds the entries from injection info. SelectInjectionItem clears
 * every mark, marks the entry whose relative injection id matches, then refreshes the owner.
 * OnInjectionItemSelected lets callers raise InjectionItemSelected with this group as sender.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    /// <summary>
    /// A navigator group item containing a list of injections.
    /// </summary>
    internal class ElectronicReportInjectionNavigatorCaptionItem : NavigatorCaptionItem
    {
        #region Events

        /// <summary>
        /// Raised only through OnInjectionItemSelected; the group itself is the sender, not the
        /// clicked entry.
        /// </summary>
        public event EventHandler<RichListBoxItemEventArgs> InjectionItemSelected;

        #endregion


        #region Construction

        public ElectronicReportInjectionNavigatorCaptionItem(IDataPresentationEnvironment environment)
            : base(environment)
        {
            Text = Properties.Resources.InjectionNavigatorCaption;
        }
        #endregion // Construction


        #region Public methods

        public void OnInjectionItemSelected(RichListBoxItemEventArgs e)
        {
            // With no subscribers the call does nothing.
            if (InjectionItemSelected != null)
            {
                InjectionItemSelected(this, e);
            }
        }

        public void InitializeInjectionList(IEnumerable<InjectionInfo> injectionInfoList)
        {
            // The open state is saved and the group is closed while its entries are replaced, then
            // the saved state is put back, so a group that was closed stays closed after a
            // rebuild.
            var isOpen = IsGroupOpen;
            IsGroupOpen = false;
            SubItems.Clear();
            ElectronicReportInjectionNavigatorItem item;
            // Each entry is created with this group as parent and gets the group's item font; an
            // empty sequence leaves the group with no entries.
            foreach (var injectionInfo in injectionInfoList)
            {
                item = new ElectronicReportInjectionNavigatorItem(Environment, this, injectionInfo);
                item.Font = ItemFont;
                SubItems.Add(item);
            }

            IsGroupOpen = isOpen;
        }
        #endregion // Public methods



        #region Private methods


        private void DeselectAll()
        {
            ElectronicReportInjectionNavigatorItem _item;

            foreach (var item in SubItems)
            {
                // Entries of any other type are skipped instead of failing the cast.
                _item = item as ElectronicReportInjectionNavigatorItem;
                if (_item != null)
                {
                    _item.Selected = false;
                }
            }
        }

        /// <summary>
        /// Sets the selection of an injection item.
        /// </summary>
        /// <param name="relativeInjectionId">Relative Injection identifier.</param>
        public void SelectInjectionItem(int relativeInjectionId)
        {
            // remove all marks
            DeselectAll();

            // mark the injection item in the navigator
            foreach (ElectronicReportInjectionNavigatorItem navigatorItem in SubItems)
            {
                // Only the first entry with a matching id is marked; if none matches, every entry
                // stays unmarked.
                if (navigatorItem.InjectionInfo.RelativeInjectionId == relativeInjectionId)
                {
                    navigatorItem.Selected = true;
                    break;
                }
            }

            // refresh the view to see what we did
            if (Owner != null)
                Owner.Refresh();
        }


        #endregion // Private methods
    }
}
