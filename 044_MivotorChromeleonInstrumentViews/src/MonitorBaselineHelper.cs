/*
 * Tracks, for each registered instrument, what should happen to its monitor-baseline data when the
 * instrument stops, and performs that save into a sequence. A view registers an instrument with
 * InstrumentSavingDataListAdd, which also subscribes to its PropertyChanged.
 * InstrumentSavingDataListSetInjection then records the stop option and the current injection.
 * When RunState turns to Stop, OnInstrumentPropertyChanged calls SaveInjection. That method finds
 * a destination from the preferences or an object picker, checks locks and privileges, and hands
 * the copy to SaveSequence, which runs it asynchronously and reports the outcome through
 * DataSaved. All state lives in one static dictionary, and every change to it is announced to
 * views through OnUpdateView.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Transactions;
using System.Windows.Forms;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols;
using Mivotor.Chromeleon.Common.Symbols.Xml;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Chromeleon.Instruments.Client;
using Mivotor.Chromeleon.InstrumentViews.Properties;
using Mivotor.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Mivotor.Common.Controls;
using Mivotor.Common.Utilities;
using Syncfusion.Windows.Forms;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Static helper, so both fields below are shared by every view and every instrument in the
    /// process.
    /// </summary>
    internal static class MonitorBaselineHelper
    {
        /// <summary>
        /// Holds one entry per registered instrument, from InstrumentSavingDataListAdd until
        /// InstrumentSavingDataListRemove. The PropertyChanged handler is attached only when an
        /// entry is first created, so there is one subscription per entry.
        /// </summary>
        private static readonly Dictionary<IInstrument, InstrumentSavingData> s_InstrumentSavingDataList = new Dictionary<IInstrument, InstrumentSavingData>();
        /// <summary>
        /// Subscribers of DataSaved. The event is raised from the asynchronous save task in
        /// SaveSequence rather than from the thread that started the save.
        /// </summary>
        private static readonly DataEventManager<DataSavedEventArg> s_DataSaved = new DataEventManager<DataSavedEventArg>();
        /// <summary>
        /// Views subscribe here to refresh an instrument's display whenever its saving flag, its
        /// message or its registration changes.
        /// </summary>
        public static event Action<IInstrument> OnUpdateView;

        /// <summary>
        /// Per-instrument saving state: the chosen stop option, the injection captured for saving,
        /// the busy flag, and one pending message (text, importance, buttons) together with the
        /// message-bar guid it is currently shown under.
        /// </summary>
        public class InstrumentSavingData
        {
            /// <summary>
            /// Starts from the preference default read at construction and is replaced only by
            /// SetStopParameters.
            /// </summary>
            private MonitorBaselinePreferences.StopSetting m_StopOption;
            private bool m_IsSavingData;
            private readonly Control m_ControlOwner;
            private readonly MultiMessageBarController m_MessageBarController;
            /// <summary>
            /// Stays null until SetStopParameters succeeds; callers treat a null injection as
            /// nothing to save and drop the instrument.
            /// </summary>
            private IInjection m_Injection;
            /// <summary>
            /// Guid.Empty means the message is not on the message bar; the text fields may still
            /// hold a message waiting to be shown again.
            /// </summary>
            private Guid m_MessageGuid;
            private string m_MessageText;
            private MessageImportance m_MessageImportance;
            private MessageBoxButtons m_MessageButtons;

            /// <summary>
            /// Create a new instance of the <see cref="InstrumentSavingData"/> class.
            /// </summary>
            public InstrumentSavingData(Control controlOwner, MultiMessageBarController messageBarController)
            {
                m_ControlOwner = controlOwner;
                m_MessageBarController = messageBarController;
                // Uses the static preference default, not a per-instrument value, until a stop
                // option is set explicitly.
                m_StopOption = MonitorBaselinePreferences.StopOption;
                // Starts with empty text, which GetIsSavingData treats as no pending message.
                MessageClear();
            }

            /// <summary>
            /// Clear the message.
            /// </summary>
            public void MessageClear()
            {
                // An empty guid with empty text means nothing is shown and nothing is pending.
                MessageSet(Guid.Empty, string.Empty, MessageImportance.Information, MessageBoxButtons.OK);
            }

            /// <summary>
            /// Hide the message.
            /// </summary>
            public void MessageHide()
            {
                // Only forgets the bar guid and keeps text, importance and buttons, so
                // InstrumentSavingDataListShowMessages can add the same message again. The bar
                // entry itself must be cleared by the caller first, as
                // InstrumentSavingDataListHideMessages does.
                m_MessageGuid = Guid.Empty;
            }

            /// <summary>
            /// Show the message.
            /// </summary>
            /// <param name="messageGuid"></param>
            public void MessageShow(Guid messageGuid)
            {
                // Stores the guid returned by MessageBarController.AddMessage, which is needed
                // later to clear that exact bar entry.
                m_MessageGuid = messageGuid;
            }

            /// <summary>
            /// Set the message.
            /// </summary>
            /// <param name="messageGuid"></param>
            /// <param name="messageText"></param>
            /// <param name="messageImportance"></param>
            /// <param name="messageButtons"></param>
            public void MessageSet(Guid messageGuid, string messageText, MessageImportance messageImportance, MessageBoxButtons messageButtons)
            {
                m_MessageGuid = messageGuid;
                m_MessageText = messageText;
                m_MessageImportance = messageImportance;
                m_MessageButtons = messageButtons;
            }

            /// <summary>
            /// Set the stop parameters.
            /// </summary>
            /// <param name="instrument"></param>
            /// <param name="stopOption"></param>
            public void SetStopParameters(IInstrument instrument, MonitorBaselinePreferences.StopSetting stopOption)
            {
                // The stop option is assigned before the injection lookup. If GetInjection throws,
                // the new option is kept while m_Injection keeps its previous value.
                m_StopOption = stopOption;
                // Throws InvalidOperationException when the instrument has no current injection or
                // the item is not an IInjection.
                m_Injection = GetInjection(instrument);
            }

            /// <summary>
            /// Returns true when the data is in the process of being saved.
            /// </summary>
            public bool IsSavingData
            {
                // Set to true by SaveInjection before a save starts. It is reset on cancel or
                // failure, or by the asynchronous task's finally block once the copy ends.
                [DebuggerStepThrough]
                get
                {
                    return m_IsSavingData;
                }

                set
                {
                    m_IsSavingData = value;
                }
            }

            /// <summary>
            /// Gets the stop option.
            /// </summary>
            public MonitorBaselinePreferences.StopSetting StopOption
            {
                [DebuggerStepThrough]
                get { return m_StopOption; }
            }

            /// <summary>
            /// Gets the injection;
            /// </summary>
            public IInjection Injection
            {
                [DebuggerStepThrough]
                get { return m_Injection; }
            }

            /// <summary>
            /// Gets the control owner.
            /// </summary>
            public Control ControlOwner
            {
                [DebuggerStepThrough]
                get { return m_ControlOwner; }
            }

            /// <summary>
            /// Gets the message bar controller.
            /// </summary>
            public MultiMessageBarController MessageBarController
            {
                [DebuggerStepThrough]
                get { return m_MessageBarController; }
            }

            /// <summary>
            /// Gets the message guid.
            /// </summary>
            public Guid MessageGuid
            {
                [DebuggerStepThrough]
                get { return m_MessageGuid; }
            }

            /// <summary>
            /// Gets the message text.
            /// </summary>
            public string MessageText
            {
                [DebuggerStepThrough]
                get { return m_MessageText; }
            }

            /// <summary>
            /// Gets the message importance.
            /// </summary>
            public MessageImportance MessageImportance
            {
                [DebuggerStepThrough]
                get { return m_MessageImportance; }
            }

            /// <summary>
            /// Gets the message buttons.
            /// </summary>
            public MessageBoxButtons MessageButtons
            {
                [DebuggerStepThrough]
                get { return m_MessageButtons; }
            }
        }

        /// <summary>
        /// Outcome of one save attempt, passed to DataSaved subscribers. A null Exception means the
        /// copy finished. Sequence is the existing target sequence, or the source sequence when a
        /// new copy was created; in that second case IsNewSequence is true.
        /// </summary>
        public class DataSavedEventArg
        {
            private readonly IInstrument m_Instrument;
            private readonly ISequence m_Sequence;
            private readonly bool m_IsNewSequence;
            /// <summary>
            /// True only for InvalidOperationException, MissingPrivilegeException and
            /// TransactionAbortedException caught inside the save task.
            /// </summary>
            private readonly bool m_CanRetry;
            private readonly Exception m_Exception;

            /// <summary>
            /// Create a new instance of the <see cref="DataSavedEventArg"/> class.
            /// </summary>
            /// <param name="instrument"></param>
            /// <param name="sequence"></param>
            /// <param name="isNewSequence"></param>
            /// <param name="canRetry"></param>
            /// <param name="exception"></param>
            public DataSavedEventArg(IInstrument instrument, ISequence sequence, bool isNewSequence, bool canRetry, Exception exception)
            {
                m_Instrument = instrument;
                m_Sequence = sequence;
                m_IsNewSequence = isNewSequence;
                m_CanRetry = canRetry;
                m_Exception = exception;
            }

            /// <summary>
            /// Gets the instrument.
            /// </summary>
            public IInstrument Instrument
            {
                [DebuggerStepThrough]
                get { return m_Instrument; }
            }

            /// <summary>
            /// Gets the sequence.
            /// </summary>
            public ISequence Sequence
            {
                [DebuggerStepThrough]
                get { return m_Sequence; }
            }

            /// <summary>
            /// Gets a value indicating if the sequence is new.
            /// </summary>
            public bool IsNewSequence
            {
                [DebuggerStepThrough]
                get { return m_IsNewSequence; }
            }

            /// <summary>
            /// Gets a value indicating if the operation can be retried.
            /// </summary>
            public bool CanRetry
            {
                [DebuggerStepThrough]
                get { return m_CanRetry; }
            }

            /// <summary>
            /// Gets the occured exception.
            /// </summary>
            public Exception Exception
            {
                [DebuggerStepThrough]
                get { return m_Exception; }
            }
        }

        /// <summary>
        /// Gets the escaped Uri.
        /// </summary>
        /// <param name="uri">Uri to escape</param>
        /// <returns>Escaped Uri</returns>
        /// <remarks>This method fixes a problem getting a Uri that has a fragment.
        /// The fragment may contains reserved characters that should not be escaped.</remarks>
        public static Uri GetEscapedUri(Uri uri)
        {
            if (uri == null)
            {
                throw new ArgumentNullException("uri");
            }

            // Round-trips through the string form so both overloads rebuild the URI the same way.
            Uri escapedUri = GetEscapedUri(uri.ToString());
            return escapedUri;
        }

        /// <summary>
        /// Gets the escaped Uri.
        /// </summary>
        /// <param name="uriString">Uri with escaped characters</param>
        /// <returns>Escaped Uri</returns>
        /// <remarks>This method fixes a problem getting a Uri that has a fragment.
        /// The fragment may contains reserved characters that should not be escaped.</remarks>
        public static Uri GetEscapedUri(string uriString)
        {
            // Whitespace-only input is rejected too, with the same ArgumentNullException.
            if (string.IsNullOrWhiteSpace(uriString))
            {
                throw new ArgumentNullException("uriString");
            }

            string escapedUriString = GetEscapedUriString(uriString);
            // Throws UriFormatException if the rebuilt string is not a valid absolute URI.
            Uri uri = new Uri(escapedUriString);
            return uri;
        }

        /// <summary>
        /// Get the escaped Uri string.
        /// </summary>
        /// <param name="uriString"></param>
        /// <returns></returns>
        private static string GetEscapedUriString(string uriString)
        {
            if (string.IsNullOrWhiteSpace(uriString))
            {
                return string.Empty;
            }

            // Unescaping the whole string first means an escaped '#' becomes a real '#'. That '#'
            // is then parsed as the start of a Fragment, so it must be put back below.
            string unescapedText = Uri.UnescapeDataString(uriString);
            // Throws if the unescaped text does not parse as an absolute URI.
            Uri unescapedUri = new Uri(unescapedText);
            // Rebuilds the URI with the chrom scheme and the original host. The fragment is
            // appended back onto the local path so the text after '#' becomes part of the path
            // instead of a fragment. Query, port and user info are not copied.
            UriBuilder uriBuilder = new UriBuilder()
            {
                Scheme = "chrom",
                Host = unescapedUri.Host,
                Path = Uri.UnescapeDataString(unescapedUri.LocalPath + unescapedUri.Fragment)
            };
            string result = uriBuilder.ToString();
            return result;
        }

        /// <summary>
        /// Returns false with folder null when the instrument is null, its online symbol table has
        /// no System.HomeDirectory value, or that value is not an absolute URI. The value is read
        /// with NoResolve, so it is used as stored.
        /// </summary>
        public static bool TryGetInstrumentFolder(IInstrument instrument, out Uri folder)
        {
            bool result = false;

            folder = null;
            IValue value;
            Uri folderUri;
            if (instrument != null
                && instrument.SymbolTable.TryGetOnlineSymbolValue("System.HomeDirectory", ResolvePathOptions.NoResolve, out value)
                && Uri.TryCreate(value.BindingValue, UriKind.Absolute, out folderUri))
            {
                folder = folderUri;
                result = true;
            }

            return result;
        }

        /// <summary>
        /// If sequenceFileName parses as an absolute URI, the dialog opens there with that item's
        /// name preselected. Otherwise it opens at the instrument's home directory with no name. If
        /// neither yields a URI, the private overload throws ArgumentNullException.
        /// </summary>
        public static IObjectPickerDialog CreateSelectSequenceDialog(IInstrument instrument, string sequenceFileName)
        {
            Uri folderUri = null;
            bool selectedUriIsFile = false;
            if (!string.IsNullOrEmpty(sequenceFileName))
            {
                // TryCreate leaves folderUri null on failure, which triggers the home-directory
                // fallback below.
                selectedUriIsFile = Uri.TryCreate(sequenceFileName, UriKind.Absolute, out folderUri);
            }

            if (folderUri == null && instrument != null)
            {
                TryGetInstrumentFolder(instrument, out folderUri);
            }

            return CreateSelectSequenceDialog(folderUri, selectedUriIsFile, string.Empty);
        }

        /// <summary>
        /// Builds a single-select picker in location mode, filtered to sequences. Overwrite
        /// prompting is off because an existing sequence is a valid target: SaveSequence appends
        /// the injection to it. The check-option text labels a checkbox whose state the private
        /// SelectSequence reads back as the save-to-preferences flag.
        /// </summary>
        private static IObjectPickerDialog CreateSelectSequenceDialog(Uri initialUri, bool displaySequenceName, string checkOptionText)
        {
            if (initialUri == null)
            {
                throw new ArgumentNullException("initialUri");
            }

            // A '#' in a folder or sequence name would otherwise be read as a fragment and cut the
            // path short.
            if (!string.IsNullOrEmpty(initialUri.Fragment))
            {
                initialUri = GetEscapedUri(initialUri);
            }

            IObjectPickerDialog dialog = new ObjectPickerDialog();
            dialog.AddFilter(ItemTypeId.Sequence);
            dialog.InitialUrl = initialUri;
            if (displaySequenceName)
            {
                // ItemName gives the last item of the URI, used as the preset sequence name.
                dialog.InitialName = initialUri.ItemName();
            }
            else
            {
                dialog.InitialName = string.Empty;
            }

            dialog.Title = Resources.SaveSequenceAs;
            dialog.PickButtonText = Resources.OK;
            dialog.DefaultView = ObjectPickerView.List;
            dialog.MultiSelect = false;
            dialog.PickMode = PickMode.PickLocation;
            dialog.OverwritePrompt = false;
            dialog.PickCheckOption = false;
            dialog.PickCheckOptionText = checkOptionText;
            return dialog;
        }

        public static bool SelectSequence(IWin32Window owner, IInstrument instrument, string sequenceFileName, out Uri selectedUri)
        {
            bool result = false;
            selectedUri = null;
            using (IObjectPickerDialog dialog = CreateSelectSequenceDialog(instrument, sequenceFileName))
            {
                // Overrides the save-oriented title set by CreateSelectSequenceDialog, since this
                // dialog only selects a sequence.
                dialog.Title = Resources.SelectSequence;
                result = dialog.ShowDialog(owner) == DialogResult.OK;
                if (result)
                {
                    // MultiSelect is off, so the first selected URL is the only one expected.
                    selectedUri = dialog.SelectedUrls.First();
                }
            }

            return result;
        }

        public static IInjection GetInjection(IInstrument instrument)
        {
            // A null instrument fails here with NullReferenceException before any of the explicit
            // checks.
            Uri injectionUri = instrument.CurrentInjectionUri;
            if (injectionUri == null)
            {
                throw new InvalidOperationException(Resources.FailedToGetCurrentInjectionFromInstrument);
            }

            // The cache entry for the injection URI is refreshed before ItemCache.GetItem reads
            // it.
            injectionUri.RefreshCache();
            IInjection injection = ItemCache.GetItem(injectionUri) as IInjection;
            if (injection == null)
            {
                // The message shows the unescaped URI and the expected interface name.
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.ObjectDoesNotImplementExpectedInterface, Uri.UnescapeDataString(injectionUri.ToString()), typeof(IInjection).FullName));
            }

            return injection;
        }

        /// <summary>
        /// Checks privileges in increasing depth by stop option. None needs none beyond a selected
        /// instrument. SaveAs needs only the global AddNewInjection, because the destination is not
        /// known until the dialog. Save resolves the stored destination and checks the nearest
        /// existing folder and, when it exists, the target sequence. Failures surface as exceptions
        /// from the privilege checks or as InvalidOperationException for locked items.
        /// </summary>
        public static void CheckPrivilege(MonitorBaselinePreferences preferences, MonitorBaselinePreferences.StopSetting stopOption)
        {
            if (preferences == null)
            {
                throw new ArgumentNullException("preferences");
            }

            if (preferences.Instrument == null)
            {
                throw new InvalidOperationException(Resources.CannotCheckPrivilegesWithoutSelectedInstrument);
            }

            // This return comes after the instrument check, so even StopSetting.None requires an
            // instrument.
            if (stopOption == MonitorBaselinePreferences.StopSetting.None)
            {
                return;
            }

            LogonData.CheckPrivilege("AddNewInjection");
            if (stopOption == MonitorBaselinePreferences.StopSetting.SaveAs)
            {
                return;
            }

            Uri selectedUri;
            Uri selectedFolderUri;
            bool selectedUriIsFile;
            GetDestinationSequenceData(preferences, stopOption, out selectedUri, out selectedFolderUri, out selectedUriIsFile);
            // With no resolvable destination folder, only the global CreateSequence privilege can
            // be checked.
            if (selectedFolderUri == null)
            {
                LogonData.CheckPrivilege("CreateSequence");
                return;
            }

            bool isParentFolder;
            // The nearest existing folder on the path is returned, and isParentFolder tells
            // whether it is an ancestor rather than the folder itself.
            IFolder folder = GetDestinationSequenceExistingFolder(selectedFolderUri, out isParentFolder);
            if (folder == null)
            {
                LogonData.CheckPrivilege("CreateSequence");
                return;
            }

            if (folder.Locked)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.FolderIsReadOnly, Uri.UnescapeDataString(folder.Url.ToString())));
            }

            if (selectedUriIsFile)
            {
                // When only an ancestor exists, the sequence cannot exist yet, so creating it
                // under that ancestor is what must be allowed.
                if (isParentFolder)
                {
                    folder.CheckPrivilege("CreateSequence");
                    return;
                }

                string selectedFileName = selectedUri.ItemName();
                if (string.IsNullOrEmpty(selectedFileName))
                {
                    folder.CheckPrivilege("CreateSequence");
                    return;
                }

                // Matches by exact, case-sensitive name against the last segment of the selected
                // URI.
                ISequence sequence = folder.Sequences.FirstOrDefault(item => item.Name == selectedFileName);
                if (sequence == null)
                {
                    folder.CheckPrivilege("CreateSequence");
                    return;
                }

                // Appending to an existing sequence needs AddNewInjection on that sequence, and a
                // locked sequence is refused.
                sequence.CheckPrivilege("AddNewInjection");
                if (sequence.Locked)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.SequenceIsReadOnly, sequence.Name));
                }
            }
            else
            {
                if (stopOption == MonitorBaselinePreferences.StopSetting.None)
                {
                    folder.CheckPrivilege("CreateSequence");
                }
            }
        }

        /// <summary>
        /// Fills the destination outputs for CheckPrivilege. For None and SaveAs, both URIs are the
        /// instrument's home directory and the target is not a file. For Save, the stored
        /// destination sequence is validated and its parent becomes the folder. Any other stop
        /// option leaves all three outputs at null or false.
        /// </summary>
        private static void GetDestinationSequenceData(MonitorBaselinePreferences preferences, MonitorBaselinePreferences.StopSetting stopOption, out Uri selectedUri, out Uri selectedFolderUri, out bool selectedUriIsFile)
        {
            selectedUri = null;
            selectedFolderUri = null;
            selectedUriIsFile = false;

            IValue value;
            switch (stopOption)
            {
                case MonitorBaselinePreferences.StopSetting.None:
                case MonitorBaselinePreferences.StopSetting.SaveAs:
                    if (preferences.Instrument.SymbolTable.TryGetOnlineSymbolValue("System.HomeDirectory", ResolvePathOptions.NoResolve, out value) &&
                        Uri.TryCreate(value.BindingValue, UriKind.Absolute, out selectedUri))
                    {
                        selectedFolderUri = selectedUri;
                    }

                    break;

                case MonitorBaselinePreferences.StopSetting.Save:
                    // Validates the stored destination before it is read on the next line.
                    preferences.CheckDestinationSequence();
                    selectedUri = preferences.DestinationSequenceUri;
                    selectedFolderUri = selectedUri.ParentUri();
                    selectedUriIsFile = true;
                    break;
            }
        }

        private static IFolder GetDestinationSequenceExistingFolder(Uri folderUri, out bool isParentFolder)
        {
            IFolder folder = null;
            isParentFolder = false;
            if (folderUri != null)
            {
                IDataItem item = null;
                // The loop ends when ParentUri yields null or an item is found.
                while (folderUri != null && !ItemCache.TryGetItem(folderUri, out item))
                {
                    folderUri = folderUri.ParentUri();
                    isParentFolder = true;
                }

                folder = item as IFolder;
            }

            return folder;
        }

        private static void UpdateView(IInstrument instrument)
        {
            if (OnUpdateView != null)
            {
                // Called synchronously on the calling thread with the instrument whose state
                // changed.
                OnUpdateView(instrument);
            }
        }

        /// <summary>
        /// Registering an instrument a second time only clears its stored message. The original
        /// controlOwner and messageBarController stay in place, and the new arguments are ignored.
        /// </summary>
        public static void InstrumentSavingDataListAdd(IInstrument instrument, Control controlOwner, MultiMessageBarController messageBarController)
        {
            if (s_InstrumentSavingDataList.ContainsKey(instrument))
            {
                InstrumentSavingData savingData = s_InstrumentSavingDataList[instrument];
                savingData.MessageClear();
            }
            else
            {
                s_InstrumentSavingDataList.Add(instrument, new InstrumentSavingData(controlOwner, messageBarController));
                // Subscribes only when the entry is new, so an instrument is never subscribed
                // twice by this method.
                instrument.PropertyChanged += OnInstrumentPropertyChanged;
            }
        }

        /// <summary>
        /// Stores the message without displaying it; InstrumentSavingDataListShowMessages puts it
        /// on the bar. Unregistered or null instruments are ignored.
        /// </summary>
        public static void InstrumentSavingDataListAddMessage(IInstrument instrument, Guid messageGuid, string messageText, MessageImportance messageImportance, MessageBoxButtons messageButtons)
        {
            if (instrument != null)
            {
                InstrumentSavingData data = null;
                if (s_InstrumentSavingDataList.ContainsKey(instrument))
                {
                    data = s_InstrumentSavingDataList[instrument];
                    data.MessageSet(messageGuid, messageText, messageImportance, messageButtons);
                }
            }
        }

        public static void InstrumentSavingDataListRemove(IInstrument instrument)
        {
            if (instrument != null)
            {
                // Unsubscribes before checking registration, so the handler is detached even when
                // no entry exists.
                instrument.PropertyChanged -= OnInstrumentPropertyChanged;
                if (s_InstrumentSavingDataList.ContainsKey(instrument))
                {
                    InstrumentSavingData data = s_InstrumentSavingDataList[instrument];
                    s_InstrumentSavingDataList.Remove(instrument);
                    // Removes any message this entry has on the bar, then tells views the
                    // instrument is no longer tracked.
                    data.MessageBarController.ClearMessage(data.MessageGuid);
                    UpdateView(instrument);
                }
            }
        }

        public static bool GetIsSavingData(IInstrument instrument)
        {
            bool result = false;
            if (instrument != null)
            {
                if (s_InstrumentSavingDataList.ContainsKey(instrument))
                {
                    InstrumentSavingData data = s_InstrumentSavingDataList[instrument];
                    // A pending message counts as busy, so views stay in the saving state until
                    // the message is cleared, not just until the copy ends.
                    result = data.IsSavingData || !string.IsNullOrEmpty(data.MessageText);
                }
            }

            return result;
        }

        public static KeyValuePair<IInstrument, InstrumentSavingData> InstrumentSavingDataListGetItem(Guid messageGuid)
        {
            // Returns the default pair, with null key and value, when no entry matches. Passing
            // Guid.Empty matches the first entry in enumeration order whose message is not
            // currently shown.
            return s_InstrumentSavingDataList.FirstOrDefault(item => item.Value.MessageGuid == messageGuid);
        }

        private static void InstrumentSavingDataListClearMessages(IInstrument instrument)
        {
            if (instrument != null)
            {
                if (s_InstrumentSavingDataList.ContainsKey(instrument))
                {
                    InstrumentSavingData data = s_InstrumentSavingDataList[instrument];
                    // Clears both the bar entry and the stored text, unlike Hide, which keeps the
                    // text.
                    data.MessageBarController.ClearMessage(data.MessageGuid);
                    data.MessageClear();
                }
            }
        }

        public static void InstrumentSavingDataListHideMessages(IInstrument instrument)
        {
            if (instrument != null)
            {
                if (s_InstrumentSavingDataList.ContainsKey(instrument))
                {
                    InstrumentSavingData data = s_InstrumentSavingDataList[instrument];
                    // Removes the bar entry but keeps the stored text so the message can be shown
                    // again later.
                    data.MessageBarController.ClearMessage(data.MessageGuid);
                    data.MessageHide();
                }
            }
        }

        public static void InstrumentSavingDataListShowMessages(IInstrument instrument)
        {
            if (instrument != null)
            {
                if (s_InstrumentSavingDataList.ContainsKey(instrument))
                {
                    InstrumentSavingData data = s_InstrumentSavingDataList[instrument];
                    // With empty text there is nothing to show, so the entry is reset to the
                    // empty, not-shown state.
                    if (string.IsNullOrEmpty(data.MessageText))
                    {
                        data.MessageClear();
                    }
                    else
                    {
                        // Each show adds a fresh bar entry and gets a new guid, which replaces the
                        // old one.
                        Guid messageGuid = data.MessageBarController.AddMessage(data.MessageText, data.MessageImportance);
                        // Buttons is set on the whole controller, not on the single message.
                        data.MessageBarController.Buttons = data.MessageButtons;
                        data.MessageShow(messageGuid);
                    }
                }
            }
        }

        public static void InstrumentSavingDataListSetInjection(IInstrument instrument, MonitorBaselinePreferences.StopSetting stopOption)
        {
            // Choosing None means nothing will be saved, so the instrument is unregistered and its
            // bar message removed.
            if (stopOption == MonitorBaselinePreferences.StopSetting.None)
            {
                InstrumentSavingDataListRemove(instrument);
                return;
            }

            // Only instruments already registered through InstrumentSavingDataListAdd are updated.
            if (!s_InstrumentSavingDataList.ContainsKey(instrument))
            {
                return;
            }

            InstrumentSavingData data = s_InstrumentSavingDataList[instrument];
            try
            {
                // May throw if the instrument has no usable current injection; the exception still
                // reaches the caller after the finally block.
                data.SetStopParameters(instrument, stopOption);
            }
            finally
            {
                // If no injection was ever captured, the entry is dropped so a later stop does not
                // try to save. An entry that already held an injection keeps it, together with the
                // new stop option.
                if (data.Injection == null)
                {
                    InstrumentSavingDataListRemove(instrument);
                }
            }
        }

        private static void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            IInstrument instrument = sender as IInstrument;
            // Only RunState changes matter here; every other property change is ignored.
            if (instrument == null || args.PropertyName != InstrumentPropertyNames.RunState)
            {
                return;
            }

            if (instrument.RunState == InstrumentRunState.Stop)
            {
                if (s_InstrumentSavingDataList.ContainsKey(instrument))
                {
                    InstrumentSavingData savingInstrumentData = s_InstrumentSavingDataList[instrument];
                    // Nothing was captured to save, so the registration is simply dropped.
                    if (savingInstrumentData.Injection == null)
                    {
                        InstrumentSavingDataListRemove(instrument);
                    }
                    else
                    {
                        KeyValuePair<IInstrument, InstrumentSavingData> savingItem = new KeyValuePair<IInstrument, InstrumentSavingData>(instrument, savingInstrumentData);
                        // Passes keepErrorMessage as false, so any earlier message is cleared and
                        // a cancelled dialog unregisters the instrument.
                        SaveInjection(savingItem, savingItem.Value.StopOption, false);
                    }

                    UpdateView(instrument);
                }
            }
        }

        public static event EventHandler<DataEventArgs<DataSavedEventArg>> DataSaved
        {
            add
            {
                // Subscriptions are delegated to the DataEventManager so the event can be raised
                // from the static save task.
                s_DataSaved.Add(value);
            }

            remove
            {
                s_DataSaved.Remove(value);
            }
        }

        /// <summary>
        /// Entry point for saving one instrument's captured injection. The busy flag is set and
        /// views are refreshed before any dialog opens. A cancelled selection resets the flag and,
        /// unless keepErrorMessage is set, unregisters the instrument. A thrown error resets the
        /// flag, unregisters the instrument and is reported, not rethrown. On success the flag
        /// stays true until the asynchronous copy finishes.
        /// </summary>
        public static void SaveInjection(KeyValuePair<IInstrument, InstrumentSavingData> savingItem, MonitorBaselinePreferences.StopSetting stopOption, bool keepErrorMessage)
        {
            IInstrument instrument = savingItem.Key;
            if (stopOption == MonitorBaselinePreferences.StopSetting.None)
            {
                InstrumentSavingDataListRemove(instrument);
                return;
            }

            try
            {
                if (!keepErrorMessage)
                {
                    // Skipped when the caller wants an existing error message to stay visible, for
                    // example when retrying after a failure.
                    InstrumentSavingDataListClearMessages(instrument);
                }

                // A fresh preferences object is read for each save and disposed afterwards; the
                // private SaveInjection may write it back.
                using (MonitorBaselinePreferences preferences = new MonitorBaselinePreferences(instrument))
                {
                    try
                    {
                        savingItem.Value.IsSavingData = true;
                        UpdateView(instrument);
                        // A false result means the user cancelled the destination dialog. A true
                        // result only means the copy was started.
                        if (!SaveInjection(savingItem, stopOption, preferences))
                        {
                            savingItem.Value.IsSavingData = false;
                            if (!keepErrorMessage) 
                                InstrumentSavingDataListRemove(instrument);
                        }
                    }
                    catch
                    {
                        savingItem.Value.IsSavingData = false;
                        // On any exception the registration is dropped before the error is
                        // rethrown to the outer handler and reported.
                        InstrumentSavingDataListRemove(instrument);
                        throw;
                    }
                }
            }
            catch (Exception ex)
            {
                ChromeleonExceptionHandler.ReportError(ex.GetMeaningfulDataException());
            }
            finally
            {
                // Runs in every path, so views always see the final busy and registration state.
                UpdateView(instrument);
            }
        }

        /// <summary>
        /// Chooses a destination and starts SaveSequence, retrying until it starts or the user
        /// cancels. The dialog is used for SaveAs or when the preferences hold no destination.
        /// After any error the error is reported and the dialog is forced for the next pass. Errors
        /// inside the asynchronous copy do not come back here; they arrive through DataSaved.
        /// </summary>
        private static bool SaveInjection(KeyValuePair<IInstrument, InstrumentSavingData> savingItem, MonitorBaselinePreferences.StopSetting stopOption, MonitorBaselinePreferences preferences)
        {
            Control controlOwner = savingItem.Value.ControlOwner;
            IInjection injection = savingItem.Value.Injection;
            ISequence sequence = injection.Sequence;
            // Checked before the loop, so this error goes straight to the public SaveInjection
            // instead of reopening the dialog.
            if (sequence == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.InjectionHasNoSequence, injection.Name));
            }

            Uri selectedUri = null;
            Uri selectedFolderUri = null;
            bool showFileSelection = (stopOption == MonitorBaselinePreferences.StopSetting.SaveAs || preferences.DestinationSequenceUri == null);
            bool retry = true;
            bool success = true;
            while (retry)
            {
                try
                {
                    success = true;
                    if (showFileSelection)
                    {
                        bool selectedUriSavePreference = false;
                        success = SelectSequence(controlOwner, preferences, stopOption, sequence, out selectedUriSavePreference, out selectedUri, out selectedFolderUri);
                        if (!success)
                        {
                            // Cancel ends the loop with success false; that is the only way to
                            // leave the loop without a started save.
                            break;
                        }

                        // A picked URI that fails validation throws here, is reported, and the
                        // dialog opens again.
                        MonitorBaselinePreferences.CheckDestinationSequence(selectedUri);
                        if (selectedUriSavePreference)
                        {
                            // The dialog's checkbox was ticked, so the picked sequence becomes the
                            // stored destination for later saves.
                            preferences.DestinationSequenceUri = selectedUri;
                            preferences.Write();
                        }
                    }
                    else
                    {
                        preferences.CheckDestinationSequence();
                        selectedUri = preferences.DestinationSequenceUri;
                        selectedFolderUri = selectedUri.ParentUri();
                    }

                    // Cleared before SaveSequence so a successful start ends the loop. A throw
                    // from SaveSequence sets it back to true in the catch blocks.
                    retry = false;
                    SaveSequence(savingItem, selectedUri, selectedFolderUri, sequence, injection);
                }
                catch (MissingPrivilegeException e)
                {
                    retry = true;
                    // For example, a stored destination that turns out to be locked is reported,
                    // and the next pass lets the user pick another sequence.
                    showFileSelection = true;
                    e.ReportMissingPrivilege();
                }
                catch (Exception ex)
                {
                    retry = true;
                    showFileSelection = true;
                    ChromeleonExceptionHandler.ReportError(ex.GetMeaningfulDataException());
                }
            }

            return success;
        }

        /// <summary>
        /// Opens the destination picker and returns false on cancel. It starts at the source
        /// sequence's location. For Save with a stored destination that passes validation, it
        /// starts at that destination with its name preset. On OK it returns the checkbox state,
        /// the picked URI and the dialog's parent URL.
        /// </summary>
        private static bool SelectSequence(IWin32Window controlOwner, MonitorBaselinePreferences preferences, MonitorBaselinePreferences.StopSetting stopOption, ISequence sequence, out bool selectedUriSavePreference, out Uri selectedUri, out Uri selectedFolderUri)
        {
            selectedUriSavePreference = false;
            selectedUri = null;
            selectedFolderUri = null;
            Uri sequenceUri = sequence.Url;
            bool displaySequenceName = false;
            if (stopOption == MonitorBaselinePreferences.StopSetting.Save && preferences.DestinationSequenceUri != null)
            {
                try
                {
                    // A validation failure is swallowed on purpose: the dialog then falls back to
                    // the source sequence with no preset name.
                    preferences.CheckDestinationSequenceUri();
                    sequenceUri = preferences.DestinationSequenceUri;
                    displaySequenceName = true;
                }
                catch
                {
                }
            }

            bool result = false;
            using (IObjectPickerDialog dialog = CreateSelectSequenceDialog(sequenceUri, displaySequenceName, Resources.SaveInPreferencesAsStopAndSaveToSequence))
            {
                dialog.Title = Resources.SaveMonitorBaselineDataTo;
                result = dialog.ShowDialog(controlOwner) == DialogResult.OK;
                if (result)
                {
                    selectedUriSavePreference = dialog.PickCheckOption;
                    selectedUri = dialog.SelectedUrls.First();
                    selectedFolderUri = dialog.SelectedParentUrl;
                }
            }

            return result;
        }

        /// <summary>
        /// Validates the destination on the calling thread, so errors here are reported and retried
        /// by the caller. It then runs the copy asynchronously. A missing folder is created at once
        /// by GetOrCreateFolder, before any copying. A name not yet in the folder either creates a
        /// new sequence by copying the whole source sequence, or appends the injection to the
        /// existing one.
        /// </summary>
        private static void SaveSequence(KeyValuePair<IInstrument, InstrumentSavingData> savingItem, Uri selectedUri, Uri selectedFolderUri, ISequence sequence, IInjection injection)
        {
            IInstrument instrument = savingItem.Key;
            IFolder folder = GetOrCreateFolder(selectedFolderUri);
            if (folder.Locked)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.FolderIsReadOnly, Uri.UnescapeDataString(folder.Url.ToString())));
            }

            string selectedSequenceName = selectedUri.ItemName();

            // Looks for an existing sequence whose name equals the last item of the selected URI.
            ISequence existingSequence = folder.Sequences.FirstOrDefault(item => item.Name == selectedSequenceName);
            if (existingSequence == null)
            {
                // The cached folder listing may not include a newly added sequence, so the folder
                // is reloaded once before deciding that the sequence is new.
                folder.Reload(ItemReloadOptions.None);
                existingSequence = folder.Sequences.FirstOrDefault(item => item.Name == selectedSequenceName);
            }

            if (existingSequence != null)
            {
                if (existingSequence == sequence)
                {
                    // Picking the source sequence itself would copy the injection into the
                    // sequence it came from, so it is refused.
                    throw new InvalidOperationException(Resources.DataIsAlreadyInThisSequence);
                }

                if (existingSequence.Locked)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, Resources.SequenceIsReadOnly, existingSequence.Name));
                }

                existingSequence.CheckPrivilege("AddNewInjection");
            }
            else
            {
                // A new sequence needs CreateSequence on the folder and the global
                // AddNewInjection.
                folder.CheckPrivilege("CreateSequence");
                LogonData.CheckPrivilege("AddNewInjection");
            }

            // Any earlier message is removed before the copy, so the DataSaved result starts from
            // a clean state.
            InstrumentSavingDataListClearMessages(instrument);
            Action task = new Action(() =>
            {
                ISequence targetSequence = null;
                Exception exception = null;
                bool canRetry = false;
                try
                {
                    // The cache should only contain items when they are needed by the current task.
                    using (ItemCache cache = new ItemCache())
                    {
                        // The private cache becomes the current one only for this task and is
                        // reset to null in the finally block below, even on failure.
                        ItemCache.Current = cache;
                        try
                        {
                            // Raise the cache transaction level to handle any item operation.
                            using (CacheTransactionScope transactionScope = new CacheTransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.Immediate))
                            {
                                // existingSequence and the other locals were fixed before the task
                                // started and are captured by this lambda.
                                if (existingSequence == null)
                                {
                                    // Re-fetches the source sequence through the task's own cache
                                    // and copies it whole under the selected name into a freshly
                                    // resolved folder.
                                    targetSequence = ItemCache.GetItem(sequence.Url) as ISequence;
                                    IFolder selectedFolder = GetOrCreateFolder(selectedFolderUri);
                                    targetSequence.CopyTo(selectedFolder, selectedSequenceName, CopyOptions.None);
                                }
                                else
                                {
                                    // Loads the target's working data item and copies only the
                                    // source injection into it.
                                    targetSequence = ItemCache.GetItem(existingSequence.Url).WorkingDataItem() as ISequence;
                                    Injection sourceInjection = ItemCache.GetItem(injection.Url) as Injection;
                                    sourceInjection.CopyTo(targetSequence);
                                }

                                // Reached only when the copy did not throw.
                                transactionScope.Complete();
                            }
                        }
                        finally
                        {
                            ItemCache.Current = null;
                        }
                    }
                }
                catch (InvalidOperationException ex)
                {
                    exception = ex;
                    // These three exception types are marked as retryable for DataSaved
                    // subscribers; any other exception is reported with CanRetry false.
                    canRetry = true;
                }
                catch (MissingPrivilegeException ex)
                {
                    exception = ex;
                    canRetry = true;
                }
                catch (TransactionAbortedException ex)
                {
                    exception = ex;
                    canRetry = true;
                }
                catch (Exception ex)
                {
                    exception = ex;
                }
                finally
                {
                    // Always clears the busy flag and raises DataSaved exactly once from the task,
                    // whether the copy succeeded or not.
                    savingItem.Value.IsSavingData = false;
                    // For a new sequence this reports the source sequence, and IsNewSequence is
                    // true.
                    DataSavedEventArg dataSavedEventArg = new DataSavedEventArg(instrument, existingSequence ?? sequence, existingSequence == null, canRetry, exception);
                    s_DataSaved.RaiseEvent(dataSavedEventArg, null);
                }
            });

            AsyncCallback callback = new AsyncCallback((ar) =>
            {
                try
                {
                    // EndInvoke rethrows only what escaped the task. Since the task catches all
                    // copy errors, that means mainly exceptions thrown by DataSaved handlers in
                    // its finally block.
                    task.EndInvoke(ar);
                }
                catch (Exception ex)
                {
                    // This second notification carries no sequence and is never marked retryable.
                    DataSavedEventArg dataSavedEventArg = new DataSavedEventArg(instrument, null, false, false, ex);
                    s_DataSaved.RaiseEvent(dataSavedEventArg, null);
                }
            });

            // Runs the task asynchronously and returns at once; the result arrives only through
            // DataSaved.
            task.BeginInvoke(callback, null);
        }

        private static IFolder GetOrCreateFolder(Uri folderUri)
        {
            IDataItem folder = null;
            // Uses whatever ItemCache is current on the calling thread, so the same URI is
            // resolved separately in the task's own cache.
            if (!ItemCache.TryGetItem(folderUri, out folder))
            {
                // Raise the cache transaction level to handle any item operation.
                using (CacheTransactionScope transactionScope = new CacheTransactionScope(TransactionScopeOption.Required, TimeSpan.MaxValue, CacheTransactionScopeLockingOption.Immediate))
                {
                    // A missing folder is created inside a cache transaction that is completed
                    // right away.
                    folder = ItemCache.GetOrCreateItem(folderUri);
                    transactionScope.Complete();
                }
            }

            // Returns null when the item at that URI is not a folder.
            return folder as IFolder;
        }
    }
}
