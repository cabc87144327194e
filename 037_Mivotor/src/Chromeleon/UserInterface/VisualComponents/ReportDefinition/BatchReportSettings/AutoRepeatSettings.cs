using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
    /// <summary>
    /// What the settings of each kind of auto-repetition (channels, injections, components, peaks) share: the
    /// area they belong to, the modified flag and the change notification.
    /// </summary>
    internal abstract class AutoRepeatSettings : INotifyPropertyChanged
    {
        private readonly AutoRepeatAreaDescription m_AutoRepeatAreaDescription;
        private bool m_IsModified;

        protected AutoRepeatSettings(AutoRepeatAreaDescription autoRepeatAreaDescription)
        {
            m_AutoRepeatAreaDescription = autoRepeatAreaDescription;
        }

        /// <summary>The auto-repeat area these settings belong to.</summary>
        public AutoRepeatAreaDescription AutoRepeatAreaDescription
        {
            get { return m_AutoRepeatAreaDescription; }
        }

        public virtual bool IsModified
        {
            get { return m_IsModified; }
            set
            {
                if (m_IsModified != value)
                {
                    m_IsModified = value;
                    NotifyPropertyChanged(AutoRepeatConstants.PropertyIsModified);
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>The names of a selection as one line (for the formatted output).</summary>
        protected static string ConvertToString(IEnumerable<string> names)
        {
            return string.Join(", ", names);
        }
    }
}
