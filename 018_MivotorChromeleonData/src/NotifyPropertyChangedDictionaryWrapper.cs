using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Common.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// This class allows the Dictionary class to translate PropertyChanged events into
    /// DictionaryChanged events that are more aware of the modified Key-Value pairs.
    /// </summary>
    /// <typeparam name="TKey">Type of the Dictionary Key</typeparam>
    /// <typeparam name="TValue">Type of the Dictionary Value. Must implement INotifyPropertyChanged </typeparam>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    [CmDataContractAttribute]
    [SuppressMessage("Microsoft.Design", "CA1009:ParametersShouldBeFollowedByIgnored")]
    [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "No Unmanaged Resources")]
    class NotifyPropertyChangedDictionaryWrapper<TKey, TValue> : INotifyPropertyChanged, IDisposable, ICmSerializable
    {
        /// <summary>
        /// Dictionary Value that was modified
        /// </summary>
        private System.ComponentModel.INotifyPropertyChanged m_Root;

        /// <summary>
        /// Dictionary KeyPair that was modified
        /// </summary>
        private KeyValuePair<TKey, TValue> m_AffectedItem;

        /// <summary>
        /// Indicates whether the object has been disposed
        /// </summary>
        private bool m_Disposed;

        /// <summary>
        /// Default empty constructor to satisfy serialization requirements
        /// </summary>
        private NotifyPropertyChangedDictionaryWrapper()
        {
        }

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="root">The Dictionary Value to map.</param>
        /// <param name="affectedItem">The dictionary Key-Value pair of the dictionary.</param>
        public NotifyPropertyChangedDictionaryWrapper(INotifyPropertyChanged root, KeyValuePair<TKey, TValue> affectedItem)
        {
            // The root is subscribed to right after this check, so a null root would otherwise
            // fail later with a less useful error.
            if (root == null) { throw new ArgumentNullException("rootitem"); }
            m_Root = root;
            m_AffectedItem = affectedItem;
            // Subscribing in the constructor means the wrapper starts forwarding changes as soon
            // as it exists; the owner must call Dispose to stop it.
            this.HookUpEvents();
        }

        /// <summary>
        /// Arises when the Value of the Dictionary has been modified.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes the PropertyChanged event.
        /// </summary>
        private void NotifyPropertyChanged()
        {
            // The pair captured at construction is reported, not the current dictionary entry, so
            // the wrapper for an old value must be discarded when the value is replaced.
            if (this.PropertyChanged != null) { PropertyChanged(this, new DictionaryPropertyChangedEventArgs<TKey,TValue>(this.m_AffectedItem)); }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the dictionary Value
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event Arguments</param>
        private void OnRootPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The original property name is dropped; subscribers learn only which pair changed.
            NotifyPropertyChanged();
        }

        /// <summary>
        /// Disposes the unmanaged resources.
        /// </summary>
        /// <param name="disposing">A value indicating whether the method is being called from the IDisposable
        /// interface.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes Dispose idempotent, so a second call does not try to unsubscribe
            // again.
            if (!m_Disposed)
            {
                // m_Root is unset only on the private serialization path before ReadFrom, so
                // disposing such an instance would throw here.
                if (disposing)
                {
                    // Unregister the event handler. Since there's no virtual methods left after the 
                    // the base class Dispose method has been called, it's OK to call a virtual method in Dispose.
                    m_Root.PropertyChanged -= this.OnRootPropertyChanged;
                }
                m_Disposed = true;
            }
        }

        /// <summary>
        /// Releases the unmanaged resources used by the Class and optionally releases the managed resources.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// Hooks up to the Dictionary Value's PropertyChanged event.
        /// </summary>
        private void HookUpEvents()
        {
            if (m_Root != null)
            {
                m_Root.PropertyChanged += this.OnRootPropertyChanged;
            }
        }

        /// <summary>
        /// Unhooks from the Dictionary Value's PropertyChanged event.
        /// </summary>
        private void UnHookEvents()
        {
            if (m_Root != null)
            {
                m_Root.PropertyChanged -= this.OnRootPropertyChanged;
            }
        }

        #region ICmSerializable members
        /// <summary>
        /// Reads the object from the serialization source.
        /// </summary>
        /// <param name="source">Source of the serialized data.</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            // Both reads rebuild the pair from the names written by WriteTo; the names must match
            // exactly.
            TKey key = source.ReadKnownObject<TKey>("Key", true);
            TValue value = source.ReadKnownObject<TValue>("Value", true);
            this.m_AffectedItem = new KeyValuePair<TKey, TValue>(key, value);

            // Only values that raise PropertyChanged can be tracked, so a deserialized value
            // without it is rejected.
            this.m_Root = this.m_AffectedItem.Value as INotifyPropertyChanged;
            if (this.m_Root == null) { throw new ArgumentNullException("affecteditem"); }

            this.HookUpEvents();
        }

        /// <summary>
        /// Writes the object to the serialization target.
        /// </summary>
        /// <param name="target">Serialization Target</param>
        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteObject("Key", this.m_AffectedItem.Key);
            target.WriteObject("Value", this.m_AffectedItem.Value);
        }
        #endregion ICmSerializable members
    }
}
