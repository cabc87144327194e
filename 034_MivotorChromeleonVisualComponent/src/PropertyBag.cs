/*
 * Stores string values by string key and raises PropertyChanged, with the key as the property
 * name, on each set. Assigning null removes the key, so reading a missing or removed key returns
 * null. Event subscription updates a private delegate field through compare-exchange retry loops
 * rather than locks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Mivotor.Chromeleon.VisualComponents.Procedures
{
    public class PropertyBag : INotifyPropertyChanged
    {
        private readonly Dictionary<string, string> m_Values = new Dictionary<string, string>();

        public string this[string key]
        {
            get
            {
                string value;
                // When the key is absent, TryGetValue leaves value null, so the getter returns
                // null instead of throwing.
                m_Values.TryGetValue(key, out value);
                return value;
            }
            set
            {
                if (value == null)
                {
                    m_Values.Remove(key);
                }
                else
                {
                    m_Values[key] = value;
                }
                // Raised on every set, even when the value is unchanged or a removed key was never
                // present.
                NotifyPropertyChanged(key);
            }
        }

        private PropertyChangedEventHandler PropertyChangedHandler;


        void NotifyPropertyChanged(string info)
        {
            if (this.PropertyChangedHandler != null)
            {
                this.PropertyChangedHandler(this, new PropertyChangedEventArgs(info));
            }
        }


        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler initialValue;
                PropertyChangedEventHandler combinedValue;
                do 
			    {
                    // Delegate.Combine builds a new delegate. CompareExchange stores it only if
                    // the field still holds initialValue; otherwise another thread changed the
                    // field and the combine is redone.
                    initialValue = this.PropertyChangedHandler; 
                    combinedValue = (PropertyChangedEventHandler)Delegate.Combine(initialValue, value); 
			    } 
                while (initialValue != System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedHandler, combinedValue, initialValue)); 
            }
            remove
            {
                PropertyChangedEventHandler initialValue;
                PropertyChangedEventHandler removedValue;
                do 
			    {
				    initialValue = this.PropertyChangedHandler; 
				    // Follows the same retry pattern as add. Delegate.Remove drops the last
				    // occurrence of value and returns the list unchanged if value was never
				    // subscribed.
				    removedValue = (PropertyChangedEventHandler)Delegate.Remove(initialValue, value); 
			    } 
			    while (initialValue != System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedHandler, removedValue, initialValue)); 
            }
        }

        #endregion
    }
}
