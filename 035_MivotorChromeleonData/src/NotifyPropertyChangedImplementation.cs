using System.Collections.Generic;
using System.ComponentModel;
using Mivotor.Chromeleon.Common;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Change notification of an object and of the objects it holds: the changes of a held object
    /// that is added under the name of its property are passed on as changes of that property, with
    /// the held object and its change (<see cref="NestedPropertyChangedEventArgs"/>).
    /// </summary>
    public abstract class NotifyPropertyChangedImplementation : INotifyPropertyChanged
    {
        private readonly List<KeyValuePair<INotifyPropertyChanged, string>> m_Children = new List<KeyValuePair<INotifyPropertyChanged, string>>();

        private bool m_Hooked;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            PropertyChanged?.Invoke(this, e);
        }

        /// <summary>Adds a held object whose changes are passed on under the property name once hooked.</summary>
        protected void Add(object child, string propertyName)
        {
            var notifying = child as INotifyPropertyChanged;
            if (notifying == null)
            {
                return;
            }
            m_Children.Add(new KeyValuePair<INotifyPropertyChanged, string>(notifying, propertyName));
            if (m_Hooked)
            {
                notifying.PropertyChanged += OnChildPropertyChanged;
            }
        }

        /// <summary>Starts passing on the changes of the held objects.</summary>
        protected void HookPropertyChanged()
        {
            if (m_Hooked)
            {
                return;
            }
            foreach (var child in m_Children)
            {
                child.Key.PropertyChanged += OnChildPropertyChanged;
            }
            m_Hooked = true;
        }

        /// <summary>Stops passing on the changes of the held objects.</summary>
        protected void UnHookPropertyChanged()
        {
            foreach (var child in m_Children)
            {
                child.Key.PropertyChanged -= OnChildPropertyChanged;
            }
            m_Hooked = false;
        }

        /// <summary>Forgets the held objects (unhooked first).</summary>
        protected void Clear()
        {
            UnHookPropertyChanged();
            m_Children.Clear();
        }

        private void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            foreach (var child in m_Children)
            {
                if (ReferenceEquals(child.Key, sender))
                {
                    OnPropertyChanged(new NestedPropertyChangedEventArgs(child.Value, sender, e));
                    return;
                }
            }
        }
    }
}
