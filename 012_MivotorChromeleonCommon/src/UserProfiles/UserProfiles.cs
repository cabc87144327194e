using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Mivotor.Chromeleon.Common.UserProfiles
{
    /// <summary>
    /// The settings of the logged-on user's profile. Written from its callers (020 hides the
    /// service level signals while the user is not in service mode; 026's discovery manager shows
    /// its service columns and raw data in service mode and follows its changes).
    /// </summary>
    public static class UserProfiles
    {
        /// <summary>The property name <see cref="PropertyChanged"/> gives for a change of <see cref="ServiceMode"/>.</summary>
        public const string PropertyServiceMode = nameof(ServiceMode);

        private static bool s_ServiceMode;

        /// <summary>
        /// True while the user works in service mode, which shows the service level signals.
        /// </summary>
        public static bool ServiceMode
        {
            get { return s_ServiceMode; }
            set
            {
                if (value != s_ServiceMode)
                {
                    s_ServiceMode = value;
                    PropertyChanged?.Invoke(null, new PropertyChangedEventArgs(PropertyServiceMode));
                }
            }
        }

        /// <summary>What dragging data items onto a folder does when no key chooses it.</summary>
        public static DragDropOption DragDropOption { get; set; } =
            Mivotor.Common.Configuration.CmConfiguration.ReadUserSetting(SectionName, nameof(DragDropOption), DragDropOption.MoveInSameDataVault);

        private const string SectionName = "UserProfiles";

        /// <summary>Keeps the profile's settings for the user's next start (005 writes them as a console closes).</summary>
        public static void WriteUserProfiles()
        {
            Mivotor.Common.Configuration.CmConfiguration.TryWriteUserSetting(SectionName, nameof(DragDropOption), DragDropOption);
        }

        /// <summary>Switches the client into service mode (005: Ctrl+Shift with About).</summary>
        public static void ServiceModeLogIn()
        {
            ServiceMode = true;
        }

        private static readonly Dictionary<Uri, List<Uri>> s_LaunchedEworkflows = new Dictionary<Uri, List<Uri>>();

        /// <summary>Notes that the user launched the eWorkflow on the instrument (it becomes the most recent one there).</summary>
        public static void AddLaunchedEworkflow(Uri instrumentUri, Uri eworkflowUri)
        {
            if (instrumentUri == null || eworkflowUri == null)
                return;
            lock (s_LaunchedEworkflows)
            {
                List<Uri> launched;
                if (!s_LaunchedEworkflows.TryGetValue(instrumentUri, out launched))
                    s_LaunchedEworkflows[instrumentUri] = launched = new List<Uri>();
                launched.Remove(eworkflowUri);
                launched.Insert(0, eworkflowUri);
            }
        }

        /// <summary>The eWorkflows the user launched on the instrument, the most recent first.</summary>
        public static IEnumerable<Uri> GetLaunchedEworkflows(Uri instrumentUri)
        {
            lock (s_LaunchedEworkflows)
            {
                List<Uri> launched;
                return instrumentUri != null && s_LaunchedEworkflows.TryGetValue(instrumentUri, out launched)
                    ? launched.ToList()
                    : new List<Uri>();
            }
        }

        /// <summary>Raised when a setting of the profile changes.</summary>
        public static event PropertyChangedEventHandler PropertyChanged;
    }
}
