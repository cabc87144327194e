using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Mivotor.Common.Serialization;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// This class allows the List class to translate PropertyChanged events into
    /// ListChanged events that are more aware of the modified index.
    /// </summary>
    /// <typeparam name="T">Type of the List. Should implement the INotifyPropertyChanged class.</typeparam>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses", Justification = "This is not a dead class")]
    [CmDataContractAttribute(KnownTypes = "GetKnownTypes")]
    [SuppressMessage("Microsoft.Design", "CA1009:ParametersShouldBeFollowedByIgnored")]
    [SuppressMessage("Microsoft.Usage", "CA1816:CallGCSuppressFinalizeCorrectly", Justification = "No Unmanaged Resources")]
    class NotifyPropertyChangedListWrapper<T> : INotifyPropertyChanged, IDisposable, ICmSerializable
    {
        /// <summary>
        /// List value that was modified
        /// </summary>
        private INotifyPropertyChanged m_Root;

        /// <summary>
        /// List item that raised the arguments.
        /// </summary>
        [CmDataMember(MemberName = "AffectedItem")]
        private T m_AffectedItem;

        /// <summary>
        /// Index of the item that raised the arguments.
        /// </summary>
        [CmDataMember(MemberName = "AffectedIndex")]
        private int m_AffectedIndex;

        /// <summary>
        /// Object disposal status
        /// </summary>
        private bool m_Disposed;
                
        /// <summary>
        /// Default empty constructor to satisfy serialization requirements
        /// </summary>
        private NotifyPropertyChangedListWrapper()
        {
        }

        /// <summary>
        /// Creates a new instance of the class.
        /// </summary>
        /// <param name="root">The List object to map.</param>
        /// <param name="affectedItem">The list value.</param>
        /// <param name="affectedIndex">The index of the list objects that was modified.</param>
        public NotifyPropertyChangedListWrapper(INotifyPropertyChanged root, T affectedItem, int affectedIndex)
        {
            // The root is subscribed to at once, so null is rejected up front.
            if (root == null) { throw new ArgumentNullException("root"); }
            m_Root = root;
            m_AffectedItem = affectedItem;
            m_AffectedIndex = affectedIndex;
            this.HookUpEvents();
        }

        /// <summary>
        /// Arises when the list value has been modified.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes the PropertyChanged event.
        /// </summary>
        private void NotifyPropertyChanged()
        {
            // The stored index is reported as captured; if the list shifts items, the wrapper's
            // index is not updated here.
            if (this.PropertyChanged != null) { PropertyChanged(this, new NotifyingListPropertyChangedEventArgs<T>(this.m_AffectedItem, this.m_AffectedIndex)); }
        }

        /// <summary>
        /// Handles the PropertyChanged event of the list value
        /// </summary>
        /// <param name="sender">The object that raised the event.</param>
        /// <param name="e">Event Arguments</param>
        private void OnRootPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged();
        }

        /// <summary>
        /// Disposes the unmanaged resources.
        /// </summary>
        /// <param name="disposing">A value indicating whether the method is being called from the IDisposable
        /// interface.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Guards against a second unsubscribe when Dispose is called more than once.
            if (!m_Disposed)
            {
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

        #region ICmSerializable members
        /// <summary>
        /// Reads the object from the serialization source.
        /// </summary>
        /// <param name="source">Source of the serialized data.</param>
        public void ReadFrom(ICmSerializationSource source)
        {
            // Any earlier subscription is dropped first so that reading again does not subscribe
            // the handler twice.
            this.UnHookEvents();
            
            // After deserialization the stored item itself becomes the event source, so it must
            // implement INotifyPropertyChanged or reading fails.
            this.m_Root = this.m_AffectedItem as INotifyPropertyChanged;
            if (this.m_Root == null) { throw new ArgumentNullException("affecteditem"); }
            
            this.HookUpEvents();
        }

        /// <summary>
        /// Not required.
        /// </summary>
        /// <param name="target">Serialization Target</param>
        public void WriteTo(ICmSerializationTarget target)
        {

        }
        #endregion ICmSerializable members

        /// <summary>
        /// Hooks up to the List object's PropertyChanged event.
        /// </summary>
        private void HookUpEvents()
        {
            if (m_Root != null)
            {
                m_Root.PropertyChanged += this.OnRootPropertyChanged;
            }
        }

        /// <summary>
        /// Unhooks from the List object's PropertyChanged event.
        /// </summary>
        private void UnHookEvents()
        {
            if (m_Root != null)
            {
                m_Root.PropertyChanged -= this.OnRootPropertyChanged;
            }
        }

        #region KnownTypes
        /// <summary>
        /// Dictionary containing the list of types that this intance will work with.
        /// </summary>
        private static List<Type> m_KnownTypeList = new List<Type>() { typeof(T) };
        
        /// <summary>
        /// Called by the serializer to get the known types
        /// </summary>
        /// <returns>List of known types</returns>
        private static IEnumerable<Type> GetKnownTypes()
        {
            return m_KnownTypeList;
        }
        #endregion KnownTypes
    }
}
