using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Passes on the changes of the values an object holds in its value properties (numbers, texts,
    /// ranges) as changes of those properties of the object, with the value and its change
    /// (<see cref="NestedPropertyChangedEventArgs"/>). The object forwards the helper's events as its own.
    /// </summary>
    internal class PropertyEventNotificationHelper : INotifyPropertyChanged
    {
        private readonly object m_Owner;

        private readonly List<KeyValuePair<INotifyPropertyChanged, string>> m_Hooked = new List<KeyValuePair<INotifyPropertyChanged, string>>();

        public PropertyEventNotificationHelper(object owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(nameof(owner));
            }
            m_Owner = owner;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Hooks the values of all public value properties of the object (those unhooked before);
        /// a property without a value is left out.
        /// </summary>
        public void HookEventNotifications()
        {
            UnhookEventNotifications();
            foreach (PropertyInfo property in m_Owner.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
            {
                if (property.GetIndexParameters().Length == 0 && property.CanRead && typeof(IValue).IsAssignableFrom(property.PropertyType))
                {
                    HookEventNotification(property.Name, property.GetValue(m_Owner, null) as INotifyPropertyChanged);
                }
            }
        }

        /// <summary>Unhooks all values hooked.</summary>
        public void UnhookEventNotifications()
        {
            foreach (var hooked in m_Hooked)
            {
                hooked.Key.PropertyChanged -= OnValuePropertyChanged;
            }
            m_Hooked.Clear();
        }

        /// <summary>Passes on the changes of the value as changes of the named property.</summary>
        public void HookEventNotification(string propertyName, INotifyPropertyChanged value)
        {
            if (value == null)
            {
                return;
            }
            UnhookEventNotification(value);
            value.PropertyChanged += OnValuePropertyChanged;
            m_Hooked.Add(new KeyValuePair<INotifyPropertyChanged, string>(value, propertyName));
        }

        /// <summary>Stops passing on the changes of the value.</summary>
        public void UnhookEventNotification(INotifyPropertyChanged value)
        {
            if (value == null)
            {
                return;
            }
            value.PropertyChanged -= OnValuePropertyChanged;
            m_Hooked.RemoveAll(hooked => ReferenceEquals(hooked.Key, value));
        }

        private void OnValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var hooked in m_Hooked)
            {
                if (ReferenceEquals(hooked.Key, sender))
                {
                    PropertyChanged?.Invoke(m_Owner, new NestedPropertyChangedEventArgs(hooked.Value, sender, e));
                    return;
                }
            }
        }
    }
}
