// Written from the callers in 063 (the report manager waits until its instrument connection provides what it
// demanded); the companion of SimpleNotificationHandler for a property of an INotifyPropertyChanged source.
using System;
using System.ComponentModel;
using System.Threading;

namespace Mivotor.Common.Utilities
{
    /// <summary>
    /// Waits until a property of the source has a value: <see cref="WaitValue"/> reads the property, as the given
    /// interface declares it, each time the source raises it in PropertyChanged, up to <see cref="Timeout"/>.
    /// </summary>
    public class PropertyChangeNotificationHandler : IDisposable
    {
        private static readonly TimeSpan s_DefaultTimeout = TimeSpan.FromMinutes(1);
        private readonly INotifyPropertyChanged m_Source;
        private readonly AutoResetEvent m_Changed = new AutoResetEvent(false);
        private string m_PropertyName;

        public PropertyChangeNotificationHandler(INotifyPropertyChanged source)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            m_Source = source;
            Timeout = s_DefaultTimeout;
            m_Source.PropertyChanged += OnPropertyChanged;
        }

        /// <summary>How long <see cref="WaitValue"/> waits for the value.</summary>
        public TimeSpan Timeout { get; set; }

        /// <summary>
        /// True once the property of the interface type named has the value (at once when it has it already);
        /// false when the timeout passed first.
        /// </summary>
        public bool WaitValue(Type interfaceType, string propertyName, object value)
        {
            if (interfaceType == null)
            {
                throw new ArgumentNullException(nameof(interfaceType));
            }
            var property = interfaceType.GetProperty(propertyName);
            if (property == null)
            {
                throw new ArgumentException(propertyName + " is no property of " + interfaceType.Name, nameof(propertyName));
            }
            m_PropertyName = propertyName;
            DateTime end = DateTime.UtcNow + Timeout;
            while (true)
            {
                if (Equals(property.GetValue(m_Source, null), value))
                {
                    return true;
                }
                TimeSpan left = end - DateTime.UtcNow;
                if (left <= TimeSpan.Zero || !m_Changed.WaitOne(left))
                {
                    return false;
                }
            }
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e != null && string.Equals(e.PropertyName, m_PropertyName, StringComparison.Ordinal))
            {
                m_Changed.Set();
            }
        }

        public void Dispose()
        {
            m_Source.PropertyChanged -= OnPropertyChanged;
            m_Changed.Close();
        }
    }
}
