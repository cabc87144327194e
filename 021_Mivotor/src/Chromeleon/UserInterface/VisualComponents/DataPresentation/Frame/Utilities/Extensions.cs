/*
 * Holds helpers for the data presentation frame, mainly a dialog-driven flow that extracts an MS
 * channel from the current injection. CreateMsChannel resolves extraction settings, smoothing and
 * mass precision, then shows ExtractMSChannel. On OK it builds a Channel and records it in the
 * context's chromatogram overlays and signal extraction parameters. When a permanent channel is
 * requested, it persists the signal for the current injection or for every injection of the
 * current sequence. CreatePermanentMSChannel gathers per-injection failures into a shared
 * exception list, which CreateMsChannel turns into either a warning box or a rethrow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;

using Mivotor.Chromeleon.CommonControls;
using Mivotor.Chromeleon.CommonControls.ExtractChannel;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.ContextData;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

using log4net;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Utilities
{
    public static class Extensions
    {

        #region Public Methods

        /// <summary>
        /// Calls Hide on each child control; the controls themselves stay in the collection.
        /// </summary>
        public static void Hide(this Control.ControlCollection collection)
        {
            foreach (Control control in collection)
                control.Hide();
        }

        /// <summary>
        /// Returns false without a dialog when the context, its current sample or that sample's
        /// first MS raw item is missing, and also when the dialog ends with anything but OK. After
        /// OK it returns true, even if some injections could not be persisted because they were
        /// running.
        /// </summary>
        public static bool CreateMsChannel(IWin32Window ownerWindow, DataPresentationContextHelper contextHelper,
            bool isPermanent, bool showMakePermanentOption, IMSSignalExtractionParameters msSignalExtractionParameters, ISmoothingParameters smoothingParameters = null,
            string extractChannelDialogName = null, string defaultChannelName = null, bool creatingFromTempChannel = false)
        {
            if (contextHelper == null)
                return false;

            IInjection sourceInjection = contextHelper.CurrentSample;
            ISequence sourceSequence = contextHelper.CurrentSequence;

            if (sourceInjection == null)
                return false;

            IMSRawItem msRawItem = sourceInjection.MSRawItems.FirstOrDefault();
            if (msRawItem == null)
                return false;

            // A null argument falls back to base peak extraction.
            IMSSignalExtractionParameters extractionParameters =
                msSignalExtractionParameters ?? new MSSignalExtractionParameters(MSTraceType.BasePeak);

            ISmoothingParameters smoothParameters = smoothingParameters;
            // Smoothing comes from the caller, else from the injection's processing method, else a
            // 3-point Savitzky-Golay default.
            if (smoothingParameters == null)
            {
                smoothParameters = TryGetSmoothingParametersFromProcessingMethod(sourceInjection);
                if (smoothParameters == null)
                {
                    smoothParameters = new SmoothingParameters(SmoothingAlgorithm.SavitzkyGolay, 3);
                }
            }

            int massPrecision = GetMassPrecision(sourceInjection);

            // The using block disposes the dialog on every path, including the rethrow further
            // down.
            using (ExtractMSChannel extractMsChannel =
                new ExtractMSChannel(extractionParameters, smoothParameters, massPrecision, isPermanent, showMakePermanentOption))
            {
                extractMsChannel.Injection = sourceInjection;
                // When a temporary channel is being made permanent, the extraction settings are
                // shown but cannot be edited.
                extractMsChannel.ExtractionParametersReadOnly = creatingFromTempChannel;
                if (!string.IsNullOrEmpty(extractChannelDialogName))
                    extractMsChannel.Text = extractChannelDialogName;
                if (!string.IsNullOrEmpty(defaultChannelName))
                    extractMsChannel.ChannelName = defaultChannelName;
                if (sourceSequence != null)
                {
                    // Initialize channel name validation
                    extractMsChannel.ChannelNameValidator.InjectionList = sourceSequence.Injections;
                    extractMsChannel.ChannelNameValidator.CheckAllInjections = true;
                    extractMsChannel.ChannelNameValidator.CheckForRunningInjection = false;
                }
                extractMsChannel.HelpId = HelpTopicId.WorkingWithChromatograms_ExtractChannelDialogBox;
                if (extractMsChannel.ShowDialog(ownerWindow) == DialogResult.OK)
                {
                    // Extract data for all injections
                    string newChannelName = extractMsChannel.ChannelName;
                    SignalExtractionParameters signalExtractionParams = new SignalExtractionParameters(
                        extractMsChannel.MSSignalExtractionParameters);
                    signalExtractionParams.SmoothingParameters = extractMsChannel.SmoothingParameters;
                    bool createPermanentChannel = extractMsChannel.IsPermanentChannel;
                    IChannel createdChannel = new Channel(newChannelName, signalExtractionParams);

                    List<Exception> exceptions = new List<Exception>();
                    // The context is updated before any persistence is tried, so the new overlay
                    // and its parameters remain in the context even if persisting fails for some
                    // or all injections.
                    UpdateContextChromatogramOverlays(createdChannel, contextHelper);
                    UpdateContextSignalExtractionParameters(createdChannel, contextHelper);

                    if (createPermanentChannel)
                    {
                        if (sourceSequence != null)
                        {
                            // The loop goes on after a failure because CreatePermanentMSChannel
                            // records errors instead of throwing. The reported index is the
                            // zero-based IndexOf position plus one, so the third injection is
                            // reported as 3.
                            foreach (IInjection inj in sourceSequence.Injections)
                            {
                                // We need to supply the injection index for the sequence case to show the index in the task logs message
                                int injectionIndex = sourceSequence.Injections.IndexOf(inj) + 1;
                                CreatePermanentMSChannel(inj, injectionIndex, createdChannel, creatingFromTempChannel, exceptions);
                            }
                        }
                        else
                            CreatePermanentMSChannel(sourceInjection, null, createdChannel, creatingFromTempChannel, exceptions);
                    }

                    // A warning with the first message is shown only when every collected error is
                    // a running-injection error, and the method still returns true. Any other
                    // error in the list causes the first collected exception, whatever its kind,
                    // to be rethrown.
                    if (exceptions.Any())
                    {
                        var injRunningErrors = exceptions.OfType<InjectionRunningException>().ToList();
                        // All exceptions encountered are due to injections already running 
                        if (injRunningErrors.Count > 0 && injRunningErrors.Count == exceptions.Count)
                        {
                            var runningErrorMsg = injRunningErrors.FirstOrDefault();
                            MessageBox.Show(ownerWindow, runningErrorMsg.Message,
                                Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else
                        {
                            throw exceptions.FirstOrDefault();
                        }

                    }

                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Follows the path injection, processing method, MS settings, smoothing, point count, and
        /// returns null at the first missing link so the caller can use its default. The point
        /// count is cast to int, so 7.0 becomes 7.
        /// </summary>
        private static Chromeleon.RawData.ISmoothingParameters TryGetSmoothingParametersFromProcessingMethod(IInjection injection)
        {
            if (injection == null)
                return null;

            IProcessingMethod pm = injection.TryGetProcessingMethod();
            if (pm == null)
                return null;

            IMsSettings msSettings = pm.MsSettings;
            if (msSettings == null)
                return null;

            IMsSmoothing smoothing = msSettings.Smoothing;
            if (smoothing == null)
                return null;

            INumericValue smoothingPointCount = smoothing.NumberOfPoints;
            if (!smoothingPointCount.Value.HasValue)
                return null;

            return new SmoothingParameters(smoothing.UsedAlgorithm, (int)smoothingPointCount.Value.Value);
        }

        /// <summary>
        /// Persists the channel's signal for one injection and does not let exceptions escape. Any
        /// failure, including a running injection, is logged and added to exceptions with a message
        /// built from the channel name, the optional one-based index and the original error text. A
        /// null signal from TryGetSignal is skipped without an error.
        /// </summary>
        private static void CreatePermanentMSChannel(IInjection injection, int? injectionIndex, IChannel channel, bool creatingFromTempChannel, IList<Exception> exceptions)
        {
            try
            {
                if (InjectionIsRunning(injection))
                {
                    throw new InjectionRunningException(Resources.ErrorInjectionRunning);
                }
                ISignal createdSignal = injection.TryGetSignal(channel);
                createdSignal?.MakePersistent();
            }
            catch (Exception e)
            {
                string errorMessage;
                if (injectionIndex != null)
                {
                    errorMessage = creatingFromTempChannel ? string.Format(Resources.CantMakePersistentForInjection, channel.ChannelName, injectionIndex, e.Message) : string.Format(Resources.CantExtractChannelForCurrentInjection, channel.ChannelName, injectionIndex, e.Message);
                }
                else
                {
                    errorMessage = creatingFromTempChannel ? string.Format(Resources.CantMakePersistentForCurrentInjection, channel.ChannelName, e.Message) : string.Format(Resources.CantExtractChannelForCurrentInjection, channel.ChannelName, e.Message);
                }
                // A running-injection failure is rewrapped as an InjectionRunningException with
                // the formatted message, so CreateMsChannel can pick it out with OfType. Other
                // failures keep the original exception as the inner exception.
                if (e is InjectionRunningException)
                {
                    s_Log.Error(errorMessage);
                    exceptions.Add(new InjectionRunningException(errorMessage));
                }
                else
                {
                    s_Log.Error(errorMessage);
                    exceptions.Add(new Exception(errorMessage, e));
                }
            }
        }

        /// <summary>
        /// Builds a new ChromatogramOverlayData from the existing items that have an overlay item,
        /// plus one fixed-channel overlay for the current chromatogram's injection. The new object
        /// is assigned to the context; the old instance is not changed.
        /// </summary>
        private static void UpdateContextChromatogramOverlays(IChannel channel, DataPresentationContextHelper contextHelper)
        {
            ChromatogramOverlayData existingOverlays = contextHelper.CurrentChromatogramOverlays;
            List<OverlayHint<ChromatogramOverlayItem>> overlayItems =
                new List<OverlayHint<ChromatogramOverlayItem>>();

            OverlayHint<ChromatogramOverlayItem> newOverlay =
                new OverlayHint<ChromatogramOverlayItem>(
                    new ChromatogramOverlayItem(ChromatogramOverlayItemType.FixedChannelCurrentInjection,
                        contextHelper.CurrentChromatogram.Injection, channel));

            if (existingOverlays != null)
            {
                overlayItems.AddRange(
                    existingOverlays.Items.Where(item => item.OverlayItem != null)
                );
            }
            overlayItems.Add(newOverlay);

            contextHelper.CurrentChromatogramOverlays = new ChromatogramOverlayData(overlayItems);

        }

        /// <summary>
        /// Starts from an empty SignalExtractionParametersData when the context has none and stores
        /// the channel under its name. The returned data is written back to the context, because
        /// that result is what the context keeps.
        /// </summary>
        private static void UpdateContextSignalExtractionParameters(IChannel channel, DataPresentationContextHelper contextHelper)
        {
            SignalExtractionParametersData signalExtractionParametersData =
                contextHelper.CurrentSignalExtractionParameters ?? new SignalExtractionParametersData();
            SignalExtractionParametersData signalExtractionParameters =
                signalExtractionParametersData.AddOrSetSignalExtractionParameters(channel.ChannelName, channel);

            contextHelper.CurrentSignalExtractionParameters = signalExtractionParameters;
        }

        /// <summary>
        /// A null injection counts as not running. The status value, a double, is compared with the
        /// Running member of InjectionStatus cast to double.
        /// </summary>
        private static bool InjectionIsRunning(IInjection injection)
        {
            if (injection == null)
                return false;

            // A running injection is still being written.
            return injection.Status.Value == (double)InjectionStatus.Running;
        }

        /// <summary>
        /// Precision comes from the processing method if there is one, else from the first auto
        /// filter in the first MS raw item's file header, else the factory default. The guards in
        /// the second branch keep a missing header or an empty filter list on the default.
        /// </summary>
        private static int GetMassPrecision(IInjection injection)
        {
            int massPrecision = MsFactorySettings.Default.MassPrecision;
            IProcessingMethod processingMethod = injection.TryGetProcessingMethod();
            if (processingMethod != null)
            {
                massPrecision = processingMethod.GetMassPrecision();
            }
            else if (injection.MSRawItems != null && injection.MSRawItems.Count > 0 && injection.MSRawItems[0].FileHeader != null
                     && injection.MSRawItems[0].FileHeader.AutoFilters != null && injection.MSRawItems[0].FileHeader.AutoFilters.Count > 0)
            {
                massPrecision = injection.MSRawItems[0].FileHeader.AutoFilters[0].GetMassPrecision();
            }

            return massPrecision;
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Marks failures caused by a running injection so the caller can separate them from all
        /// other failures.
        /// </summary>
        class InjectionRunningException : Exception
        {
            #region Constructors
            public InjectionRunningException(string errorMessage) : base(errorMessage)
            {
            }
            #endregion
        }

        #endregion

        #region Instance Data
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(Extensions));
        #endregion
    }
}
