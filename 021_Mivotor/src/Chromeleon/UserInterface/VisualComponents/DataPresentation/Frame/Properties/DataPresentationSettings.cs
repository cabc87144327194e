using System.Configuration;
using Mivotor.Chromeleon.Evaluation.Chromatogram.Cache;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties
{
    /// <summary>The Studio's settings of the user.</summary>
    internal sealed class DataPresentationSettings : ApplicationSettingsBase
    {
        private static readonly DataPresentationSettings s_Default = (DataPresentationSettings)Synchronized(new DataPresentationSettings());

        public static DataPresentationSettings Default
        {
            get { return s_Default; }
        }

        /// <summary>How the Studio uses the chromatogram cache of the sequences it opens (read and written by default).</summary>
        [UserScopedSetting]
        [DefaultSettingValue("ReadWrite")]
        public ChromatogramCacheMode ChromatogramCacheModeStudioSequence
        {
            get { return (ChromatogramCacheMode)this["ChromatogramCacheModeStudioSequence"]; }
            set { this["ChromatogramCacheModeStudioSequence"] = value; }
        }
    }
}
