/*
 * Keeps a static registry of open data presentation windows and opens a new one, or reuses an
 * existing one, for a given data item. Each Open method first reloads the item, or its container
 * together with that container's children, when HasChangedExternally reports a change. It then
 * looks the item up with FindFrameOfItem. If no frame holds the item, a new
 * DataPresentationRibbonForm is created, registered in m_OpenFrames and told to load the item;
 * otherwise the existing frame is activated and its ContextHelper is pointed at the requested
 * item. Editors whose item sits inside a sequence (and, for report definitions and electronic
 * reports, inside an injection query) are shown in that container's frame. OpenFrame routes any
 * IDataItem to the matching opener by its runtime type, while RemoveFrameInfo and
 * CloseAllOpenFrames shrink the registry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Navigator;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
    /// <summary>
    /// Marked as not CLS compliant, so languages that only consume CLS-compliant APIs are not
    /// guaranteed to be able to call these members.
    /// </summary>
    [CLSCompliant(false)]
    public static class FrameManager
    {
        /// <summary>
        /// Registry of every frame opened through this class, kept in the order the frames were
        /// added. Lookups scan it from front to back, so if two entries held equal items, the
        /// earlier entry would win. Entries leave it only through RemoveFrameInfo, and OpenFrames
        /// hands out this same list rather than a copy.
        /// </summary>
        private static List<FrameInfo> m_OpenFrames = new List<FrameInfo>();

        /// <summary>
        /// returns the FrameInfo for a given DataItem or null, if the DataItem is not opened in a DataPresentationFrame.
        /// </summary>
        /// <param name="dataItem"></param>
        /// <returns></returns>
        public static FrameInfo FindFrameOfItem(IDataItem dataItem)
        {
            // Linear scan that compares entries using the stored item's Equals, so matching
            // follows whatever equality that item type defines. The first match is returned, and
            // an empty registry or no match falls through to null.
            foreach(FrameInfo frameInfo in m_OpenFrames)
            {
                if (frameInfo.DataItem.Equals(dataItem))
                    return frameInfo;
            }
            return null;
        }

        /// <summary>
        /// Opens a frame that is showing an instrument method editor
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        public static FrameInfo OpenInstrumentMethodFrame(IInstrumentMethod method)
        {
            // Passes no transaction context; the overload below then supplies
            // StudioTransactionMode.CreateIfNecessary as the mode.
            return OpenInstrumentMethodFrame(method, null);
        }

        /// <summary>
        /// Opens a frame that is showing an instrument method editor
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        public static FrameInfo OpenInstrumentMethodFrame(IInstrumentMethod method, Transactions.FrameTransactionContext transactionContext)
        {
            // The mode only reaches the standalone path further down. A method whose parent is a
            // sequence opens the sequence frame and never uses the mode.
            return OpenInstrumentMethodFrame(method, StudioTransactionMode.CreateIfNecessary, transactionContext);
        }

        /// <summary>
        /// Opens a frame that is showing an instrument method editor
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        public static FrameInfo OpenInstrumentMethodFrame(IInstrumentMethod method, StudioTransactionMode mode, Transactions.FrameTransactionContext transactionContext)
        {
            if (method == null)
                throw new ArgumentNullException("method");

            // The reload happens before any frame lookup, so both a newly created frame and a
            // reused one work with the refreshed item.
            if (((IDataItem)method).HasChangedExternally())
                ((IDataItem)method).Reload();

            // A method owned by a sequence is shown inside that sequence's frame. Any other
            // parent, or no parent, gives a standalone editor frame keyed on the method itself.
            ISequence sequence = method.Parent as ISequence;

            FrameInfo frameInfo;
            if (sequence != null)
            {
                // Opens or reuses the sequence frame without changing its injection, channel or
                // layout, then makes this method the current instrument method before switching
                // the category.
                frameInfo = OpenSequenceFrame(sequence, null, null, null, transactionContext);
                frameInfo.Frame.ContextHelper.CurrentInstrumentMethod = method;
                frameInfo.SelectActiveCategory("InstrumentMethod");
            }
            else
            {
                frameInfo = FindFrameOfItem(method);
                if (frameInfo == null)
                {
                    // The new entry is registered before OpenStandaloneInstrumentMethod runs, so
                    // FindFrameOfItem already finds this frame while it is still loading.
                    DataPresentationRibbonForm frame = new DataPresentationRibbonForm();
                    frameInfo = new FrameInfo(frame, method);
                    m_OpenFrames.Add(frameInfo);
                    frame.OpenStandaloneInstrumentMethod(method, mode, transactionContext);
                }
                else
                {
                    // A frame already exists for this method: it is activated and the method is
                    // reassigned as current instead of building a second form.
                    frameInfo.ActivateFrame();
                    frameInfo.Frame.ContextHelper.CurrentInstrumentMethod = method;
                }

                frameInfo.SelectActiveCategory("InstrumentMethod");
            }

            return frameInfo;
        }

        /// <summary>
        /// Opens a frame that is showing the spectral library
        /// </summary>
        /// <param name="library"></param>
        /// <returns></returns>
        public static FrameInfo OpenSpectralLibrary(ISpectraLibrary library)
        {
            // Opens with no transaction context.
            return OpenSpectralLibrary(library, null);
        }

        /// <summary>
        /// Opens a frame that is showing the spectral library
        /// </summary>
        /// <param name="library"></param>
        /// <returns></returns>
        public static FrameInfo OpenSpectralLibrary(ISpectraLibrary library, Transactions.FrameTransactionContext transactionContext)
        {
            if (library == null)
                throw new ArgumentNullException("library");

            // Same external-change reload as the other editors, done before the parent check and
            // the lookup.
            if (((IDataItem)library).HasChangedExternally())
                ((IDataItem)library).Reload();

            // Only a sequence parent routes the library into a sequence frame; otherwise it gets a
            // standalone frame keyed on the library.
            ISequence sequence = library.Parent as ISequence;

            FrameInfo frameInfo;
            if (sequence != null)
            {
                frameInfo = OpenSequenceFrame(sequence, null, null, null, transactionContext);
                // In this branch the category is switched before the library is assigned, while
                // the standalone reuse branch assigns the library first and selects the category
                // afterwards.
                frameInfo.SelectActiveCategory("SpectralLibrary");
                frameInfo.Frame.ContextHelper.CurrentSpectralLibrary = library;
            }
            else
            {
                frameInfo = FindFrameOfItem(library);
                if (frameInfo == null)
                {
                    DataPresentationRibbonForm frame = new DataPresentationRibbonForm();
                    frameInfo = new FrameInfo(frame, library);
                    m_OpenFrames.Add(frameInfo);
                    frame.OpenStandaloneSpectralLibrary(library, transactionContext);
                }
                else
                {
                    frameInfo.ActivateFrame();
                    frameInfo.Frame.ContextHelper.CurrentSpectralLibrary = library;
                }

                frameInfo.SelectActiveCategory("SpectralLibrary");
            }

            return frameInfo;
        }

        /// <summary>
        /// Opens a frame that is showing a processing method editor
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        public static FrameInfo OpenProcessingMethod(IProcessingMethod method)
        {
            // Opens with no transaction context.
            return OpenProcessingMethod(method, null);
        }

        /// <summary>
        /// Opens a frame that is showing a processing method editor
        /// </summary>
        /// <param name="method"></param>
        /// <returns></returns>
        public static FrameInfo OpenProcessingMethod(IProcessingMethod method, Transactions.FrameTransactionContext transactionContext)
        {
            if (method == null)
                throw new ArgumentNullException("method");

            if (((IDataItem)method).HasChangedExternally())
                ((IDataItem)method).Reload();

            ISequence sequence = method.Parent as ISequence;

            // frameInfo starts as null, and the standalone block below only runs while it is still
            // null. That happens only when the parent is not a sequence, because OpenSequenceFrame
            // returns a frame in both of its branches.
            FrameInfo frameInfo = null;
            if (sequence != null)
            {
                frameInfo = OpenSequenceFrame(sequence, null, null, null, transactionContext);
                frameInfo.SelectActiveCategory("DataProcessing");
                frameInfo.Frame.ContextHelper.CurrentProcessingMethod = method;
            }

            if (frameInfo == null)
            {
                // The standalone frame is keyed on the processing method itself.
                frameInfo = FindFrameOfItem(method);
                if (frameInfo == null)
                {
                    DataPresentationRibbonForm frame = new DataPresentationRibbonForm();
                    frameInfo = new FrameInfo(frame, method);
                    m_OpenFrames.Add(frameInfo);
                    frame.OpenStandaloneProcessingMethod(method, transactionContext);
                }
                else
                {
                    frameInfo.ActivateFrame();
                    frameInfo.Frame.ContextHelper.CurrentProcessingMethod = method;
                }
            }

            // Runs for every path. It selects the DataProcessing category, makes the processing
            // method editor the active object and shows its pane, so the editor ends up displayed
            // whether the frame was a sequence frame, a new standalone frame or a reused one.
            frameInfo.SelectActiveCategory("DataProcessing");
            frameInfo.SelectActiveObject("processingmethodeditor");
            frameInfo.ShowPane("processingmethodeditor");

            return frameInfo;
        }

        /// <summary>
        /// Opens a frame that is showing a report definition editor
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        public static FrameInfo OpenReportDefinition(IReportDefinition report)
        {
            // Opens with no transaction context.
            return OpenReportDefinition(report, null);
        }

        /// <summary>
        /// Opens a frame that is showing a report definition editor
        /// </summary>
        /// <param name="report"></param>
        /// <returns></returns>
        public static FrameInfo OpenReportDefinition(IReportDefinition report, Transactions.FrameTransactionContext transactionContext)
        {
            if (report == null)
                throw new ArgumentNullException("report");

            if (((IDataItem)report).HasChangedExternally())
                ((IDataItem)report).Reload();

            // Three hosts are tried in order: the parent sequence's frame, then the parent
            // injection query's frame, then a standalone report frame keyed on the report.
            ISequence sequence = report.Parent as ISequence;

            FrameInfo frameInfo = null;
            if (sequence != null)
            {
                frameInfo = OpenSequenceFrame(sequence, null, null, null, transactionContext);
                // On every path the frame is activated and its window updated before
                // CurrentReportDefinition is assigned.
                frameInfo.ActivateFrame();
                frameInfo.Window.Update();
                frameInfo.Frame.ContextHelper.CurrentReportDefinition = report;
                frameInfo.SelectActiveCategory("PrinterLayout");
            }
            else
            {
                IInjectionQueryDataItem query = report.Parent as IInjectionQueryDataItem;

                if (query != null)
                {
                    IEnumerable<IInjection> injections = null;
                    // The typed null injections variable makes the call bind to the
                    // IEnumerable<IInjection> overload rather than the navigation-group one. With
                    // everything else null, an already open query frame keeps its current
                    // selection.
                    frameInfo = OpenQueryFrame(query, injections, null, null, (IDataPresentationLayout)null, transactionContext);
                    frameInfo.ActivateFrame();
                    frameInfo.Window.Update();
                    frameInfo.Frame.ContextHelper.CurrentReportDefinition = report;
                    frameInfo.SelectActiveCategory("PrinterLayout");
                }
            }

            // Reached only when the parent is neither a sequence nor an injection query.
            if (frameInfo == null)
            {
                frameInfo = FindFrameOfItem(report);

                if (frameInfo == null)
                {
                    DataPresentationRibbonForm frame = new DataPresentationRibbonForm();
                    frameInfo = new FrameInfo(frame, report);
                    m_OpenFrames.Add(frameInfo);
                    // A new standalone frame receives the report through
                    // OpenStandaloneReportDefinition, so CurrentReportDefinition is only assigned
                    // in the reuse branch.
                    frame.OpenStandaloneReportDefinition(report, transactionContext);
                    frameInfo.ActivateFrame();
                    frameInfo.Window.Update();
                }
                else
                {
                    frameInfo.ActivateFrame();
                    frameInfo.Window.Update();
                    frameInfo.Frame.ContextHelper.CurrentReportDefinition = report;
                }
            }

            // Applied on every path, even where a branch above already selected PrinterLayout, and
            // followed by making the printer layout the active object.
            frameInfo.SelectActiveCategory("PrinterLayout");
            frameInfo.SelectActiveObject("printerlayout");

            return frameInfo;
        }

        /// <summary>
        /// Opens a frame that is showing electronic report 
        /// </summary>
        /// <param name="electronicReport"></param>
        /// <returns></returns>
        public static FrameInfo OpenElectronicReport(IElectronicReport electronicReport)
        {
            return OpenElectronicReport(electronicReport, null);
        }

        /// <summary>
        /// Opens a frame that is showing electronic report 
        /// </summary>
        /// <param name="electronicReport"></param>
        /// <returns></returns>
        public static FrameInfo OpenElectronicReport(IElectronicReport electronicReport, Transactions.FrameTransactionContext transactionContext)
        {
            // This item is not checked for external changes before the lookup.
            if (electronicReport == null)
                throw new ArgumentNullException("electronicReport");

            // The host order matches the report definition path: sequence frame, then injection
            // query frame, then a standalone frame.
            ISequence sequence = electronicReport.Parent as ISequence;

            FrameInfo frameInfo = null;
            if (sequence != null)
            {
                frameInfo = OpenSequenceFrame(sequence, null, null, null, transactionContext);
                frameInfo.SelectActiveCategory("ElectronicReport");
                frameInfo.Frame.ContextHelper.CurrentElectronicReport = electronicReport;
            }
            else
            {
                IInjectionQueryDataItem query = electronicReport.Parent as IInjectionQueryDataItem;

                if (query != null)
                {
                    IEnumerable<IInjection> injections = null;
                    frameInfo = OpenQueryFrame(query, injections, null, null, (IDataPresentationLayout)null, transactionContext);
                    frameInfo.SelectActiveCategory("ElectronicReport");
                    frameInfo.Frame.ContextHelper.CurrentElectronicReport = electronicReport;
                }
            }

            // Reached only when the parent is neither a sequence nor an injection query.
            if (frameInfo == null)
            {
                frameInfo = FindFrameOfItem(electronicReport);
                if (frameInfo == null)
                {
                    DataPresentationRibbonForm frame = new DataPresentationRibbonForm();
                    frameInfo = new FrameInfo(frame, electronicReport);
                    m_OpenFrames.Add(frameInfo);
                    frame.OpenStandaloneElectronicReport(electronicReport, transactionContext);
                }
                else
                {
                    frameInfo.ActivateFrame();
                    frameInfo.Frame.ContextHelper.CurrentElectronicReport = electronicReport;
                }
            }

            // Runs on every path, so the electronic report object is active regardless of which
            // frame was used.
            frameInfo.SelectActiveCategory("ElectronicReport");
            frameInfo.SelectActiveObject("electronicreport");

            return frameInfo;
        }

        // ============================================
        // Sequence
        //
        public static FrameInfo OpenSequenceFrameWithOverlayChannels(
                                    ISequence sequence,
                                    IInjection injection,
                                    string channel,
                                    IDataPresentationLayout layout,
                                    IEnumerable<string> overlayChannels)
        {
            // Overload with no transaction context. In the full signature the context comes before
            // overlayChannels.
            return OpenSequenceFrameWithOverlayChannels(sequence, injection, channel, layout, null, overlayChannels);
        }

        public static FrameInfo OpenSequenceFrameWithOverlayChannels(
                                    ISequence sequence,
                                    IInjection injection,
                                    string channel,
                                    IDataPresentationLayout layout,
                                    Transactions.FrameTransactionContext transactionContext,
                                    IEnumerable<string> overlayChannels)
        {
            // AGQ 6298/6299
            // Open the given sequence frame with overlayed channels

            if (overlayChannels == null)
                throw new ArgumentNullException("overlayChannels");

            // The sequence frame is opened or reused first. Its chromatogram overlays are then
            // replaced wholesale below, not merged with overlays already shown.
            FrameInfo frameInfo = OpenSequenceFrame (sequence, injection, channel, layout, transactionContext);

            List<OverlayHint<ChromatogramOverlayItem>> overlayItems = new List<OverlayHint<ChromatogramOverlayItem>>();
            // The first hint always keeps the current chromatogram, so the overlay list is never
            // empty. For example, overlayChannels {"A","B"} yields three hints: the current
            // chromatogram, channel A on the given injection and channel B on the given injection.
            overlayItems.Add(new OverlayHint<ChromatogramOverlayItem>(ChromatogramOverlayItem.CurrentChromatogram));

            foreach (string extraChannel in overlayChannels)
            {
                // Each extra channel name is wrapped in a new Channel and pinned to the passed
                // injection using FixedChannelCurrentInjection.
                overlayItems.Add(new OverlayHint<ChromatogramOverlayItem>(
                                            new ChromatogramOverlayItem(
                                                    ChromatogramOverlayItemType.FixedChannelCurrentInjection,
                                                    injection,
                                                    new Channel(extraChannel)
                                                ),
                                             true)
                                        );
            }

            frameInfo.Frame.ContextHelper.CurrentChromatogramOverlays = new ChromatogramOverlayData(overlayItems);

            return frameInfo;
        }

        public static FrameInfo OpenSequenceFrameWithOverlayInjections(
                                    ISequence sequence,
                                    IInjection injection,
                                    string channel,
                                    IDataPresentationLayout layout,
                                    IEnumerable<IInjection> overlayInjections)
        {
            // Overload with no transaction context; the overlay injections again come last.
            return OpenSequenceFrameWithOverlayInjections(sequence, injection, channel, layout, null, overlayInjections);
        }

        public static FrameInfo OpenSequenceFrameWithOverlayInjections(
                                    ISequence sequence,
                                    IInjection injection,
                                    string channel,
                                    IDataPresentationLayout layout,
                                    Transactions.FrameTransactionContext transactionContext,
                                    IEnumerable<IInjection> overlayInjections)
        {
            // AGQ 6298/6299
            // Open the given sequence frame with overlayed injections

            if (overlayInjections == null)
                throw new ArgumentNullException("overlayInjections");

            // Opens or reuses the sequence frame before its overlays are replaced.
            FrameInfo frameInfo = OpenSequenceFrame(sequence, injection, channel, layout, transactionContext);

            List<OverlayHint<ChromatogramOverlayItem>> overlayItems = new List<OverlayHint<ChromatogramOverlayItem>>();
            overlayItems.Add(new OverlayHint<ChromatogramOverlayItem>(ChromatogramOverlayItem.CurrentChromatogram));

            foreach (IInjection extraInjection in overlayInjections)
            {
                // Each extra injection is shown on whichever channel is current: the channel
                // argument is null and the type is CurrentChannelFixedInjection. Two overlay
                // injections therefore give three hints in total, counting the current
                // chromatogram.
                overlayItems.Add(new OverlayHint<ChromatogramOverlayItem>(
                                            new ChromatogramOverlayItem(
                                                    ChromatogramOverlayItemType.CurrentChannelFixedInjection,
                                                    extraInjection,
                                                    null
                                                ),
                                             true)
                                        );
            }

            frameInfo.Frame.ContextHelper.CurrentChromatogramOverlays = new ChromatogramOverlayData(overlayItems);

            return frameInfo;
        }

        public static FrameInfo OpenSequenceFrame(ISequence sequence, IInjection injection, string channel, IDataPresentationLayout layout)
        {
            // A null context lets the full overload choose a default when a new frame is created.
            return OpenSequenceFrame(sequence, injection, channel, layout, null);
        }

        public static FrameInfo OpenSequenceFrame(ISequence sequence, IInjection injection, string channel, IDataPresentationLayout layout,
            Transactions.FrameTransactionContext transactionContext)
        {
            if (sequence == null)
                throw new ArgumentNullException("sequence");

            // The sequence is reloaded if it or any of its direct children changed externally. All
            // of these items are checked, but only the sequence itself is told to Reload.
            bool itemsHaveChanged = new List<IDataItem>(sequence.Children) {sequence }.HaveChangedExternally().Any();

            if (itemsHaveChanged)
                ((IDataItem)sequence).Reload();

            // Is the frame already open?
            FrameInfo frameInfo = FindFrameOfItem(sequence);

            // A new frame is registered before it loads the sequence, so lookups made during
            // loading already find it.
            if (frameInfo == null)
            {
                // Try to open it:
                DataPresentationRibbonForm frame = new DataPresentationRibbonForm();
                frameInfo = new FrameInfo(frame, sequence);
                m_OpenFrames.Add(frameInfo);

                // Default transaction context:
                if (transactionContext == null)
                {
                    // A default context is chosen only for a new frame. An existing context for
                    // this sequence and frame is reused, and a fresh one is created only when
                    // OpenTxContext returns null.
                    transactionContext = Transactions.DataTransactionContext.OpenTxContext(sequence, frame);

                    if (transactionContext == null)
                        transactionContext = Transactions.DataTransactionContext.CreateTxContext(sequence, frame);
                }

                frame.OpenSequence(sequence, injection, channel, layout, transactionContext);
            }
            else
            {
                // For a frame that is already open, the transaction context is ignored and only
                // arguments that are set overwrite the frame's context. A null injection or
                // layout, or a null or empty channel, leaves the current selection unchanged; for
                // example, passing only a non-empty channel on an open frame switches just the
                // channel.
                frameInfo.ActivateFrame();

                if (injection != null)
                    frameInfo.Frame.ContextHelper.CurrentSample = injection;

                if (!string.IsNullOrEmpty(channel))
                    frameInfo.Frame.ContextHelper.CurrentChannelName = channel;

                if (layout != null)
                    frameInfo.Frame.ContextHelper.CurrentDataPresentationLayout = layout;
            }

            return frameInfo;
        }

        // ============================================
        // Query
        //
        public static FrameInfo OpenQueryFrame(IInjectionQueryDataItem query, Transactions.FrameTransactionContext transactionContext)
        {
            // The typed null variable selects the IEnumerable<IInjection> overload; a bare null
            // would be ambiguous with the InjectionNavigationGroup overload.
            IEnumerable<IInjection> injections = null;
            return OpenQueryFrame(query, injections, null, null, (IDataPresentationLayout)null, transactionContext);
        }

        public static FrameInfo OpenQueryFrame(IInjectionQueryDataItem query)
        {
            // The typed null layout picks the (query, IDataPresentationLayout) overload rather
            // than the (query, FrameTransactionContext) one, which a bare null could not choose
            // between.
            IDataPresentationLayout layout = null;
            return OpenQueryFrame(query, layout);
        }

        public static FrameInfo OpenQueryFrame(IInjectionQueryDataItem query, IDataPresentationLayout layout)
        {
            IEnumerable<IInjection> injections = null;
            return OpenQueryFrame(query, injections, null, null, layout);
        }

        public static FrameInfo OpenQueryFrame(IInjectionQueryDataItem query, IEnumerable<IInjection> injections, IInjection injection, string channel, IDataPresentationLayout layout)
        {
            // Five-argument form: no sort/group info and no transaction context.
            return OpenQueryFrame(query, injections, injection, channel, layout, null, null);
        }

        public static FrameInfo OpenQueryFrame(IInjectionQueryDataItem query, IEnumerable<IInjection> injections, IInjection injection, string channel, IDataPresentationLayout layout, SortGroupInfo sortGroupInfo)
        {
            return OpenQueryFrame(query, injections, injection, channel, layout, sortGroupInfo, null);
        }

        public static FrameInfo OpenQueryFrame(
            IInjectionQueryDataItem query,
            IEnumerable<IInjection> injections,
            IInjection injection,
            string channel,
            IDataPresentationLayout layout,
            Transactions.FrameTransactionContext transactionContext)
        {
            // Forwards with no sort/group info.
            return OpenQueryFrame(query, injections, injection, channel, layout, null, transactionContext);
        }

        public static FrameInfo OpenQueryFrame(
            IInjectionQueryDataItem query,
            IEnumerable<IInjection> injections,
            IInjection injection,
            string channel,
            IDataPresentationLayout layout,
            SortGroupInfo sortGroupInfo,
            Transactions.FrameTransactionContext transactionContext)
        {
            if (query == null)
                throw new ArgumentNullException("query");

            // The query is reloaded if it or any of its direct children changed externally.
            bool itemsHaveChanged = new List<IDataItem>(query.Children) {query }.HaveChangedExternally().Any();

            if (itemsHaveChanged)
                ((IDataItem)query).Reload();
            
            // Is the frame already open?
            FrameInfo frameInfo = FindFrameOfItem(query);

            // Only a new frame receives the injection list and the transaction context through
            // OpenQuery. An existing frame gets neither and only has injection, channel and layout
            // overwritten when they are set.
            if (frameInfo == null)
            {
                // Try to open it:
                DataPresentationRibbonForm frame = new DataPresentationRibbonForm();
                frameInfo = new FrameInfo(frame, query);
                m_OpenFrames.Add(frameInfo);
                frame.OpenQuery(query, injections, injection, channel, layout, transactionContext);
            }
            else
            {
                frameInfo.ActivateFrame();

                if (injection != null)
                    frameInfo.Frame.ContextHelper.CurrentSample = injection;

                if (!string.IsNullOrEmpty(channel))
                    frameInfo.Frame.ContextHelper.CurrentChannelName = channel;

                if (layout != null)
                    frameInfo.Frame.ContextHelper.CurrentDataPresentationLayout = layout;
            }

            // Sort/group info is applied to new and existing frames alike; null leaves the frame's
            // current sorting and grouping untouched.
            if(sortGroupInfo != null)
                frameInfo.UpdateSortGroupInfo(sortGroupInfo);

            return frameInfo;
        }


        // ============================================
        // Query with grouping
        //
        public static FrameInfo OpenQueryFrame(IInjectionQueryDataItem query, InjectionNavigationGroup injections, IInjection injection, string channel, IDataPresentationLayout layout)
        {
            // Forwards with no transaction context.
            return OpenQueryFrame(query, injections, injection, channel, layout, null);
        }

        public static FrameInfo OpenQueryFrame(
            IInjectionQueryDataItem query,
            InjectionNavigationGroup injections,
            IInjection injection,
            string channel,
            IDataPresentationLayout layout,
            Transactions.FrameTransactionContext transactionContext)
        {
            // Same open-or-activate flow as the list-based overload, except that the injections
            // arrive as a navigation group and there is no sort/group step.
            if (query == null)
                throw new ArgumentNullException("query");

            bool itemsHaveChanged = new List<IDataItem>(query.Children) {query }.HaveChangedExternally().Any();

            if (itemsHaveChanged)
                ((IDataItem)query).Reload();

            // Is the frame already open?
            FrameInfo frameInfo = FindFrameOfItem(query);

            if (frameInfo == null)
            {
                // Try to open it:
                DataPresentationRibbonForm frame = new DataPresentationRibbonForm();
                frameInfo = new FrameInfo(frame, query);
                m_OpenFrames.Add(frameInfo);
                frame.OpenQuery(query, injections, injection, channel, layout, transactionContext);
            }
            else
            {
                frameInfo.ActivateFrame();

                if (injection != null)
                    frameInfo.Frame.ContextHelper.CurrentSample = injection;

                if (!string.IsNullOrEmpty(channel))
                    frameInfo.Frame.ContextHelper.CurrentChannelName = channel;

                if (layout != null)
                    frameInfo.Frame.ContextHelper.CurrentDataPresentationLayout = layout;
            }

            return frameInfo;
        }

        // ============================================
        // Workflow
        //
        public static FrameInfo OpenWorkflowFrame(ISequenceDefinition workflow, IDataItem item)
        {
            if (workflow == null)
                throw new ArgumentNullException("workflow");

            if (item == null)
                throw new ArgumentNullException("item");

            // The workflow is reloaded if it or any of its direct children changed externally.
            bool itemsHaveChanged = new List<IDataItem>(workflow.Children) {workflow }.HaveChangedExternally().Any();

            if (itemsHaveChanged)
                ((IDataItem)workflow).Reload();
            
            // Is the frame already open?
            FrameInfo frameInfo = FindFrameOfItem(item);

            if (frameInfo == null)
            {
                // Try to open it:
                DataPresentationRibbonForm frame = new DataPresentationRibbonForm();
                frameInfo = new FrameInfo(frame, item);
                m_OpenFrames.Add(frameInfo);
                // Only a new frame loads the workflow. An existing frame is just activated, and
                // OpenWorkflow is not called again.
                frame.OpenWorkflow(workflow, item);
            }
            else
                frameInfo.ActivateFrame();

            return frameInfo;
        }

        public static FrameInfo UpdateQueryFrameInjections(IInjectionQueryDataItem query, IEnumerable<IInjection> injections)
        {
            if (query == null)
                throw new ArgumentNullException("query");

            if (query == null)
                throw new ArgumentNullException("injections");

            // Only an already open query frame is touched. This method never creates a frame and
            // returns null when the query has none.
            FrameInfo frameInfo = FindFrameOfItem(query);

            if (frameInfo != null)
            {
                // The injections are copied into a new list before being set as the frame's
                // current sample list, so later changes to the caller's collection do not reach
                // the frame.
                var injList = new List<IInjection>(injections);
                frameInfo.Frame.ContextHelper.CurrentSampleList = injList;
            }

            return frameInfo;
        }

        /// <summary>
        /// Returns all open DataPresentationFrames.
        /// </summary>
        public static IEnumerable<FrameInfo> OpenFrames
        {
            get
            {
                // Returns the live registry typed as IEnumerable, so callers see frames that are
                // added or removed later. CloseAllOpenFrames relies on this to tell whether a
                // frame really closed.
                return m_OpenFrames;
            }
        }

        /// <summary>
        /// Dispatch takes the first match by runtime type. The item itself is tried as a sequence,
        /// query, instrument method, processing method, spectral library, report definition and
        /// electronic report. Its parent is then tried as a sequence, injection query or workflow
        /// definition. An item that matches none of these returns null rather than throwing.
        /// </summary>
        public static FrameInfo OpenFrame(IDataItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            //
            // Sequence:
            //
            ISequence sequence = item as ISequence;
            // Opens the sequence frame with no injection, channel or layout change.
            if (sequence != null)
            {
                return OpenSequenceFrame(sequence, null, null, null);
            }

            //
            // Query:
            //
            IInjectionQueryDataItem query = item as IInjectionQueryDataItem;
            if (query != null)
            {
                return OpenQueryFrame(query);
            }

            //
            // Instrument method:
            //
            IInstrumentMethod method = item as IInstrumentMethod;
            if (method != null)
            {
                return OpenInstrumentMethodFrame(method);
            }

            //
            // Processing method:
            //
            IProcessingMethod procMethod = item as IProcessingMethod;
            if (procMethod != null)
            {
                return OpenProcessingMethod(procMethod);
            }

            ISpectraLibrary library = item as ISpectraLibrary;
            if(library != null)
            {
                return OpenSpectralLibrary(library);
            }

            IReportDefinition report = item as IReportDefinition;
            if(report != null)
            {
                return OpenReportDefinition(report);
            }

            IElectronicReport electronicReport = item as IElectronicReport;
            if (electronicReport != null)
            {
                return OpenElectronicReport(electronicReport);
            }

            // Children of a sequence open the sequence frame. An injection becomes the current
            // sample and a layout becomes the current layout; any other child only opens or
            // activates the frame.
            sequence = item.Parent as ISequence;
            if (sequence != null)
            {
                IInjection injection = item as IInjection;
                if (injection != null)
                {
                    return OpenSequenceFrame(sequence, injection, null, null);
                }

                IDataPresentationLayout layout = item as IDataPresentationLayout;
                if (layout != null)
                {
                    return OpenSequenceFrame(sequence, null, null, layout);
                }

                return OpenSequenceFrame(sequence, null, null, null);
            }

            // Children of an injection query open the query frame, using the child as the layout
            // when it is one.
            query = item.Parent as IInjectionQueryDataItem;
            if (query != null)
            {
                IDataPresentationLayout layout = item as IDataPresentationLayout;
                if (layout != null)
                {
                    return OpenQueryFrame(query, layout);
                }

                report = item as IReportDefinition;
                if (report != null)
                {
                    return OpenReportDefinition(report);
                }

                return OpenQueryFrame(query);
            }

            //
            // Workflow:
            //
            ISequenceDefinition workflow = item.Parent as ISequenceDefinition;
            // Items whose parent is a workflow definition get a frame keyed on the item itself.
            if (workflow != null)
            {
                return OpenWorkflowFrame(workflow, item);
            }

            return null;
        }

        /// <summary>
        /// Removes the registry entry without touching the window. List.Remove drops only the first
        /// equal entry and does nothing if the entry is absent.
        /// </summary>
        internal static void RemoveFrameInfo(FrameInfo frameInfo)
        {
            m_OpenFrames.Remove(frameInfo);
        }

        internal static bool ContainsFrameInfo(FrameInfo frameInfo)
        {
            // Registration is checked using FrameInfo equality against the live registry.
            return m_OpenFrames.Contains(frameInfo);
        }

        public static bool CloseAllOpenFrames()
        {
            // Uses CloseReason.None as the reason.
            return CloseAllOpenFrames(CloseReason.None);
        }

        public static bool CloseAllOpenFrames(CloseReason closeReason)
        {
            try
            {
                // Iterates over a ToList snapshot, so the registry can shrink while frames close
                // without breaking the loop. Each frame is activated before its Close call.
                foreach (FrameInfo info in m_OpenFrames.ToList())
                {
                    // Close frame or ask to close
                    info.ActivateFrame();
                    info.Frame.Close(closeReason);

                    // User refused to close (at least one frame is still open):
                    if (OpenFrames.Contains(info))
                        return false;
                }
            }
            catch (InvalidOperationException)
            {
            }

            // Reached when every frame left the registry, or when an InvalidOperationException was
            // caught from the loop.
            return true;
        }

        /// <summary>
        /// Check in the given frame corresponding window have completely fine loaded.
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        public static bool IsFrameLoaded(Form frame)
        {
            // Null, or any Form that is not a DataPresentationRibbonForm, gives false; otherwise
            // the form's own IsLoaded flag decides.
            DataPresentationRibbonForm ribbonForm = frame as DataPresentationRibbonForm;

            return ribbonForm != null && ribbonForm.IsLoaded;
        }
    }
}
