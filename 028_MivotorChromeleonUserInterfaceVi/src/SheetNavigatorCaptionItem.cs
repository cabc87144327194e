/*
 * Keeps a navigator group of sheet entries in step with an electronic report previewer. The
 * constructor subscribes to the previewer's StatusChanged. The first "PrintPreviewerInitialized"
 * status builds one entry per active setup through LoadSheetItems. Each
 * "PrintPreviewerInitialized" or "SheetChanged" status then runs SyncWithContext, which marks
 * which sheets exist for the current injection and which one is shown. Clicking an entry's button
 * sends a "GotoSheet" command to the previewer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.Previewing;
using Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportInfo;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    /// <summary>
    /// Defines a navigator group item representing sheets of an ERD.
    /// </summary>
    public class SheetNavigatorCaptionItem : NavigatorCaptionItem
    {
        #region Private fields

        /// <summary>
        /// Supplies the report definition, renderer, current injection and current sheet; the
        /// constructor dereferences it, so it must not be null.
        /// </summary>
        private ElectronicReportPreviewer m_Previewer;
        /// <summary>
        /// True until LoadSheetItems first completes; after that, initialization statuses only
        /// resync and do not rebuild the entries.
        /// </summary>
        private bool m_ReloadSheetItems = true;

        #endregion // Private fields


        #region Construction

        //--------------------------------------------------------------------------
        /// <summary>
        /// Initializes a new instance of the SheetNavigatorCaptionItem class.
        /// </summary>
        /// <param name="environment">The supplied instance of 
        ///  <see cref="IDataPresentationEnvironment">IDataPresentationEnvironment</see>.</param>
        public SheetNavigatorCaptionItem(IDataPresentationEnvironment environment, ElectronicReportPreviewer previewer)
            : base(environment)
        {
            m_Previewer = previewer;
            m_Previewer.StatusChanged += OnPreviewer_StatusChanged;
            Text = Properties.Resources.NAME_CAPTION_SHEET_NAVIGATOR;
        }

        #endregion // Construction


        #region Internal properties

        internal ElectronicReportPreviewer Previewer
        {
            get { return m_Previewer; }
        }
        #endregion // Internal properties


        #region Event handlers

        private void OnPreviewer_StatusChanged(object sender, Mivotor.Common.LogicUtil.Commands.StatusChangedEventArgs e)
        {
            // Any other status id is ignored.
            if (e.StatusId == "SheetChanged" ||
                e.StatusId == "PrintPreviewerInitialized")
            {
                if (e.StatusId == "PrintPreviewerInitialized" &&
                    m_ReloadSheetItems)
                {
                    LoadSheetItems();
                }

                SyncWithContext();
            }
        }
        #endregion // Event handlers


        #region Internal methods

        internal void  LoadSheetItems()
        {
 	        // When the definition or its setup collection is null the new list stays empty, which
 	        // closes the group below.
 	        var erd = m_Previewer.ElectronicReportDefinition;

            IList<IRichListBoxItem> myItems = new List<IRichListBoxItem>();

            if ((erd != null) && (erd.SetupCollection != null))
            {
                SheetNavigatorItem _item;

                foreach (ISetup setup in erd.SetupCollection)
                {
                    // Inactive setups get no entry; each new entry is indented under this group,
                    // uses its item font and reports button clicks to OnItem_ButtonClicked.
                    if (setup.IsActive)
                    {
                        _item = new SheetNavigatorItem(setup as SheetSetup, Environment, this);
                        _item.Font = ItemFont;
                        myItems.Add(_item);
                        _item.ButtonClicked += OnItem_ButtonClicked;
                    }
                }
            }

            // Remove the sheet changed event handlers for all navigator items.
            // Otherwise the event is invoked more then once.
            foreach (SheetNavigatorItem sheetNavigatorItem in SubItems)
            {
                sheetNavigatorItem.ButtonClicked -= OnItem_ButtonClicked;
            }

            // The whole list is swapped at once, replacing any earlier entries.
            SubItems = myItems;

            // if there are no items, group is useless
            if (SubItems.Count == 0)
                CloseGroup();

            // New entries are synced at once so their enabled and selected states match the
            // current injection and sheet without waiting for the next status.
            SyncWithContext();
            m_ReloadSheetItems = false;
        }
        #endregion // Internal methods


        #region Private methods

        private void SyncWithContext()
        {
           IElectronicReportDefinition erd = m_Previewer.ElectronicReportDefinition;
            if (erd != null )
            {
                // Looked up once for all entries from the previewer's current relative injection
                // id; it may be null.
                InjectionInfo _currentInjectionInfo = erd.GetInjectionInfo(m_Previewer.CurrentRelativeInjectionId);

                foreach (SheetNavigatorItem item in SubItems)
                {
                    var isEnabled = false;
                    var isSelected = false;

                    // Without rendered sheets or injection info every entry stays disabled and
                    // unselected. Example: if the injection lists sheets Summary and Peaks and the
                    // current sheet is Peaks, entry Summary is enabled but unselected, Peaks is
                    // enabled and selected, and a third entry Calibration is disabled.
                    if (m_Previewer.Renderer.NumberOfSheets > 0 && _currentInjectionInfo != null)
                    {
                        // Matches by exact, case-sensitive name; an empty sheet name counts as
                        // missing.
                        var sheetName = _currentInjectionInfo.SheetList.FirstOrDefault(s => s == item.SheetSetup.Name);
                        isEnabled = !String.IsNullOrEmpty(sheetName);
                        isSelected = m_Previewer.CurrentSheetName == item.SheetSetup.Name;
                    }
                    item.UpdateState(isEnabled, isSelected);
                }
            }
        }

        //-------------------------------------------------------------------------
        /// <summary>
        /// Called when the button of an item is clicked.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">Provides information about a <see cref="RichListBoxItemEventArgs"/>.</param>
        void OnItem_ButtonClicked(object sender, RichListBoxItemEventArgs e)
        {
            // The command carries the clicked sheet's name and runs only when the previewer
            // answers Yes to MayExecute; any other answer drops the click.
            var node = e.Item as SheetNavigatorItem;
            var cmd = CreateChangeSheetCommand(node.SheetSetup.Name);
            if (m_Previewer.MayExecute(cmd) == MayExecuteResult.Yes)
                m_Previewer.Execute(cmd);
        }
        #endregion // Private methods


        #region Private static methods

        //------------------------------------------------------------------------------
        /// <summary>
        /// Create the Change Sheet command
        /// </summary>
        /// <param name="sheetName">the name of the sheet</param>
        /// <returns></returns>
        private static IChangeCommand CreateChangeSheetCommand(string sheetName)
        {
            // Only the target sheet name varies between calls; every other argument is fixed.
            return new ChangeCommand<string>("GotoSheet", "GotoSheet",
                Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.ChangeSheet,
                Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Properties.Resources.ChangeSheet,
                sheetName, string.Empty ); 
        }  
        #endregion // Private static methods
    }
}
