/*
 * Works out whether a maintenance window is active or about to start, turns that into message-bar
 * text, and serializes the window settings to and from XML. MaintenanceWindowSettings holds the
 * window bounds, the notification lead time, an enforcement option and software-update fields, all
 * stored through CmData serialization. MaintenanceWindowService parses settings XML with FromXml,
 * classifies the current moment with CalculateCurrentState, and fills dates into message
 * templates. MaintenanceWindowErrors picks the template by state, by whether the server is local,
 * and by enforcement option.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using Mivotor.Chromeleon.Common.MaintenanceWindow;
using Mivotor.Chromeleon.Common.Properties;
using Mivotor.Common.Serialization;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.MaintenanceWindow
{
    internal static class MaintenanceWindowErrors
    {
        /// <summary>
        /// Returns the message-bar text: a maintenance message while the window is running, a
        /// warning during the notification period, and an empty string otherwise. Null settings or
        /// an empty server name throw ArgumentNullException.
        /// </summary>
        internal static string GetMessageBarNotification(
            MaintenanceWindowSettings settings,
            string serverName)
        {
            if (settings == null) throw new ArgumentNullException("settings");
            if (string.IsNullOrEmpty(serverName))
                throw new ArgumentNullException("serverName");

            MaintenanceState state = MaintenanceWindowService.CalculateCurrentState(settings);

            switch (state)
            {
                case MaintenanceState.UnderMaintenance:
                    return
                        GetUnderMaintenanceMessage(
                            settings.Start,
                            settings.End,
                            serverName);
                case MaintenanceState.InNotificationPeriod:
                    return
                        GetNotificationPeriodMessage(
                            settings.Start,
                            settings.End,
                            settings.EnforcementOption,
                            serverName);
                default:
                    return string.Empty;
            }
        }

        private static string GetUnderMaintenanceMessage(
            DateTimeOffset start,
            DateTimeOffset end,
            string serverName = null)
        {
            // A null, empty or local host name selects the wording for this machine; any other
            // host selects the OtherIPC resource.
            string messageStr =
                string.IsNullOrEmpty(serverName) || UriHelper.IsHostLocal(serverName)
                ? Resources.MWMessageBarMaintenanceWindow
                : Resources.MWMessageBarMaintenanceWindowOtherIPC;

            return MaintenanceWindowService.FormatMessageWithDates(messageStr, start, end);
        }

        private static string GetNotificationPeriodMessage(
            DateTimeOffset start,
            DateTimeOffset end,
            MaintenanceWindowEnforcementOption enforcedOption,
            string serverName = null)
        {
            // True when the server is this machine; it picks the local or the OtherIPC variant of
            // all three templates below.
            bool noServer = string.IsNullOrEmpty(serverName) || UriHelper.IsHostLocal(serverName);

            string notifStr = noServer
                ? Resources.MWMessageBarNotificationPeriod
                : Resources.MWMessageBarNotificationPeriodOtherIPC;

            // These templates take the already dated notification message as their {0} argument.
            string sequences =
                noServer
                ? Resources.MWEnforcedSequences
                : Resources.MWEnforcedSequencesOtherIPC;

            string injections =
                noServer
                ? Resources.MWEnforcedInjections
                : Resources.MWEnforcedInjectionsOtherIPC;

            string message = MaintenanceWindowService.FormatMessageWithDates(notifStr, start, end);

            // Only the two stop options wrap the message; any other option, such as ContinueRun,
            // returns the dated notification text unchanged.
            switch (enforcedOption)
            {
                case MaintenanceWindowEnforcementOption.StopAfterSequence:
                    message = String.Format(sequences, message);
                    break;
                case MaintenanceWindowEnforcementOption.StopAfterInjection:
                    message = String.Format(injections, message);
                    break;
            }

            return message;
        }
    }
}

namespace Mivotor.Chromeleon.Common.MaintenanceWindow
{
    public static class MaintenanceWindowService
    {
        /// <summary>
        /// Compares the current local time with the window. DateTimeOffset comparisons use the
        /// absolute instant, so differing offsets do not matter. The window includes both Start and
        /// End, and the notification period runs from Start minus NotificationPeriod up to but not
        /// including Start. Example: Start 10:00, End 12:00 and a NotificationPeriod of 2 h give
        /// None at 07:59, InNotificationPeriod at 08:00, and UnderMaintenance from 10:00 through
        /// 12:00. Settings with IsDefined false always give None.
        /// </summary>
        public static MaintenanceState CalculateCurrentState(MaintenanceWindowSettings settings)
        {
            DateTimeOffset now = DateTimeOffset.Now;

            if (settings.IsDefined && (now >= settings.Start && now <= settings.End))
                return MaintenanceState.UnderMaintenance;

            // With a zero NotificationPeriod this range is empty, so the state goes straight from
            // None to UnderMaintenance.
            if (settings.IsDefined && (now >= (settings.Start - settings.NotificationPeriod) && now < settings.Start))
                return MaintenanceState.InNotificationPeriod;

            return MaintenanceState.None;
        }

        /// <summary>
        /// Returns None when the XML cannot be parsed, because FromXml then returns null; a null
        /// element throws ArgumentNullException.
        /// </summary>
        public static MaintenanceState GetState(XElement settings)
        {
            MaintenanceWindowSettings window = MaintenanceWindowSettings.FromXml(settings);

            if (window == null)
                return MaintenanceState.None;

            return CalculateCurrentState(window);
        }

        /// <summary>
        /// Returns an empty string for unparseable XML; otherwise returns the message-bar text,
        /// which also requires a non-empty serverName.
        /// </summary>
        public static string GetNotification(XElement settings, string serverName)
        {
            MaintenanceWindowSettings window = MaintenanceWindowSettings.FromXml(settings);

            if (window == null)
                return String.Empty;

            return MaintenanceWindowErrors.GetMessageBarNotification(window, serverName);
        }

        /// <summary>
        /// Fills {0} with the start and {1} with the end, each converted to local time and printed
        /// with the current culture's general short date and time pattern "g". An End equal to
        /// DateTimeOffset.MaxValue is shown as the MWUnspecified resource text instead of a date.
        /// </summary>
        public static string FormatMessageWithDates(
            string message,
            DateTimeOffset start,
            DateTimeOffset end)
        {
            string sStart = String.Format("{0:g}", start.ToLocalTime());
            string sEnd = end != DateTimeOffset.MaxValue
                 ? String.Format("{0:g}", end.ToLocalTime())
                 : Resources.MWUnspecified;

            return String.Format(message, sStart, sEnd);
        }
    }

    /// <summary>
    /// Serializable description of one maintenance window; members marked CmDataMember are written
    /// and read by CmData serialization under the given MemberName.
    /// </summary>
    [CmDataContract]
    public class MaintenanceWindowSettings : IEquatable<MaintenanceWindowSettings>
    {
        #region Fields

        /// <summary>
        /// Serialized, but not consulted by CalculateCurrentState, by the messages or by Equals.
        /// </summary>
        [CmDataMember(MemberName = "InstallSoftwareUpdate")]
        private bool m_InstallSoftwareUpdate;

        [CmDataMember(MemberName = "SoftwareUpdateOptions")]
        private long m_SoftwareUpdateOptions;

        #region Black Box data structures

        /// <summary>
        /// TimeSpan is a native structure and, by default,
        /// it only accepts native attributes (default constructors).
        /// Because of that, we must wrap it in a class that has
        /// a custom (non-native) constructor:
        /// <see cref="TimeSpanSerializationAdapter"/>
        /// </summary>
        [CmDataMember(MemberName = "NotificationPeriod")]
        private readonly TimeSpanSerializationAdapter
            m_NotificationPeriodAdapter = new TimeSpanSerializationAdapter();

        /// <summary>
        /// Enum is a native structure and, by default,
        /// it only accepts native attributes (default constructors).
        /// Because of that, we must wrap it in a class that has
        /// a custom (non-native) constructor:
        /// <see cref="EnumSerializationAdapter&lt;TEnum&gt;"/>
        /// </summary>
        [CmDataMember(MemberName = "EnforcementOption")]
        private EnumSerializationAdapter<MaintenanceWindowEnforcementOption>
            m_EnforceMaintenanceWindowAdapter =
            new EnumSerializationAdapter<MaintenanceWindowEnforcementOption>(MaintenanceWindowEnforcementOption.ContinueRun);

        #endregion Black Box data structures

        #endregion Fields

        /// <summary>
        /// Guid.Empty until set; like the other software-update fields, it takes no part in Equals.
        /// </summary>
        [CmDataMember(MemberName = "SoftwareUpdate")]
        private Guid
            m_SoftwareUpdate = Guid.Empty;

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        [CmDataMember(MemberName = "SoftwareUpdateDescription")]
        private string
            m_SoftwareUpdateDescription = string.Empty;

        #region Properties

        /// <summary>
        /// Determines whether this MaintenanceWindowSettings object has defined
        /// a maintenance window.
        /// </summary>
        [CmDataMember(MemberName = "IsDefined")]
        public bool IsDefined { get; set; }

        /// <summary>
        /// The start date of the maintenance window.
        /// Note by definition that a new instance of the MaintenanceWindowSettings object
        /// will have a start date equal to DateTimeOffset.MinValue.
        /// </summary>
        [CmDataMember(MemberName = "Start")]
        public DateTimeOffset Start { get; set; }

        /// <summary>
        /// The end date of the maintenance window.
        /// </summary>
        [CmDataMember(MemberName = "End")]
        public DateTimeOffset End { get; set; }

        /// <summary>
        /// Determines how long before "Start" must notifications be sent to users.
        /// </summary>
        public TimeSpan NotificationPeriod
        {
            // Reads and writes go through the adapter, so the value is serialized under
            // "NotificationPeriod".
            get { return m_NotificationPeriodAdapter.TimeSpan; }
            set { m_NotificationPeriodAdapter.TimeSpan = value; }
        }

        /// <summary>
        /// Determines what enforcement option shall be used for the maintenance window.
        /// </summary>
        public MaintenanceWindowEnforcementOption EnforcementOption
        {
            get
            {
                // Defaults to ContinueRun, the value passed to the adapter's constructor, which
                // leaves notification messages without enforcement wording.
                return m_EnforceMaintenanceWindowAdapter.Value;
            }
            set
            {
                m_EnforceMaintenanceWindowAdapter.Value = value;
            }
        }

        public Guid SoftwareUpdate
        {
            get { return m_SoftwareUpdate; }
            set { m_SoftwareUpdate = value; }
        }

        public string SoftwareUpdateDescription
        {
            get { return m_SoftwareUpdateDescription; }
            set { m_SoftwareUpdateDescription = value; }
        }

        public bool InstallSoftwareUpdate
        {
            get { return m_InstallSoftwareUpdate; }
            set { m_InstallSoftwareUpdate = value; }
        }

        public long SoftwareUpdateOptions
        {
            get { return m_SoftwareUpdateOptions; }
            set { m_SoftwareUpdateOptions = value; }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Compares only the window fields: IsDefined, Start, End, NotificationPeriod and
        /// EnforcementOption. Start and End compare as instants, so the same moment with different
        /// offsets counts as equal; the software-update fields are ignored.
        /// </summary>
        public bool Equals(MaintenanceWindowSettings settings)
        {
            if (settings == null) return false;

            return IsDefined == settings.IsDefined &&
                   Start == settings.Start &&
                   End == settings.End &&
                   NotificationPeriod == settings.NotificationPeriod &&
                   EnforcementOption == settings.EnforcementOption;
        }

        /// <summary>
        /// Writes the settings into a CmDataWriter document under an element named after the class,
        /// saves that document to a string and parses it into an XElement. An XmlException yields
        /// null; a null argument throws.
        /// </summary>
        public static XElement ToXml(MaintenanceWindowSettings maintenanceWindow)
        {
            if (maintenanceWindow == null) throw new ArgumentNullException("maintenanceWindow");

            try
            {
                var cmData = new CmDataWriter();
                cmData.Target.WriteObject(typeof(MaintenanceWindowSettings).Name, maintenanceWindow);

                using (var textWriter = new StringWriter())
                {
                    cmData.XmlDocument.Save(textWriter);
                    return XElement.Parse(textWriter.ToString());
                }
            }
            catch (XmlException)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads from the child element named CmData of the given element, not from the element
        /// itself, and expects the settings under the class name, the same name ToXml writes. An
        /// XmlException yields null, which GetState and GetNotification treat as no window.
        /// </summary>
        public static MaintenanceWindowSettings FromXml(XElement xElement)
        {
            if (xElement == null) throw new ArgumentNullException("xElement");

            try
            {
                var data = new XmlDocument();
                data.LoadXml(xElement.Element("CmData").ToString());

                var cmData = new CmDataReader(data);

                return cmData.Source.ReadObject<MaintenanceWindowSettings>(typeof(MaintenanceWindowSettings).Name, new MaintenanceWindowSettings(), true);
            }
            catch (XmlException)
            {
                return null;
            }
        }
        #endregion Public Methods
    }
}
