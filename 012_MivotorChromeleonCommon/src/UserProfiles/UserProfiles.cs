using System.ComponentModel;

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
        public static DragDropOption DragDropOption { get; set; } = DragDropOption.MoveInSameDataVault;

        /// <summary>Raised when a setting of the profile changes.</summary>
        public static event PropertyChangedEventHandler PropertyChanged;
    }
}
