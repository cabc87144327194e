/*
 * Holds a list of InjectionPropertiesInfoEntry items that can raise property-change notifications,
 * write itself to a formatted serialization target, and feed itself into a hash writer.
 * Serialization and hashing both walk the entries in list order, so reordering entries changes the
 * written output and the hash.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Common;
using Mivotor.Common;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Data
{
    public class InjectionPropertiesInfoCollection : List<InjectionPropertiesInfoEntry>, INotifyPropertyChanged, ICmFormattedSerializable, IHashable
    {
        #region property changed implementation

        /// <summary>
        /// Backing delegate for PropertyChanged, replaced as a whole by the add and remove
        /// accessors.
        /// </summary>
        private PropertyChangedEventHandler m_propertyChanged;
        /// <summary>
        /// Implement <see cref="INotifyPropertyChanged"/> interface.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler notify = m_propertyChanged;
                PropertyChangedEventHandler comparand;
                // Lock-free update: combine the handler with the snapshot, then store it only if
                // the field still equals that snapshot; otherwise retry with the value another
                // thread stored.
                do
                {
                    comparand = notify;
                    PropertyChangedEventHandler newValue = comparand + value;
                    notify = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>
                        (ref m_propertyChanged, newValue, comparand);
                }
                while (notify != comparand);
            }
            remove
            {
                PropertyChangedEventHandler notify = m_propertyChanged;
                PropertyChangedEventHandler comparand;
                // Same retry loop as add; removing a handler that was never added leaves the
                // delegate unchanged.
                do
                {
                    comparand = notify;
                    PropertyChangedEventHandler newValue = comparand - value;
                    notify = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>
                        (ref m_propertyChanged, newValue, comparand);
                }
                while (notify != comparand);
            }
        }

        private void RaisePropertyChanged(string name)
        {
            // The field is null while nobody is subscribed.
            if (m_propertyChanged != null)
                m_propertyChanged(this, new PropertyChangedEventArgs(name));
        }
        #endregion

        #region ICmFormattedSerializable Members

        public void WriteTo(ICmFormattedSerializationTarget target)
        {
            foreach (var entry in this)
            {
                // Each entry is written under its own MappingName as the key.
                target.WriteObject(entry.MappingName, entry);
            }
        }

        #endregion

        #region IHashable Members

        public void AddToHash(IHashWriter writer)
        {
            // Unlike WriteTo, no names are written here, only the entries themselves.
            foreach (var entry in this)
                writer.WriteObject(entry);
        }

        #endregion
    }
}
