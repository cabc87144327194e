/*
 * Repeats a block of sheet cells and its objects downward once per channel, injection, component
 * or peak picked by the area's filter settings, each copy getting a data environment bound to its
 * item. Render prepares the area after a clear, lets one Repeat method either paste copies through
 * RenderAutorepeatArea or, when grouping supplies a link source, feed item groups into overlay
 * environments, then adds breaks that stop objects being split across pages. Each break, print
 * title, pasted object and formula added is recorded so ClearAutorepeatedArea can remove it.
 * OnRowColumnsChanged shifts stored rows and ranges after row or column edits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.GroupingReportObjects;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Controls;
using Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities
{
    #region Classes

    /// <summary>
    /// A renderer is tied to one autorepeat area description for its lifetime; the sheet and its
    /// renderer are looked up through that description on each access.
    /// </summary>
    class AutoRepeatAreaRenderer
    {
        // general fields
        private readonly IAutoRepeatAreaDescription m_AutorepeatAreaDescription;

        /// <summary>
        /// Sheet's last used row when copying began, or after the original objects were re-rendered
        /// for a first group; with m_LastRowAfterAutorepeating it bounds the rows
        /// ClearAutorepeatedArea wipes.
        /// </summary>
        private int m_LastRowBeforeAutorepeating;
        private int m_LastRowAfterAutorepeating;
        /// <summary>
        /// Print area as it stood before any copy enlarged it. It is restored on clear but not
        /// reset, so the next first Render puts it back instead of capturing the enlarged one;
        /// RenderAutorepeatArea only copies area pieces that intersect it.
        /// </summary>
        private CellRange m_PrintAreaBeforeAutorepeating;

        /// <summary>
        /// Objects lying inside the autorepeat area, gathered once per cycle by
        /// GetAutorepeatObjects; these originals are re-rendered for a first group or an empty
        /// selection, while copies are tracked separately. Set to null by a clear.
        /// </summary>
        private IEnumerable<ISheetObject> m_AutorepeatSheetObjects;
        /// <summary>
        /// Objects pasted into copies; ClearAutorepeatedArea deletes each of them from the sheet.
        /// </summary>
        private readonly IList<ISheetObject> m_PastedAutorepeatObjects;
        /// <summary>
        /// Row breaks placed through AddRowPageBreak, both between copies and copied from the area;
        /// OnRowColumnsChanged replaces this list with a shifted one.
        /// </summary>
        private IList <int> m_AutorepeatedRowPageBreakList;
        /// <summary>
        /// Breaks added by RemoveObjectSplitting; dropped at the start of every Render with a page
        /// limit and by a clear, because they are recomputed after each render.
        /// </summary>
        private IList<int> m_AvoidSplittingRowPageBreakList;
        /// <summary>
        /// Shifted print titles this renderer appended, so a clear can remove exactly these from
        /// the sheet's titles.
        /// </summary>
        private IList<CellRange> m_AutorepeatedPrintTitleList;

        /// <summary>
        /// Injections already drawn by a copy or an injection group. A clear keeps this list; only
        /// ClearListOfAlreadyRepeatedInjections empties it, so CanRepeatInjection refuses those
        /// injections until then.
        /// </summary>
        private readonly IList<IInjection> m_AlreadyReportedInjections;

        /// <summary>
        /// Signature formulas found in pasted objects, exposed through
        /// AutorepeatedSignatureReportFormulas and emptied on clear.
        /// </summary>
        private readonly IList<SignatureReportFormulaInfo> m_AutorepeatedSignatureReportFormulaList;

        /// <summary>
        /// Report-time operator formulas found in pasted objects, exposed through
        /// AutorepeatedReportTimeOperatorFormulas and emptied on clear.
        /// </summary>
        private readonly IList<ReportFormulaInfo> m_AutorepeatedReportTimeOperatorFormulaList;

        /// <summary>
        /// True until a Render gets past the enabled and print-area checks; while true, Render
        /// rebuilds print area, object list and grouping, and ClearAutorepeatedArea does nothing.
        /// </summary>
        private bool m_IsClear = true;

        /// <summary>
        /// The Current counters count items walked in this Render call and are reset at its start;
        /// the NumberOfRepeated counters count copies already on the sheet and persist until a
        /// clear. An item is copied only when its Current counter has reached the matching
        /// NumberOfRepeated value. Example: a limited first Render stops after 3 channel copies;
        /// the next Render walks the first three copyable channels without copying and copies from
        /// the fourth on.
        /// </summary>
        private int m_CurrentInjectionCounter;
        private int m_CurrentChannelCounter;
        private int m_CurrentComponentCounter;
        private int m_CurrentPeakCounter;
        private int m_NumberOfRepeatedInjections;
        private int m_NumberOfRepeatedChannels;
        private int m_NumberOfRepeatedComponents;
        private int m_NumberOfRepeatedPeaks;

        /// <summary>
        /// Link and sort settings of each grouped object before GroupAutorepeatObjects changed
        /// them; objects already keyed here are not regrouped, and UngroupAutorepeatObjects
        /// restores from and then empties this map.
        /// </summary>
        private readonly Dictionary<ISheetObject, SheetObjectGroupSettings> m_OriginalSheetObjectGroupSettings = new Dictionary<ISheetObject, SheetObjectGroupSettings>();
        /// <summary>
        /// Set only when grouping is enabled; while not null the Repeat methods take their grouped
        /// branch, rendering overlay groups instead of one copy per item.
        /// </summary>
        private ILinkSource m_AutorepeatLinkSource;

        /// <summary>
        /// Page limit of the current Render; zero or less disables IsPageLimitReached.
        /// </summary>
        private int m_RenderMaxPages;

        /// <summary>
        /// Snapshot of a sortable plot's or table's own sort state, taken before grouping imposes
        /// the area's sort formula.
        /// </summary>
        private class SortSettings
        {
            public bool SortByFormula { get; private set; }
            public string SortFormula { get; private set; }
            public bool IgnoreCase { get; private set; }

            public SortSettings(bool sortByFormula, string sortFormula, bool ignoreCase)
            {
                SortByFormula = sortByFormula;
                SortFormula = sortFormula;
                IgnoreCase = ignoreCase;
            }
        }

        /// <summary>
        /// What GroupAutorepeatObjects saves per object: a clone of its chromatogram link settings
        /// and, only when the area sort formula was applied, its previous sort state; otherwise
        /// SortSettings is null and ungrouping leaves sorting alone.
        /// </summary>
        private class SheetObjectGroupSettings
        {
            public ILinkSettings LinkSettings { get; private set; }
            public SortSettings SortSettings { get; private set; }

            public SheetObjectGroupSettings(ILinkSettings linkSettings, SortSettings sortSettings)
            {
                LinkSettings = linkSettings;
                SortSettings = sortSettings;
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Only the description is stored; every list starts empty and the renderer starts clear.
        /// </summary>
        public AutoRepeatAreaRenderer(IAutoRepeatAreaDescription autorepeatAreaDescription)
        {
            m_AutorepeatAreaDescription = autorepeatAreaDescription;

            m_PastedAutorepeatObjects = new List<ISheetObject>();
            m_AutorepeatedRowPageBreakList = new List<int>();
            m_AvoidSplittingRowPageBreakList = new List<int>();
            m_AutorepeatedPrintTitleList = new List<CellRange>();
            m_AlreadyReportedInjections = new List<IInjection>();
            m_AutorepeatedSignatureReportFormulaList = new List<SignatureReportFormulaInfo>();
            m_AutorepeatedReportTimeOperatorFormulaList = new List<ReportFormulaInfo>();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Undoes the last rendering cycle in a fixed order: breaks, then print titles, then link
        /// and sort settings are restored before pasted copies are deleted, then rows below the
        /// original area are wiped. Injections already reported are kept. Returns at once when
        /// nothing has been rendered since the last clear.
        /// </summary>
        public void ClearAutorepeatedArea()
        {
            if (m_IsClear)
                return;

            foreach (var rowPageBreak in m_AutorepeatedRowPageBreakList)
            {
                SheetDescription.Renderer.PageSetup.RemoveRowPageBreak(rowPageBreak);
            }

            m_AutorepeatedRowPageBreakList.Clear();

            foreach (var rowPageBreak in m_AvoidSplittingRowPageBreakList)
            {
                SheetDescription.Renderer.PageSetup.RemoveRowPageBreak(rowPageBreak);
            }

            m_AvoidSplittingRowPageBreakList.Clear();

            // Only titles this renderer appended are taken out; the sheet's own titles stay.
            // Example: sheet titles rows 0–1 and rows 52–53, with 52–53 recorded here, become rows
            // 0–1 only.
            var currentPrintTitles = SheetDescription.Renderer.PageSetup.PrintTitles;

            if (currentPrintTitles != null)
            {
                var currentPrintTitlesList = currentPrintTitles.ConvertToList();

                foreach (var printTitle in m_AutorepeatedPrintTitleList)
                {
                    currentPrintTitlesList.Remove(printTitle);
                }

                SheetDescription.Renderer.PageSetup.PrintTitles = new CellRange(currentPrintTitlesList);
            }
            
            m_AutorepeatedPrintTitleList.Clear();

            UngroupAutorepeatObjects();

            foreach (var sheetObject in m_PastedAutorepeatObjects)
            {
                SheetDescription.DeleteAutorepeatedObject(sheetObject);
            }

            m_PastedAutorepeatObjects.Clear();

            // Runs only if copies made the sheet grow. Example: last row 40 before and 120 after
            // wipes graphics and graphic objects on rows 41 to 120 across all columns, then puts
            // back the print area saved before copying.
            if (m_LastRowBeforeAutorepeating < m_LastRowAfterAutorepeating)
            {
                // clear area below autorepeat area
                var boundsRangeToClear = new CellRange(0, m_LastRowBeforeAutorepeating + 1, SheetDescription.Renderer.CellRenderer.MaximumColumn, m_LastRowAfterAutorepeating);

                SheetDescription.Renderer.ClearRange(boundsRangeToClear, ClearOption.Graphics | ClearOption.GraphicObjects);

                SheetDescription.Renderer.PageSetup.PrintArea = m_PrintAreaBeforeAutorepeating;
            }

            m_AutorepeatedSignatureReportFormulaList.Clear();
            m_AutorepeatedReportTimeOperatorFormulaList.Clear();

            // All counters go back to zero so the next Render starts copying from the first item
            // again; the object list is dropped so it is gathered afresh.
            m_AutorepeatSheetObjects = null;
            m_NumberOfRepeatedInjections = 0;
            m_NumberOfRepeatedChannels = 0;
            m_NumberOfRepeatedComponents = 0;
            m_NumberOfRepeatedPeaks = 0;
            m_CurrentInjectionCounter = 0;
            m_CurrentChannelCounter = 0;
            m_CurrentComponentCounter = 0;
            m_CurrentPeakCounter = 0;

            m_IsClear = true;
        }

        /// <summary>
        /// Builds or extends the repeated copies and returns false only when a Repeat method
        /// stopped because the print engine already counts more pages than renderMaxPages; it
        /// returns true when auto repeating is disabled, the area misses the print area, or nothing
        /// stopped early. Otherwise existing copies stay and the NumberOfRepeated counters make the
        /// walk skip them.
        /// </summary>
        public bool Render(int renderMaxPages)
        {
            m_RenderMaxPages = renderMaxPages;

            // reset current counter
            m_CurrentInjectionCounter = 0;
            m_CurrentChannelCounter = 0;
            m_CurrentComponentCounter = 0;
            m_CurrentPeakCounter = 0;

            // Throws InvalidOperationException when the sheet has no renderer, after the page
            // limit and counters are already stored.
            if (SheetDescription.Renderer == null)
                throw new InvalidOperationException("Rendering of autorepeat area without a renderer is not possible");

            // A limit of zero or less means a full rebuild: the previous cycle is cleared first,
            // and IsPageLimitReached never stops the walk.
            if (renderMaxPages <= 0)
            {
                ClearAutorepeatedArea();
            }
            else // Remove splitting objects which are not removed for the current page
            {
                // These breaks belong to the previous layout and are recomputed by
                // RemoveObjectSplitting at the end of this call.
                foreach (var rowPageBreak in m_AvoidSplittingRowPageBreakList)
                {
                    SheetDescription.Renderer.PageSetup.RemoveRowPageBreak(rowPageBreak);
                }

                m_AvoidSplittingRowPageBreakList.Clear();
            }

            if (!AutorepeatAreaDescription.IsAutoRepeatingEnabled)
                return true;

            if (SheetDescription.Renderer.PageSetup.FitToPages)
                SheetDescription.Renderer.PageSetup.FitToPagesTall = SheetDescription.Renderer.CellRenderer.MaximumRow;

            if (m_IsClear)
            {
                // does the autorepeating area cut through the printarea => no autorepeat
                if (!IsAutorepeatAreaInPrintArea())
                    return true;

                // Filler spaces are written first so LastRow also covers the area's bottom row and
                // any graphical object before it is stored as the row after which a clear starts
                // wiping.
                FixPrintableArea(false);
                m_LastRowBeforeAutorepeating = SheetDescription.Renderer.LastRow;
                // A print area kept from an earlier cycle is reapplied, since the sheet's current
                // one may still be enlarged; only on the very first cycle is the sheet's own print
                // area captured.
                if (m_PrintAreaBeforeAutorepeating != null)
                    SheetDescription.Renderer.PageSetup.PrintArea = m_PrintAreaBeforeAutorepeating;
                else
                    m_PrintAreaBeforeAutorepeating = SheetDescription.Renderer.PageSetup.PrintArea;
                if (SheetDescription.Renderer.PageSetup.PrintArea == null)
                {
                    // the default area for autorepeating is the whole sheet
                    SheetDescription.Renderer.PageSetup.PrintArea = new CellRange(0, 0, SheetDescription.Renderer.LastColumn, SheetDescription.Renderer.LastRow);
                }

                // Objects are gathered after the print area is settled and before grouping,
                // because GroupAutorepeatObjects and FindLinkSource walk this list.
                if (m_AutorepeatSheetObjects == null)
                    m_AutorepeatSheetObjects = GetAutorepeatObjects(AutorepeatAreaDescription.AutoRepeatArea);

                if (AutorepeatAreaDescription.AutoRepeatGroupSettings.IsGroupingEnabled)
                    GroupAutorepeatObjects();
            }

            var oneLinkItemFound = false; // for grouping

            // CombineWithChannelRepeating sends every type through RepeatChannels, which calls the
            // injection, component or peak method once per filtered channel; otherwise those
            // methods use only the context's current channel.
            if (AutorepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatChannels || AutorepeatAreaDescription.CombineWithChannelRepeating)
            {
                oneLinkItemFound = RepeatChannels(true);
            }
            else if (AutorepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatInjections)
            {
                var channel = SheetDescription.Environment.Context.ChannelContextData.Channel;
                oneLinkItemFound = RepeatInjections(channel, true);
            }
            else if (AutorepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatComponents)
            {
                var channel = SheetDescription.Environment.Context.ChannelContextData.Channel;
                oneLinkItemFound = RepeatComponents(channel, true);
            }
            else if (AutorepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatPeaks)
            {
                var channel = SheetDescription.Environment.Context.ChannelContextData.Channel;
                oneLinkItemFound = RepeatPeaks(channel, true);
            }

            // The new last row marks the lower end of the rows a later clear wipes; m_IsClear
            // turns false only here, so an early return above leaves the renderer clear.
            m_LastRowAfterAutorepeating = SheetDescription.Renderer.LastRow;
            m_IsClear = false;

            // Splitting breaks are added only after all copies exist, since every copy changes the
            // page layout.
            RemoveObjectSplitting();

            return oneLinkItemFound;
        }

        public void ClearListOfAlreadyRepeatedInjections()
        {
            m_AlreadyReportedInjections.Clear();
        }

        /// <summary>
        /// Lets callers skip injections that a copy or injection group of this renderer already
        /// showed; the list outlives ClearAutorepeatedArea.
        /// </summary>
        public bool IsAlreadyReported(IInjection injection)
        {
            return m_AlreadyReportedInjections.Contains(injection);
        }

        /// <summary>
        /// Both properties hand out the recorded lists themselves, so their contents change with
        /// the next render or clear.
        /// </summary>
        public IEnumerable<SignatureReportFormulaInfo> AutorepeatedSignatureReportFormulas
        {
            get { return m_AutorepeatedSignatureReportFormulaList; }
        }

        public IEnumerable<ReportFormulaInfo> AutorepeatedReportTimeOperatorFormulas
        {
            get { return m_AutorepeatedReportTimeOperatorFormulaList; }
        }

        #endregion

        #region Private & Protected Methods

        /// <summary>
        /// Grouped mode (a link source exists and the type is RepeatChannels) orders channels,
        /// groups them by GroupSize and shows each group as overlays: the first in the original
        /// objects, the rest in copies. Otherwise each filtered channel is either handed to the
        /// injection, component or peak method, with isFirstChannelRun true only for the first
        /// channel, or copied once unless CanRepeatChannel rejects it. Returns false as soon as the
        /// page limit stops copying.
        /// </summary>
        private bool RepeatChannels(bool isFirstChannelRun)
        {
            var filteredChannelList = AutorepeatAreaDescription.AutoRepeatChannelSettings.GetFilteredChannels();

            // no filtered channels -> no repeat
            if (filteredChannelList.Count == 0)
            {
                // With nothing to repeat, grouped mode only re-renders original objects that
                // report a change; true is returned because no page limit was hit.
                if (m_AutorepeatLinkSource != null && AutorepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatChannels)
                {
                    RenderAutorepeatObjects();
                }

                return true;
            }

            // Sort channels
            if (m_AutorepeatLinkSource != null && AutorepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatChannels)
            {
                if (!String.IsNullOrEmpty(AutorepeatAreaDescription.AutoRepeatGroupSettings.SortFormula))
                {
                    // Channels without a chromatogram for the current injection are left out
                    // before sorting; after sorting, each chromatogram is mapped back to a channel
                    // through its Name.
                    var inj = SheetDescription.Environment.Context.SampleContextData.Sample;
                    var chromatogramList = new List<IChromatogram>();

                    foreach (var channel in filteredChannelList)
                    {
                        IChromatogram c = inj.TryGetChromatogram(channel);
                        if (c != null)
                            chromatogramList.Add(c);
                    }

                    var formula = new ReportFormula(AutorepeatAreaDescription.AutoRepeatGroupSettings.SortFormula);
                    var injectionQueryDataItem = GetInjectionQueryDataItem();

                    var sortedChromatograms = formula.SortChromatograms(chromatogramList, false, injectionQueryDataItem, CustomFormulaSource);
                    filteredChannelList = new List<IChannel>(sortedChromatograms.Select(c => inj.TryGetChannel(c.Name)));
                }

                var groupedChannelsList = AutorepeatGroupItem<IChannel>.GroupItems(filteredChannelList, AutorepeatAreaDescription.AutoRepeatGroupSettings.GroupSize);

                if (groupedChannelsList.Any())
                {
                    // The first group goes into the original area objects, but only while no copy
                    // exists; on later Render calls it is already there and is not rendered again.
                    if (m_NumberOfRepeatedChannels == 0)
                    {
                        var autorepeatAreaEnvironment = CreateGroupedChannelsEnvironment(groupedChannelsList[0], m_AutorepeatLinkSource);

                        if (autorepeatAreaEnvironment != null)
                        {
                            RenderAutorepeatObjects(autorepeatAreaEnvironment);
                        }
                    }

                    // Removed whether or not it was rendered, so the loop below only turns groups
                    // two onward into copies.
                    groupedChannelsList.RemoveAt(0);

                    foreach (var channelGroup in groupedChannelsList)
                    {
                        // Groups copied by an earlier Render are only counted; the page limit is
                        // checked before each new copy, so the copy that crosses the limit is
                        // still made and the next one is refused.
                        if (m_CurrentChannelCounter >= m_NumberOfRepeatedChannels)
                        {
                            // is the maximum number of rendered pages reached -> no more repeats
                            if (IsPageLimitReached())
                                return false;

                            RenderAutorepeatArea(CreateGroupedChannelsEnvironment(channelGroup, m_AutorepeatLinkSource));
                            m_NumberOfRepeatedChannels++;
                        }
                        m_CurrentChannelCounter++;
                    }
                }
            }
            else
            {
                foreach (var channel in filteredChannelList)
                {
                    // Channel repeating combined with another type: the inner method runs once per
                    // channel and its counters keep running across channels, so copies from
                    // earlier channels are also skipped on a later Render.
                    if (AutorepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatInjections)
                    {
                        if (!RepeatInjections(channel, isFirstChannelRun))
                            return false;
                    }
                    else if (AutorepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatComponents)
                    {
                        if (!RepeatComponents(channel, isFirstChannelRun))
                            return false;
                    }
                    else if (AutorepeatAreaDescription.AutoRepeatType == AutoRepeatType.RepeatPeaks)
                    {
                        if (!RepeatPeaks(channel, isFirstChannelRun))
                            return false;
                    }
                    else
                    {
                        // Plain channel repeating copies the area for every channel except the
                        // context's current one, which the original area already shows, and except
                        // channels the injection has no chromatogram for.
                        if (CanRepeatChannel(channel))
                        {
                            if (m_CurrentChannelCounter >= m_NumberOfRepeatedChannels)
                            {
                                // is the maximum number of rendered pages reached -> no more repeats
                                if (IsPageLimitReached())
                                    return false;

                                RenderAutorepeatArea(CreateAutorepeatAreaEnvironment(channel));
                                m_NumberOfRepeatedChannels++;
                            }
                            m_CurrentChannelCounter++;
                        }
                    }

                    // From the second channel on, the inner methods treat every item as new
                    // instead of skipping those up to the current one.
                    isFirstChannelRun = false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same two modes as RepeatChannels for one channel's filtered components: grouped mode
        /// orders them by the sort formula when the injection has a chromatogram for the channel,
        /// then renders groups as multi-peak selections; otherwise each component after the
        /// context's current one gets its own copy. isFirstComponentRun decides whether items
        /// already shown by the original area are skipped.
        /// </summary>
        private bool RepeatComponents(IChannel channel, bool isFirstComponentRun)
        {
            var filteredComponentList = AutorepeatAreaDescription.AutoRepeatComponentSettings.GetFilteredComponents(channel);

            // no filtered components -> no repeat
            if (filteredComponentList.Count == 0)
            {
                if (m_AutorepeatLinkSource != null)
                {
                    RenderAutorepeatObjects();
                }

                return true;
            }

            // Sort components
            if (m_AutorepeatLinkSource != null)
            {
                if (!String.IsNullOrEmpty(AutorepeatAreaDescription.AutoRepeatGroupSettings.SortFormula))
                {
                    var inj = SheetDescription.Environment.Context.SampleContextData.Sample;
                    var chromatogram = inj.TryGetChromatogram(channel);

                    if (chromatogram != null)
                    {
                        var formula = new ReportFormula(AutorepeatAreaDescription.AutoRepeatGroupSettings.SortFormula);
                        var injectionQueryDataItem = GetInjectionQueryDataItem();

                        filteredComponentList = formula.SortComponents(filteredComponentList, chromatogram, false, injectionQueryDataItem, CustomFormulaSource);
                    }
                }

                var groupedComponentsList = AutorepeatGroupItem<IComponent>.GroupItems(filteredComponentList, AutorepeatAreaDescription.AutoRepeatGroupSettings.GroupSize);

                if (groupedComponentsList.Any())
                {
                    // Only on the first channel does the first group belong to the original
                    // objects; for later channels of combined repeating every group becomes a
                    // copy.
                    if (isFirstComponentRun)
                    {
                        if (m_NumberOfRepeatedComponents == 0)
                        {
                            RenderAutorepeatObjects(CreateGroupedComponentsEnvironment(groupedComponentsList[0], m_AutorepeatLinkSource, channel));
                        }

                        groupedComponentsList.RemoveAt(0);
                    }

                    foreach (var componentGroup in groupedComponentsList)
                    {
                        if (m_CurrentComponentCounter >= m_NumberOfRepeatedComponents)
                        {
                            // is the maximum number of rendered pages reached -> no more repeats
                            if (IsPageLimitReached())
                                return false;

                            RenderAutorepeatArea(CreateGroupedComponentsEnvironment(componentGroup, m_AutorepeatLinkSource, channel));
                            m_NumberOfRepeatedComponents++;
                        }

                        m_CurrentComponentCounter++;
                    }
                }
            }
            else
            {
                // On the first run components are skipped up to and including the context's
                // current component, which the original area shows. Example: list A, B, C, D with
                // current B copies C and D; if the current component is not in the list, IndexOf
                // gives -1, so only A is skipped.
                foreach (var component in filteredComponentList)
                {
                    // ignore records before startrecord
                    if (!isFirstComponentRun)
                    {
                        // Skipped components do not move m_CurrentComponentCounter; only those
                        // past the current one are counted against copies already made.
                        if (m_CurrentComponentCounter >= m_NumberOfRepeatedComponents)
                        {
                            // is the maximum number of rendered pages reached -> no more repeats
                            if (IsPageLimitReached())
                                return false;

                            RenderAutorepeatArea(CreateAutorepeatAreaEnvironment(channel, component));
                            m_NumberOfRepeatedComponents++;
                        }

                        m_CurrentComponentCounter++;
                    }

                    // current component reached -> no further record should be ignored
                    if (filteredComponentList.IndexOf(component) >= filteredComponentList.IndexOf(SheetDescription.Environment.Context.PeakContextData.Component))
                    {
                        isFirstComponentRun = false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Mirrors RepeatComponents for the channel's filtered peaks, with the context's current
        /// peak as the start point in the ungrouped mode; grouped mode sorts without a chromatogram
        /// lookup.
        /// </summary>
        private bool RepeatPeaks(IChannel channel, bool isFirstPeakRun)
        {
            var filteredPeakList = AutorepeatAreaDescription.AutoRepeatPeakSettings.GetFilteredPeaks(channel);

            // no filtered peaks -> no repeat
            if (filteredPeakList.Count == 0)
            {
                if (m_AutorepeatLinkSource != null)
                {
                    RenderAutorepeatObjects();
                }

                return true;
            }

            // Sort peaks
            if (m_AutorepeatLinkSource != null)
            {
                if (!String.IsNullOrEmpty(AutorepeatAreaDescription.AutoRepeatGroupSettings.SortFormula))
                {
                    var formula = new ReportFormula(AutorepeatAreaDescription.AutoRepeatGroupSettings.SortFormula);
                    var injectionQueryDataItem = GetInjectionQueryDataItem();

                    filteredPeakList = formula.SortPeaks(filteredPeakList, false, injectionQueryDataItem, CustomFormulaSource);
                }

                var groupedPeaksList = AutorepeatGroupItem<IPeak>.GroupItems(filteredPeakList, AutorepeatAreaDescription.AutoRepeatGroupSettings.GroupSize);

                if (groupedPeaksList.Any())
                {
                    if (isFirstPeakRun)
                    {
                        if (m_NumberOfRepeatedPeaks == 0)
                        {
                            RenderAutorepeatObjects(CreateGroupedPeaksEnvironment(groupedPeaksList[0], m_AutorepeatLinkSource, channel));
                        }

                        groupedPeaksList.RemoveAt(0);
                    }

                    foreach (var groupedPeaks in groupedPeaksList)
                    {
                        if (m_CurrentPeakCounter >= m_NumberOfRepeatedPeaks)
                        {
                            // is the maximum number of rendered pages reached -> no more repeats
                            if (IsPageLimitReached())
                                return false;

                            RenderAutorepeatArea(CreateGroupedPeaksEnvironment(groupedPeaks, m_AutorepeatLinkSource, channel));
                            m_NumberOfRepeatedPeaks++;
                        }

                        m_CurrentPeakCounter++;
                    }
                }
            }
            else
            {
                // Same start rule as for components: on the first run peaks up to and including
                // the context's current peak are skipped, or only the first peak when the current
                // one is absent.
                foreach (var peak in filteredPeakList)
                {
                    // ignore records before startrecord
                    if (!isFirstPeakRun)
                    {
                        if (m_CurrentPeakCounter >= m_NumberOfRepeatedPeaks)
                        {
                            // is the maximum number of rendered pages reached -> no more repeats
                            if (IsPageLimitReached())
                                return false;

                            RenderAutorepeatArea(CreateAutorepeatAreaEnvironment(channel, peak));
                            m_NumberOfRepeatedPeaks++;
                        }

                        m_CurrentPeakCounter++;
                    }

                    // current peak reached -> no further record should be ignored
                    if (filteredPeakList.IndexOf(peak) >= filteredPeakList.IndexOf(SheetDescription.Environment.Context.PeakContextData.Peak))
                    {
                        isFirstPeakRun = false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Filtered injections are trimmed to start at the context's current injection, then either
        /// grouped into overlay environments (link source set) or copied one by one.
        /// repeatedInjectionsCount counts injections shown so far, the original included, and
        /// CanRepeatInjection compares it with the repeat limit.
        /// </summary>
        private bool RepeatInjections(IChannel channel, bool isFirstInjectionRun)
        {
            var filterdInjectionsList = AutorepeatAreaDescription.AutoRepeatInjectionSettings.GetFilteredInjections();
            var currInjection = SheetDescription.Environment.Context.SampleContextData.Sample;

            // Trimming uses the index in the untrimmed list; when the current injection is absent,
            // IndexOf gives -1 and nothing is removed. Example: I1, I2, I3, I4 with current I3
            // leaves I3, I4.
            var indexOfInjection = filterdInjectionsList.IndexOf(currInjection);

            // remove all injections before the current injection
            for (var index = 0; index < indexOfInjection; index++)
            {
                filterdInjectionsList.RemoveAt(0);
            }

            // no filtered injections or no link source and current injection is not in injection list -> no repeat
            if (filterdInjectionsList.Count == 0 || (indexOfInjection == -1 && m_AutorepeatLinkSource != null))
            {
                // Only an empty list re-renders changed original objects; a current injection
                // missing from the list in grouped mode returns without rendering anything.
                if (m_AutorepeatLinkSource != null && filterdInjectionsList.Count == 0)
                {
                    RenderAutorepeatObjects();
                }

                return true;
            }

            int repeatedInjectionsCount = 0;

            // Sort injections
            if (m_AutorepeatLinkSource != null)
            {
                if (!String.IsNullOrEmpty(AutorepeatAreaDescription.AutoRepeatGroupSettings.SortFormula))
                {
                    var sortedFormula = new ReportFormula(AutorepeatAreaDescription.AutoRepeatGroupSettings.SortFormula);
                    var injectionQueryDataItem = GetInjectionQueryDataItem();

                    filterdInjectionsList = sortedFormula.SortInjections(filterdInjectionsList, channel, false, injectionQueryDataItem, CustomFormulaSource);
                }

                var groupedInjectionsList = AutorepeatGroupItem<IInjection>.GroupItems(filterdInjectionsList, AutorepeatAreaDescription.AutoRepeatGroupSettings.GroupSize);

                if (groupedInjectionsList.Any())
                {
                    if (isFirstInjectionRun)
                    {
                        if (m_NumberOfRepeatedInjections == 0)
                        {
                            // If the first injection of the first group may not be shown, the
                            // method stops without copying anything.
                            if (CanRepeatInjection(groupedInjectionsList[0].Items.First(), repeatedInjectionsCount))
                            {
                                RenderAutorepeatObjects(CreateGroupedInjectionsEnvironment(groupedInjectionsList[0], m_AutorepeatLinkSource, channel));
                            }
                            else
                            {
                                return true;                                            
                            }
                        }

                        // The first group counts toward the repeat limit whether it was rendered
                        // now or on an earlier call.
                        repeatedInjectionsCount = repeatedInjectionsCount + groupedInjectionsList[0].Items.Count();
                        groupedInjectionsList.RemoveAt(0);
                    }

                    foreach (var injectionGroup in groupedInjectionsList)
                    {
                        // In grouped mode the counters advance by group size, not by one, so an
                        // earlier Render's copies are skipped by injection count. Example: groups
                        // of 2 and 3 already copied leave m_NumberOfRepeatedInjections at 5.
                        var currentCount = injectionGroup.Items.Count();
                        if (m_CurrentInjectionCounter >= m_NumberOfRepeatedInjections)
                        {
                            // is the maximum number of rendered pages reached -> no more repeats
                            if (IsPageLimitReached())
                                return false;

                            if (CanRepeatInjection(injectionGroup.Items.First(), repeatedInjectionsCount))
                            {
                                RenderAutorepeatArea(CreateGroupedInjectionsEnvironment(injectionGroup, m_AutorepeatLinkSource, channel));
                            }

                            m_NumberOfRepeatedInjections += currentCount;
                        }
                        m_CurrentInjectionCounter += currentCount;
                        repeatedInjectionsCount += currentCount;
                    }
                }
            }
            else
            {
                // add injection to repeated injections list: PBI #58314 -> startInjection already rendered by a repeated injection
                if (!filterdInjectionsList.Contains(currInjection))
                {
                    // When the current injection is not among the filtered ones, the original area
                    // still counts as one shown injection on the first run, so the limit covers it
                    // too.
                    if (isFirstInjectionRun)
                        repeatedInjectionsCount++; // Startinjection have to be repeated
                }

                // Worked limit, not combined, MaximumNumberOfRepeats 3, current injection first:
                // it is skipped and counted (1); the next three are checked with counts 1, 2, 3,
                // reduced by CanRepeatInjection to 0, 1, 2, and copied; the fifth is checked with
                // 4, reduced to 3, which fails, so three copies follow the original.
                foreach (var currInjectionInFilter in filterdInjectionsList)
                {
                    // ignore records before startrecord
                    if (!isFirstInjectionRun || currInjectionInFilter != currInjection)
                    {
                        if (m_CurrentInjectionCounter >= m_NumberOfRepeatedInjections)
                        {
                            // is the maximum number of rendered pages reached -> no more repeats
                            if (IsPageLimitReached())
                                return false;

                            if (CanRepeatInjection(currInjectionInFilter, repeatedInjectionsCount))
                            {
                                RenderAutorepeatArea(CreateAutorepeatAreaEnvironment(currInjectionInFilter, channel));
                                // Recorded so IsAlreadyReported and later CanRepeatInjection
                                // checks see it.
                                m_AlreadyReportedInjections.Add(currInjectionInFilter);
                                repeatedInjectionsCount++;
                                m_NumberOfRepeatedInjections++;
                            }
                        }
                        else
                        {
                            // add injection to repeated injections list: PBI #58314 -> repeated injection already rendered
                            repeatedInjectionsCount++;
                        }

                        m_CurrentInjectionCounter++;
                    }
                    else
                    {
                        // On the first run the current injection is shown by the original area, so
                        // it is counted but not copied.
                        repeatedInjectionsCount++;
                    }

                    isFirstInjectionRun = false;
                }
            }

            return true;
        }

        /// <summary>
        /// True when the sheet has no print area or any piece of the autorepeat area shares a cell
        /// with any piece of it; Render skips repeating otherwise.
        /// </summary>
        private bool IsAutorepeatAreaInPrintArea()
        {
            var printArea = SheetDescription.Renderer.PageSetup.PrintArea;

            if (printArea == null)
                return true;

            foreach (var printareaRange in printArea.ConvertToList())
            {
                foreach (var autorepeatRange in AutorepeatAreaDescription.AutoRepeatArea.ConvertToList())
                {
                    // if printareaRange and autorepeatRange have a intersection => autorepeatRange is in the printarea
                    if (printareaRange.Intersect(autorepeatRange) != null)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Asks the workbook-level print engine for the page count; the comparison is strictly
        /// greater, and there is no limit when m_RenderMaxPages is zero or less. Example: limit 2
        /// with 2 pages lets another copy be made, 3 pages stops.
        /// </summary>
        private bool IsPageLimitReached()
        {
            if (m_RenderMaxPages > 0 && SheetDescription.Parent.Renderer.PrintEngine.ComputeNumberOfPagesToPrint() > m_RenderMaxPages)
                return true;

            return false;
        }

        /// <remarks>
        /// Copy the current autorepeat area. The new area will be placed below the current autorepeat area
        /// </remarks>
        private void RenderAutorepeatArea(IDataPresentationEnvironment environment)
        {
            // A null environment, as the grouped creators return for an empty group, adds nothing.
            if (environment == null)
                return;

            // next start row
            var startRow = SheetDescription.Renderer.LastRow + 1;

            // The break goes on the first row after the sheet's content, before the blank lines,
            // so gap and copy start a new page. Example: LastRow 49, NumberOfLinesToInsert 2, area
            // rows 10–19: break at 50, copy on rows 52–61.
            if (AutorepeatAreaDescription.InsertPageBreak)
            {
                AddRowPageBreak(startRow);
            }

            startRow += AutorepeatAreaDescription.NumberOfLinesToInsert;

            // Copying ends without error once the target row is past MaximumRow; a second check
            // per piece below ends it when a piece would not fit.
            if (startRow > SheetDescription.Renderer.CellRenderer.MaximumRow)
                return;

            var autorepeatAreaList = AutorepeatAreaDescription.AutoRepeatArea.ConvertToList();

            // Each piece of a multi-piece area is pasted below the one before it, using the start
            // row recomputed after each paste.
            foreach (var range in autorepeatAreaList)
            {
                // is the autorepeat area outside the printarea => no repeating 
                if (m_PrintAreaBeforeAutorepeating == null || range.Intersect(m_PrintAreaBeforeAutorepeating) != null)
                {
                    // copy row pagebreaks
                    IEnumerable<int> rowPageBreakList = GetRowPageBreaksRelativeToAutorepeatArea(range);
                    // Breaks inside the piece are re-added at the same offsets below startRow, and
                    // titles inside it are shifted the same way.
                    MoveAndAddRowPageBreaks(rowPageBreakList, startRow);

                    // copy print titles
                    var printTitleList = GetPrintTitlesRelativeToAutorepeatArea(range);
                    MoveAndAddPrintTitles(printTitleList, startRow);

                    if (startRow + range.Height - 1 > SheetDescription.Renderer.CellRenderer.MaximumRow)
                        return;

                    // The copy keeps the piece's columns and height. Example: piece rows 10–19
                    // with startRow 52 gives rows 52–61 and a chart offset of 42.
                    var newRange = new CellRange(range.Left, startRow, range.Right, startRow + range.Height - 1);

                    var pastedSheetObjects = CopyPasteHelper.DuplicateSheetObjects(SheetDescription, range, newRange, m_AutorepeatLinkSource == null);
                    CopyRowHeights(range, newRange);
                    CopyOrEnlargePrintArea(range, newRange);
                    MoveChartRange(pastedSheetObjects, newRange.Top - range.Top);

                    // Each pasted object is bound to the item's environment before rendering, so
                    // it shows that item's data; signature and report-time operator formulas are
                    // recorded with the sheet name for the two formula properties.
                    foreach (var pastedSheetObject in pastedSheetObjects)
                    {
                        var envObject = pastedSheetObject as IEnvironmentSettingObject;
                        if (envObject != null)
                        {
                            envObject.SetEnvironment(environment);
                        }
                        pastedSheetObject.Render();

                        var reportFormulaObj = pastedSheetObject as IReportFormulaObject;
                        if (reportFormulaObj != null)
                        {
                            if (reportFormulaObj.IsSignatureFormula)
                            {
                                m_AutorepeatedSignatureReportFormulaList.Add(new SignatureReportFormulaInfo(SheetDescription.Name, reportFormulaObj.Range, reportFormulaObj.Formula));
                            }
                            else if (reportFormulaObj.IsReportTimeOperatorFormula)
                            {
                                m_AutorepeatedReportTimeOperatorFormulaList.Add(new ReportFormulaInfo(SheetDescription.Name, reportFormulaObj.Range, reportFormulaObj.Formula));
                            }
                        }

                        m_PastedAutorepeatObjects.Add(pastedSheetObject);
                    }

                    // FixPrintableArea extends LastRow over graphical objects so the next piece
                    // starts below everything just pasted.
                    FixPrintableArea(true);
                    startRow = SheetDescription.Renderer.LastRow + 1;
                }
            }
        }

        /// <summary>
        /// Renders the original area objects themselves with env, used for the first group in
        /// grouped mode. Since they may grow, m_LastRowBeforeAutorepeating moves to the new last
        /// row, which keeps a later clear from wiping their output.
        /// </summary>
        private void RenderAutorepeatObjects(IDataPresentationEnvironment env)
        {
            if (env == null)
                return;

            foreach (var sheetObject in m_AutorepeatSheetObjects)
            {
                var envObject = sheetObject as IEnvironmentSettingObject;
                if (envObject != null)
                {
                    envObject.SetEnvironment(env);
                }
                sheetObject.Render();
            }

            m_LastRowBeforeAutorepeating = SheetDescription.Renderer.LastRow;
        }

        /// <summary>
        /// Used when there is nothing to repeat: originals render only if they report a change, and
        /// m_LastRowBeforeAutorepeating stays put.
        /// </summary>
        private void RenderAutorepeatObjects()
        {
            foreach (var sheetObject in m_AutorepeatSheetObjects)
            {
                sheetObject.RenderIfChanged();
            }
        }

        /// <summary>
        /// Allows a copy only if three things hold. Not yet shown: the injection is not in
        /// m_AlreadyReportedInjections and is not the current one unless grouping; combined channel
        /// repeating passes this test anyway. After the current: its index in the full sample list
        /// is greater, or equal when combined or grouping. Within the limit: injectionCounter,
        /// minus one unless combined, is below MaximumNumberOfRepeats when the limit is on.
        /// </summary>
        private bool CanRepeatInjection(IInjection injection, int injectionCounter)
        {
            var currInjection = SheetDescription.Environment.Context.SampleContextData.Sample;
            var allSampleList = SheetDescription.Environment.Context.SampleListContextData.Samples;
            var repeatSettings = SheetDescription.AutoRepeatAreaDescription.AutoRepeatInjectionSettings as IAutoRepeatInjectionSettings;

            bool notAlreadyRepeated = !m_AlreadyReportedInjections.Contains(injection) && (currInjection != injection || m_AutorepeatLinkSource != null) || AutorepeatAreaDescription.CombineWithChannelRepeating;
            bool positiveRepeat = allSampleList.IndexOf(injection) > allSampleList.IndexOf(currInjection) || (AutorepeatAreaDescription.CombineWithChannelRepeating || m_AutorepeatLinkSource != null) && allSampleList.IndexOf(injection) >= allSampleList.IndexOf(currInjection);

            int injectionCounterCurrent;
            if (AutorepeatAreaDescription.CombineWithChannelRepeating)
                injectionCounterCurrent = injectionCounter;
            else
                injectionCounterCurrent = injectionCounter - 1;

            bool numberOfRepeatsOk = !repeatSettings.LimitNumberOfRepeats || repeatSettings.MaximumNumberOfRepeats > injectionCounterCurrent;

            return notAlreadyRepeated && positiveRepeat && numberOfRepeatsOk;
        }

        /// <summary>
        /// Rejects the context's current channel, which the original area already shows, and
        /// channels without a chromatogram for the current injection; also false when there is no
        /// current injection.
        /// </summary>
        private bool CanRepeatChannel(IChannel channel)
        {
            var inj = SheetDescription.Environment.Context.SampleContextData.Sample;
            if (inj == null)
                return false;

            if (SheetDescription.Environment.Context.ChannelContextData.Channel.Equals(channel))
                return false;

            var chm = inj.TryGetChromatogram(channel);

            // Injection is not associated with the channel.
            if (chm == null)
                return false;

            return true;
        }

        /// <summary>
        /// Only plot objects and report tables can carry a sort formula here; any other object
        /// gives null, and so does a plot or table whose content is not sortable.
        /// </summary>
        private static ISortablePrinterLayoutPresentationObject GetSortableObject(ISheetObject sheetObject)
        {
            var plotObject = sheetObject as IPlotObject;

            if (plotObject != null)
                return plotObject.Plot as ISortablePrinterLayoutPresentationObject;

            var reportTableObject = sheetObject as IReportTableObject;

            if (reportTableObject != null)
                return reportTableObject.Table as ISortablePrinterLayoutPresentationObject;

            return null;
        }

        #region Helper methods for render

        /// <summary>
        /// Copies rows one by one from the piece to the copy: a hidden source row hides its
        /// counterpart, otherwise its height is set over the full width of the target row. Example:
        /// with ranges starting at 10 and 52, source row 12 maps to target row 54.
        /// </summary>
        private void CopyRowHeights(CellRange range, CellRange newRange)
        {
            // copy row heights
            var j = 0;

            for (var i = range.Top; i <= range.Bottom; i++)
            {
                var newRow = newRange.Top + j;

                if (SheetDescription.Renderer.IsHiddenRow(i))
                {
                    SheetDescription.Renderer.HideRows(newRow, 1);
                }
                else
                {
                    var height = SheetDescription.Renderer.GetRowHeight(i);

                    if (newRow >= newRange.Top && newRow <= newRange.Bottom)
                        SheetDescription.Renderer.SetRowHeight(new CellRange(0, newRow, SheetDescription.Renderer.CellRenderer.MaximumColumn, newRow), height);
                }

                j++;
            }
        }

        /// <summary>
        /// Shifts the data ranges of pasted charts down by offsetY, the same distance as the copy,
        /// so each copy's chart reads the copied cells; offsets of zero or less leave them alone.
        /// Example: variable rows 12–18 with offset 42 become 54–60.
        /// </summary>
        private static void MoveChartRange(IEnumerable<ISheetObject> pastedSheetObjects, int offsetY)
        {
            if (offsetY <= 0)
                return;

            foreach (var sheetObject in pastedSheetObjects)
            {
                var chartObject = sheetObject as IChartObject;
                if (chartObject != null)
                {
                    foreach (var variable in chartObject.ChartingVariables)
                    {
                        var range = variable.Range;

                        if (range != null)
                        {
                            var newRange = new CellRange(range.Left, range.Top + offsetY, range.Right, range.Bottom + offsetY);
                            variable.SetRange(variable.SheetId, newRange);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the print area from its pieces. A piece lying inside the copied range, when a
        /// pre-repeat print area exists, is kept and gets a twin at the same offset inside the
        /// copy; a piece overlapping the range is stretched down to the copy's bottom; others are
        /// kept. Example: print area rows 0–30, range 10–19, copy 52–61 gives rows 0–61.
        /// </summary>
        private void CopyOrEnlargePrintArea(CellRange range, CellRange newRange)
        {
            // copy print ranges - enlarge when the range was printareaBeforeAutorepeat
            var printAreas = SheetDescription.Renderer.PageSetup.PrintArea;

            if (printAreas != null)
            {
                var newPrintAreasList = new List<CellRange>();

                foreach (var printArea in printAreas.ConvertToList())
                {
                    if (printArea == null)
                        continue;

                    if (m_PrintAreaBeforeAutorepeating != null && printArea.IsIncludedBy(range))
                    {
                        var offsetLeft = printArea.Left - range.Left;
                        var offsetTop = printArea.Top - range.Top;
                        var newPrintArea = new CellRange(newRange.Left + offsetLeft, newRange.Top + offsetTop,
                                                         newRange.Left + printArea.Width - 1 + offsetLeft, newRange.Top + printArea.Height - 1 + offsetTop);

                        newPrintAreasList.Add(printArea);
                        newPrintAreasList.Add(newPrintArea);
                    }
                    else if (printArea.Intersect(range) != null) // printrange is intersected with the copied autorepeat area
                    {
                        var newPrintArea = new CellRange(printArea.Left, printArea.Top, printArea.Right, newRange.Bottom);
                        newPrintAreasList.Add(newPrintArea);
                    }
                    else
                    {
                        newPrintAreasList.Add(printArea);
                    }
                }

                if (newPrintAreasList.Any())
                {
                    SheetDescription.Renderer.PageSetup.PrintArea = new CellRange(newPrintAreasList);
                }
            }
        }

        /// <summary>
        /// Writes single spaces into cells so the renderer's LastRow and LastColumn reach the
        /// area's bottom row and the last row and column including graphical objects. With
        /// fixVerticalAreaOnly the column step never fires, because columnToFix is set to
        /// LastColumn itself.
        /// </summary>
        private void FixPrintableArea(bool fixVerticalAreaOnly)
        {
            if (AutorepeatAreaDescription.AutoRepeatArea != null)
            {
                // to avoid that the autorepeat area is not recalulated because of the same lastRow
                if (AutorepeatAreaDescription.AutoRepeatArea.Bottom > SheetDescription.Renderer.LastRow)
                    SheetDescription.Renderer.CellRenderer.SetValue(AutorepeatAreaDescription.AutoRepeatArea.Bottom, 0, " ");
            }

            // to avoid that the horizontal column width is not recalulated because of a wrong PrintableRange
            int columnToFix, rowToFix;
            SheetDescription.Renderer.GetLastRowIncludingGraphicalObjects(out rowToFix, out columnToFix);
            if (fixVerticalAreaOnly)
                columnToFix = SheetDescription.Renderer.LastColumn;

            if (rowToFix > SheetDescription.Renderer.LastRow)
                SheetDescription.Renderer.CellRenderer.SetValue(rowToFix, 0, " ");

            if (columnToFix > SheetDescription.Renderer.LastColumn)
                SheetDescription.Renderer.CellRenderer.SetValue(0, columnToFix, " ");
        }

        /// <summary>
        /// Breaks past MaximumRow are ignored; every placed break is recorded so a clear can remove
        /// it.
        /// </summary>
        private void AddRowPageBreak(int row)
        {
            if (row <= SheetDescription.Renderer.CellRenderer.MaximumRow)
            {
                SheetDescription.Renderer.PageSetup.AddRowPageBreak(row);
                m_AutorepeatedRowPageBreakList.Add(row);
            }
        }

        /// <summary>
        /// Break rows are offsets from the piece top, so adding the copy's start row places them.
        /// Example: offset 5 with start row 52 gives a break at 57.
        /// </summary>
        private void MoveAndAddRowPageBreaks(IEnumerable<int> rowPageBreakList, int shiftVertical)
        {
            if (rowPageBreakList == null)
                return;

            foreach (var rowPageBreak in rowPageBreakList)
            {
                // add page break
                AddRowPageBreak(rowPageBreak + shiftVertical);
            }
        }

        /// <summary>
        /// Appends each shifted title to the sheet's titles and to the recorded list. A non-empty
        /// list only comes from GetPrintTitlesRelativeToAutorepeatArea, which returns null when the
        /// sheet has no titles, so PrintTitles is set whenever it is read here.
        /// </summary>
        private void MoveAndAddPrintTitles(IList<CellRange> printTitleList, int shiftVertical)
        {
            if (printTitleList == null)
                return;

            if(printTitleList.Count == 0)
                return;

            IList<CellRange> printTitles = SheetDescription.Renderer.PageSetup.PrintTitles.ConvertToList();

            foreach (var printTitle in printTitleList)
            {
                var newPrintTitle = printTitle.Shift(0, shiftVertical);
                m_AutorepeatedPrintTitleList.Add(newPrintTitle);
                printTitles.Add(newPrintTitle);
            }

            SheetDescription.Renderer.PageSetup.PrintTitles = new CellRange(printTitles);
        }

        /// <summary>
        /// Returns the rows of breaks that fall inside the piece as offsets from its top. Example:
        /// a break at row 15 in a piece starting at row 10 gives 5.
        /// </summary>
        private IEnumerable<int> GetRowPageBreaksRelativeToAutorepeatArea(CellRange autorepeatArea)
        {
            IList<int> autorepeatedRowPageBreakList = new List<int>();

            foreach (var rowBreakRange in SheetDescription.Renderer.PageSetup.RowPageBreaks)
            {
                if (autorepeatArea.Intersect(rowBreakRange) != null)
                {
                    autorepeatedRowPageBreakList.Add(rowBreakRange.Top - autorepeatArea.Top);
                }
            }

            return autorepeatedRowPageBreakList;
        }

        /// <summary>
        /// Returns titles lying wholly inside the piece as full-width ranges with rows relative to
        /// the piece top, or null when the sheet has no print titles. Example: title rows 10–11 in
        /// a piece starting at 10 give rows 0–1.
        /// </summary>
        private IList<CellRange> GetPrintTitlesRelativeToAutorepeatArea(CellRange autorepeatArea)
        {
            if (SheetDescription.Renderer.PageSetup.PrintTitles == null)
                return null;

            IList<CellRange> autorepeatedPrintTitleList = new List<CellRange>();

            foreach (var printTitleRange in SheetDescription.Renderer.PageSetup.PrintTitles.ConvertToList())
            {
                if (printTitleRange.IsIncludedBy(autorepeatArea))
                {
                    autorepeatedPrintTitleList.Add(new CellRange(0, printTitleRange.Top - autorepeatArea.Top, SheetDescription.Renderer.CellRenderer.MaximumColumn, printTitleRange.Bottom - autorepeatArea.Top));
                }
            }

            return autorepeatedPrintTitleList;
        }

        #endregion

        #region Sheetobject grouping on link group targets

        /// <summary>
        /// Uses the linked source id of the first area object whose chromatogram link settings have
        /// one and looks it up among the parent's link sources; with no id or no match a new
        /// AutorepeatLinkSource is made, so the result is never null.
        /// </summary>
        private ILinkSource FindLinkSource()
        {
            ILinkSource autorepeatLinkSource = null;
            var linkedSourceId = string.Empty;
            foreach(var sheetObject in m_AutorepeatSheetObjects)
            {
                if (sheetObject.LinkTargetObject != null)
                {
                    var chromatogramLinkSettings = sheetObject.LinkTargetObject.LinkSettingsCollection[LinkSourceType.Chromatogram] as ChromatogramLinkSettings;
                    if (chromatogramLinkSettings != null && !string.IsNullOrEmpty(chromatogramLinkSettings.LinkedSourceId))
                    {
                        linkedSourceId = chromatogramLinkSettings.LinkedSourceId;
                        break;
                    }
                }
            }

            if (!string.IsNullOrEmpty(linkedSourceId))
            {
                var linkSources = ((ILinkSourceContainer)m_AutorepeatAreaDescription.SheetDescription.Parent).GetLinkSources(false);
                autorepeatLinkSource = linkSources.FirstOrDefault(l => l.Id == linkedSourceId);
            }
            
            if (autorepeatLinkSource == null)
            {
                autorepeatLinkSource = new AutorepeatLinkSource();
            }
            return autorepeatLinkSource;
        }

        /// <summary>
        /// Points the chromatogram link settings of each area object at the shared link source and
        /// turns on multiple peak selection and overlay linking, which is how the grouped
        /// environments built with that source reach them. Objects without a linked source also
        /// lose zoom-area linking. Objects already saved are left alone, so originals are saved
        /// only once. When a sort formula is set, sortable plots and tables take it over, case
        /// sensitive.
        /// </summary>
        private void GroupAutorepeatObjects()
        {
            m_AutorepeatLinkSource = FindLinkSource();
            var useSorting = !string.IsNullOrEmpty(AutorepeatAreaDescription.AutoRepeatGroupSettings.SortFormula);

            SheetDescription.Visible = false;

            foreach(var sheetObject in m_AutorepeatSheetObjects)
            {
                if (sheetObject.LinkTargetObject != null)
                {
                    var chromatogramLinkSettings = sheetObject.LinkTargetObject.LinkSettingsCollection[LinkSourceType.Chromatogram] as ChromatogramLinkSettings;
                    if (chromatogramLinkSettings != null && !m_OriginalSheetObjectGroupSettings.ContainsKey(sheetObject))
                    {
                        SortSettings sortSettings = null;

                        var sortableObject = GetSortableObject(sheetObject);

                        if (useSorting && sortableObject != null)
                        {
                            sortSettings = new SortSettings(sortableObject.SortByFormula, sortableObject.SortFormula, sortableObject.IgnoreCase);
                        }

                        // The clone is taken before anything changes, so UngroupAutorepeatObjects
                        // can write the previous settings back exactly.
                        m_OriginalSheetObjectGroupSettings.Add(sheetObject, new SheetObjectGroupSettings(chromatogramLinkSettings.Clone() as ILinkSettings, sortSettings));

                        if (string.IsNullOrEmpty(chromatogramLinkSettings.LinkedSourceId))
                        {
                            chromatogramLinkSettings.LinkByChromatogramZoomArea = false;
                        }

                        chromatogramLinkSettings.LinkedSourceId = m_AutorepeatLinkSource.Id;
                        chromatogramLinkSettings.LinkByMultiplePeakSelection = true;
                        chromatogramLinkSettings.LinkByChromatogramOverlays = true;

                        if (useSorting && sortableObject != null)
                        {
                            sortableObject.IgnoreCase = false;
                            sortableObject.SortByFormula = true;
                            sortableObject.SortFormula = AutorepeatAreaDescription.AutoRepeatGroupSettings.SortFormula;
                        }
                    }
                }
            }

            SheetDescription.Visible = true;
        }

        /// <summary>
        /// Returns the originals to the sheet's own environment, writes the saved link settings
        /// back through IUpdatableLinkSettings by their source type, restores saved sort state, and
        /// re-renders changed objects only after all settings are back. No grouping state remains
        /// afterwards, so the Repeat methods take their ungrouped branch until grouping runs again.
        /// </summary>
        private void UngroupAutorepeatObjects()
        {
            if (m_AutorepeatSheetObjects != null)
            {
                foreach (var sheetObject in m_AutorepeatSheetObjects)
                {
                    var envObject = sheetObject as IEnvironmentSettingObject;
                    if (envObject != null)
                    {
                        envObject.SetEnvironment(SheetDescription.Environment);
                    }
                }
            }

            SheetDescription.Visible = false;

            foreach (var keyValuePair in m_OriginalSheetObjectGroupSettings)
            {
                ((IUpdatableLinkSettings)keyValuePair.Key.LinkTargetObject.LinkSettingsCollection[keyValuePair.Value.LinkSettings.LinkSourceType]).Update(keyValuePair.Value.LinkSettings);
                if(keyValuePair.Value.SortSettings != null)
                {
                    var sortableObject = GetSortableObject(keyValuePair.Key);

                    if(sortableObject != null)
                    {
                        sortableObject.SortFormula = keyValuePair.Value.SortSettings.SortFormula;
                        sortableObject.SortByFormula = keyValuePair.Value.SortSettings.SortByFormula;
                        sortableObject.IgnoreCase = keyValuePair.Value.SortSettings.IgnoreCase;
                    }
                }
            }

            SheetDescription.Visible = true;

            if (m_AutorepeatSheetObjects != null)
            {
                // Render object after the settings are changed -> prevent that the link targets should be found again
                foreach (var sheetObject in m_AutorepeatSheetObjects)
                {
                    sheetObject.RenderIfChanged();
                }
            }

            m_OriginalSheetObjectGroupSettings.Clear();
            m_AutorepeatLinkSource = null;
        }
        #endregion

        /// <summary>
        /// Collects cell objects lying inside a piece and graphical objects whose cell coordinates
        /// lie inside one; every match is added, so an object found by both tests or in two pieces
        /// appears more than once.
        /// </summary>
        private IEnumerable<ISheetObject> GetAutorepeatObjects(CellRange autorepeatArea)
        {
            IList<ISheetObject> autorepeatObjectList = new List<ISheetObject>();

            foreach (var range in autorepeatArea.ConvertToList())
            {
                foreach (var sheetObject in SheetDescription.SheetObjectCollection)
                {
                    var cellObject = sheetObject as ICellObject;

                    if (cellObject != null && cellObject.IsIncludedByRange(range))
                    {
                        autorepeatObjectList.Add(cellObject);
                    }
                    var graphicalObject = sheetObject as IGraphicalObject;

                    if (graphicalObject != null && graphicalObject.CellCoordinates.IsIncludedBy(range))
                    {
                        autorepeatObjectList.Add(graphicalObject);
                    }
                }
            }

            return autorepeatObjectList;
        }

        /// <summary>
        /// Keeps stored areas and rows in line with sheet edits. Column inserts widen the print
        /// area and autorepeat area to the sender table's right edge. Row inserts or deletes move
        /// the autorepeat area in place, the saved print area, recorded titles, both break lists,
        /// and both last-row markers when the change starts at or above the earlier one. Example:
        /// markers 40 and 120 with 5 rows inserted at 30 become 45 and 125.
        /// </summary>
        internal void OnRowColumnsChanged(SheetChangedEventArgs e, IReportTableObject senderReportTable)
        {
            if (AutorepeatAreaDescription.AutoRepeatArea == null)
                return;

            if (e.ChangedType == SheetChangedType.InsertColumns)
            {
                if (SheetDescription.Renderer.PageSetup.PrintArea != null)
                {
                    var newPrintArea = ResizeCellRangeHorizontally(e, SheetDescription.Renderer.PageSetup.PrintArea, senderReportTable);
                    if (newPrintArea != null)
                        SheetDescription.Renderer.PageSetup.PrintArea = newPrintArea;
                }

                var newAutorepeatArea = ResizeCellRangeHorizontally(e, AutorepeatAreaDescription.AutoRepeatArea, senderReportTable);
                if (newAutorepeatArea != null)
                    AutorepeatAreaDescription.AutoRepeatArea = newAutorepeatArea;
            }

            if (e.ChangedType == SheetChangedType.DeleteRows || e.ChangedType == SheetChangedType.InsertRows)
            {
                // Update autorepeated area
                var newAutorepeatArea = ResizeCellRangeVertically(e, AutorepeatAreaDescription.AutoRepeatArea);
                if (newAutorepeatArea != null)
                    AutorepeatAreaDescription.AutoRepeatArea.Update(newAutorepeatArea);

                if (m_PrintAreaBeforeAutorepeating != null)
                {
                    // Update print area before autorepeat
                    var newPrintAreaBeforeAutorepeating = ResizeCellRangeVertically(e, m_PrintAreaBeforeAutorepeating);
                    if (newPrintAreaBeforeAutorepeating != null)
                        m_PrintAreaBeforeAutorepeating = newPrintAreaBeforeAutorepeating;
                }

                // Update print titles
                IList<CellRange> newAutorepeatedPrintTitleList = new List<CellRange>();
                foreach (var printTitle in m_AutorepeatedPrintTitleList)
                {
                    var newPrintTitle = ResizeCellRangeVertically(e, printTitle);
                    // A title for which the update returns null is kept as it was.
                    if (newPrintTitle != null)
                    {
                        newAutorepeatedPrintTitleList.Add(newPrintTitle);
                    }
                    else
                    {
                        newAutorepeatedPrintTitleList.Add(printTitle);
                    }
                }
                m_AutorepeatedPrintTitleList = newAutorepeatedPrintTitleList;

                m_AutorepeatedRowPageBreakList = GetUpdatedRowPageBreaksAfterRowsChange(e, m_AutorepeatedRowPageBreakList);
                m_AvoidSplittingRowPageBreakList = GetUpdatedRowPageBreaksAfterRowsChange(e, m_AvoidSplittingRowPageBreakList);

                var min = SheetDescription.Renderer.CellRenderer.MinimumRow;
                var max = SheetDescription.Renderer.CellRenderer.MaximumRow;

                // Update last row of autorepeating before changes
                if (m_LastRowBeforeAutorepeating >= e.Range.Top)
                {
                    var newLastRowBeforeAutorepatating = -1;
                    var newLastRowAfterAutorepatating = -1;
                    if (e.ChangedType == SheetChangedType.InsertRows)
                    {
                        newLastRowBeforeAutorepatating = m_LastRowBeforeAutorepeating + e.Range.Height;
                        newLastRowAfterAutorepatating = m_LastRowAfterAutorepeating + e.Range.Height;
                    } 
                    else if (e.ChangedType == SheetChangedType.DeleteRows)
                    {
                        newLastRowBeforeAutorepatating = m_LastRowBeforeAutorepeating - e.Range.Height;
                        newLastRowAfterAutorepatating = m_LastRowAfterAutorepeating - e.Range.Height;
                    }

                    // The earlier marker moves only if its new value is at least MinimumRow and
                    // the later marker's new value is at most MaximumRow; the later marker needs
                    // only its own value in range.
                    if (newLastRowBeforeAutorepatating >= min && newLastRowAfterAutorepatating <= max)
                        m_LastRowBeforeAutorepeating = newLastRowBeforeAutorepatating;

                    if (newLastRowAfterAutorepatating >= min && newLastRowAfterAutorepatating <= max)
                        m_LastRowAfterAutorepeating = newLastRowAfterAutorepatating;
                }
            }
        }

        /// <summary>
        /// Breaks at or below the first changed row move by the change height, earlier ones stay,
        /// and results outside the renderer's row range are dropped. Example: inserting 3 rows at
        /// 20 turns a break at 25 into 28 and keeps one at 10.
        /// </summary>
        private IList<int> GetUpdatedRowPageBreaksAfterRowsChange(SheetChangedEventArgs e, IEnumerable<int> rowPageBreaks)
        {
            var min = SheetDescription.Renderer.CellRenderer.MinimumRow;
            var max = SheetDescription.Renderer.CellRenderer.MaximumRow;

            IList<int> newRowPageBreaks = new List<int>();

            foreach (var rowPageBreak in rowPageBreaks)
            {
                var newRowPageBreak = -1;
                if (e.Range.Top <= rowPageBreak)
                {
                    if (e.ChangedType == SheetChangedType.InsertRows)
                    {
                        newRowPageBreak = rowPageBreak + e.Range.Height;
                    }
                    else if (e.ChangedType == SheetChangedType.DeleteRows)
                    {
                        newRowPageBreak = rowPageBreak - e.Range.Height;
                    }
                }
                else
                {
                    newRowPageBreak = rowPageBreak;
                }

                if (newRowPageBreak >= min && newRowPageBreak <= max)
                {
                    newRowPageBreaks.Add(newRowPageBreak);
                }
            }

            return newRowPageBreaks;
        }

        /// <summary>
        /// Acts only for column inserts with a sender table: each piece ending left of the table's
        /// right edge is widened to it. The result holds just the widened pieces, or null, which
        /// callers take as keep unchanged, when none was widened.
        /// </summary>
        private CellRange ResizeCellRangeHorizontally(SheetChangedEventArgs e, CellRange cellRange, IReportTableObject reportTableObject)
        {
            if (e.ChangedType != SheetChangedType.InsertColumns)
                return null;

            IList<CellRange> newCellRangeList = new List<CellRange>();

            foreach (var range in cellRange.ConvertToList())
            {
                //fixes bug: [PBW-3976] right bound of contained cell range is not updated reliably
                //the graphical objects dont know anything about the relationship between cells and their graphics objects; as a workaround, this lets the reportTableObject extend 
                //its bound to the containing table, i.e if a autorepeat-range is containing a table, it seems that it must be extended to the right bound of the table by PrintEngine.
                if (reportTableObject != null && range.Right < reportTableObject.Range.Right)
                {
                     var newCR = new CellRange(range.Left, range.Top, reportTableObject.Range.Right, range.Bottom);
                     newCellRangeList.Add(newCR);
                }
            }
            CellRange newCellRange = null;
            if (newCellRangeList.Any())
            {
                newCellRange = new CellRange(newCellRangeList);
            }

            return newCellRange;
        }

        /// <summary>
        /// Lets each piece update itself for the row insert or delete within the renderer's column
        /// and row limits; pieces that come back null are left out, and null is returned when none
        /// remains or the change is no row insert or delete.
        /// </summary>
        private CellRange ResizeCellRangeVertically(SheetChangedEventArgs e, CellRange cellRange)
        {
            if (e.ChangedType != SheetChangedType.InsertRows && e.ChangedType != SheetChangedType.DeleteRows)
                return null;

            var min = SheetDescription.Renderer.CellRenderer.MinimumColumn;
            var max = SheetDescription.Renderer.CellRenderer.MaximumColumn;

            var minRow = SheetDescription.Renderer.CellRenderer.MinimumRow;
            var maxRow = SheetDescription.Renderer.CellRenderer.MaximumRow;

            IList<CellRange> newCellRangeList = new List<CellRange>();

            foreach (var range in cellRange.ConvertToList())
            {
                var newCellRange = range.UpdateRange(e, min, max, minRow, maxRow);
                if (newCellRange != null)
                    newCellRangeList.Add(newCellRange);
            }

            CellRange newCellRange1 = null;
            if (newCellRangeList.Any())
            {
                newCellRange1 = new CellRange(newCellRangeList);
            }

            return newCellRange1;
        }

        /// <summary>
        /// Runs passes until one adds no break. Every pass that returns true has first added an
        /// object id to checkedObjects, and checked objects are skipped, so there is at most one
        /// such pass per object.
        /// </summary>
        private void RemoveObjectSplitting()
        {
            var checkedObjects = new List<string>();

            // There maybe more rows to remove because the objects could be changed after removing an object
            while(RemoveObjectSplitting(checkedObjects)) { }
        }

        /// <summary>
        /// Page breaks are read fresh on each pass because the previous pass may have added one.
        /// Graphical objects are tested by their cell coordinates, and report tables, only when
        /// AvoidSplitTables is on, by their range with one row added to the bottom.
        /// </summary>
        private bool RemoveObjectSplitting(List<string> checkedObjects)
        {
            var pageBreakInfo = m_AutorepeatAreaDescription.SheetDescription.Renderer.Workbook.PrintEngine.GetPageBreaksOfCurrentSheet(true);
            foreach (var sheetObject in m_AutorepeatAreaDescription.SheetDescription.SheetObjectCollection)
            {
                if(checkedObjects.Contains(sheetObject.Id))
                    continue;
                    
                var graphicalObj = sheetObject as IGraphicalObject;

                if (graphicalObj != null)
                {
                    var rangeObj = graphicalObj.CellCoordinates;
                    if (RemoveObjectSplitting(sheetObject.Id, rangeObj.Top, rangeObj.Bottom, pageBreakInfo, checkedObjects))
                        return true;
                }

                if (m_AutorepeatAreaDescription.AvoidSplitTables)
                {
                    var reportTable = sheetObject as IReportTableObject;

                    if (reportTable != null)
                    {
                        var rangeTable = reportTable.Range;
                        if (RemoveObjectSplitting(reportTable.Id, rangeTable.Top, rangeTable.Bottom + 1, pageBreakInfo, checkedObjects))
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// When a break falls strictly inside the object's rows, a break is tried at the object's
        /// top row so the object starts a page; the object is marked checked either way. If the
        /// layout still cuts it, the new break is taken out again; otherwise it is kept in
        /// m_AvoidSplittingRowPageBreakList. Example: rows 40–55 with a break at 50 get a break at
        /// 40.
        /// </summary>
        private bool RemoveObjectSplitting(string objId, double objTopPos, double objBottomPos, PageBreakInfo pageBreakInfo, List<string> checkedObjects)
        {
            if (pageBreakInfo.RowPageBreaks.Any(p => objTopPos < p && objBottomPos > p))
            {
                // Vertical pagebreak found inside the object
                var rowPageBreak = (int) objTopPos;
                m_AutorepeatAreaDescription.SheetDescription.Renderer.PageSetup.AddRowPageBreak(rowPageBreak);

                checkedObjects.Add(objId);

                var pageBreakInfoAfterSetBreak = m_AutorepeatAreaDescription.SheetDescription.Renderer.Workbook.PrintEngine.GetPageBreaksOfCurrentSheet(true);
                if (pageBreakInfoAfterSetBreak.RowPageBreaks.Any(p => objTopPos < p && objBottomPos > p))
                {
                    // No row split found -> objecttype is different from cell and graphic object
                    m_AutorepeatAreaDescription.SheetDescription.Renderer.PageSetup.RemoveRowPageBreak(rowPageBreak);
                }
                else
                {
                    m_AvoidSplittingRowPageBreakList.Add(rowPageBreak);
                    return true;
                }
            }

            return false;
        }

        private IAutoRepeatAreaDescription AutorepeatAreaDescription
        {
            get { return m_AutorepeatAreaDescription; }
        }

        /// <summary>
        /// Null when there is no description or its sheet is not a SheetDescription.
        /// </summary>
        private SheetDescription SheetDescription
        {
            get
            {
                if (AutorepeatAreaDescription == null)
                    return null;

                return AutorepeatAreaDescription.SheetDescription as SheetDescription;
            }
        }

        /// <summary>
        /// Null unless the sheet's environment and context exist and the current report definition
        /// implements ICustomFormulaSource; passed to every sort formula.
        /// </summary>
        protected ICustomFormulaSource CustomFormulaSource
        {
            get
            {
                ICustomFormulaSource customFormulaSource = null;

                if (SheetDescription != null && SheetDescription.Environment != null && SheetDescription.Environment.Context != null)
                {
                    var cwh = new DataPresentationContextHelper(SheetDescription.Environment.Context);
                    customFormulaSource = cwh.CurrentReportDefinition as ICustomFormulaSource;
                }

                return customFormulaSource;
            }
        }

        /// <summary>
        /// Current injection query from the context, or null when the sheet, environment or context
        /// is missing; also passed to every sort formula.
        /// </summary>
        protected IInjectionQueryDataItem GetInjectionQueryDataItem()
        {

            if (SheetDescription != null && SheetDescription.Environment != null && SheetDescription.Environment.Context != null)
            {
                var cwh = new DataPresentationContextHelper(SheetDescription.Environment.Context);
                return cwh.CurrentInjectionQuery;
            }

            return null;
        }

        /// <summary>
        /// Each overload wraps the sheet's environment and the parent's data item in an
        /// AutorepeatObjectDataEnvironment bound to one item; the overloads without an injection
        /// use the context's current sample.
        /// </summary>
        private IDataPresentationEnvironment CreateAutorepeatAreaEnvironment(IInjection injection, IChannel channel)
        {
            IDataPresentationEnvironment env = new AutorepeatObjectDataEnvironment(SheetDescription.Environment, SheetDescription.Parent.DataItem, injection, channel);
            return env;
        }

        private IDataPresentationEnvironment CreateAutorepeatAreaEnvironment(IChannel channel)
        {
            IDataPresentationEnvironment env = new AutorepeatObjectDataEnvironment(SheetDescription.Environment, SheetDescription.Parent.DataItem, SheetDescription.Environment.Context.SampleContextData.Sample, channel);
            return env;
        }

        private IDataPresentationEnvironment CreateAutorepeatAreaEnvironment(IChannel channel, IComponent component)
        {
            IDataPresentationEnvironment env = new AutorepeatObjectDataEnvironment(SheetDescription.Environment, SheetDescription.Parent.DataItem, SheetDescription.Environment.Context.SampleContextData.Sample, channel, component);
            return env;
        }

        private IDataPresentationEnvironment CreateAutorepeatAreaEnvironment(IChannel channel, IPeak peak)
        {
            IDataPresentationEnvironment env = new AutorepeatObjectDataEnvironment(SheetDescription.Environment, SheetDescription.Parent.DataItem, SheetDescription.Environment.Context.SampleContextData.Sample, channel, peak);
            return env;
        }

        /// <summary>
        /// Builds one overlay item per channel of the group for the current injection, on an
        /// environment for the first channel, and sets the overlays both for the link source and as
        /// the current ones, with the first channel current. Returns null for an empty group, which
        /// both render methods then ignore.
        /// </summary>
        private IDataPresentationEnvironment CreateGroupedChannelsEnvironment(AutorepeatGroupItem<IChannel> channelGroup, ILinkSource linkSource)
        {
            if (!channelGroup.Items.Any())
                return null;

            var overlayItems = new List<ChromatogramOverlayItem>();
            foreach (var channel in channelGroup.Items)
            {
                overlayItems.Add(new ChromatogramOverlayItem(ChromatogramOverlayItemType.FixedChannelCurrentInjection, null, channel));
            }

            if (!overlayItems.Any())
                return null;

            var env = CreateAutorepeatAreaEnvironment(channelGroup.Items.First());
            var helper = new DataPresentationContextHelper(env.Context);
            var overlayData = new ChromatogramOverlayData(overlayItems);
            helper.SetCurrentChromatogramOverlays(linkSource, overlayData);
            helper.CurrentChromatogramOverlays = overlayData;
            helper.CurrentChannel = overlayItems.First().Channel;

            return env;
        }

        /// <summary>
        /// Same pattern with the components as a multi-peak selection on the given channel; the
        /// first component becomes the current peak identification.
        /// </summary>
        private IDataPresentationEnvironment CreateGroupedComponentsEnvironment(AutorepeatGroupItem<IComponent> componentGroup, ILinkSource linkSource, IChannel channel)
        {
            if (!componentGroup.Items.Any())
                return null;

            var overlayItems = new List<IPeakIdentification>();
            foreach (var component in componentGroup.Items)
            {
                overlayItems.Add(component);
            }
            
            if (!overlayItems.Any())
                return null;
            
            var env = CreateAutorepeatAreaEnvironment(channel);
            var helper = new DataPresentationContextHelper(env.Context);
            var overlayData = new MultiPeakSelectionData(overlayItems);
            helper.SetCurrentMultiplePeakSelectionData(linkSource, overlayData);
            helper.CurrentMultiPeakSelection = overlayData;
            helper.CurrentPeakIdentification = overlayItems.First();

            return env;
        }

        /// <summary>
        /// Same pattern as for components, with the first peak becoming the current peak.
        /// </summary>
        private IDataPresentationEnvironment CreateGroupedPeaksEnvironment(AutorepeatGroupItem<IPeak> peakGroup, ILinkSource linkSource, IChannel channel)
        {
            if (!peakGroup.Items.Any())
                return null;

            var overlayItems = new List<IPeak>();
            foreach (var peak in peakGroup.Items)
            {
                overlayItems.Add(peak);
            }

            if (!overlayItems.Any())
                return null;

            var env = CreateAutorepeatAreaEnvironment(channel);
            var helper = new DataPresentationContextHelper(env.Context);
            var overlayData = new MultiPeakSelectionData(overlayItems);
            helper.SetCurrentMultiplePeakSelectionData(linkSource, overlayData);
            helper.CurrentMultiPeakSelection = overlayData;
            helper.CurrentPeak = overlayItems.First();

            return env;
        }

        /// <summary>
        /// Overlay items fix each injection on the current channel; each injection of the group is
        /// added to m_AlreadyReportedInjections while the environment is built, the first group
        /// shown in the original objects included.
        /// </summary>
        private IDataPresentationEnvironment CreateGroupedInjectionsEnvironment(AutorepeatGroupItem<IInjection> injectionGroup, ILinkSource linkSource, IChannel channel)
        {
            if (!injectionGroup.Items.Any())
                return null;

            var overlayItems = new List<ChromatogramOverlayItem>();
            foreach (var injection in injectionGroup.Items)
            {
                overlayItems.Add(new ChromatogramOverlayItem(ChromatogramOverlayItemType.CurrentChannelFixedInjection, injection, null));
                m_AlreadyReportedInjections.Add(injection);
            }

            if (!overlayItems.Any())
                return null;

            var env = CreateAutorepeatAreaEnvironment(channel);
            var helper = new DataPresentationContextHelper(env.Context);
            var overlayData = new ChromatogramOverlayData(overlayItems);
            helper.SetCurrentChromatogramOverlays(linkSource, overlayData);
            helper.CurrentChromatogramOverlays = overlayData;
            helper.CurrentSample = overlayItems.First().Injection;

            return env;
        }

        #endregion
    }
}
