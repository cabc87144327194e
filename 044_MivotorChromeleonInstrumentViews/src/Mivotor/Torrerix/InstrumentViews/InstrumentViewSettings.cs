using System.Drawing;
using Mivotor.Common.Configuration;

namespace Mivotor.Torrerix.InstrumentViews
{
    /// <summary>
    /// Contains a single setting for the panel view - size, maximized, docked etc.
    /// </summary>
    [CmConfigurationSection(Name = "InstrumentViewSettings")]
    internal class InstrumentViewSettings
    {
        /// <summary>
        /// The window bounds.
        /// </summary>
        [CmConfigurationSetting(Name = "Bounds")]
        public Rectangle Bounds { get; set; }

        /// <summary>
        /// Indicates whether the window is maximized.
        /// </summary>
        [CmConfigurationSetting(Name = "Maximized")]
        public bool IsMaximized { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="InstrumentViewSettings"/> class.
        /// </summary>
        public InstrumentViewSettings()
        {
        }

        /// <summary>
        /// Loads the settings.
        /// </summary>
        public void Load()
        {
            // The result of the Try call is ignored, so callers cannot tell whether any values
            // were loaded.
            CmConfiguration.TryLoadUserSettings(this);
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        public void Save()
        {
            // This uses the same section and setting names that Load reads; renaming them leaves
            // previously saved values unread.
            CmConfiguration.TrySaveUserSettings(this);
        }
    }
}
