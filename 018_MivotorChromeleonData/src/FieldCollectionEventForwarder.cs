using System;

namespace Mivotor.Chromeleon.Data
{
    

    /// <summary>
    /// FieldCollectionEventForwarder is used to register events of nested ICustomFieldCollection objects.
    /// </summary>
    internal class FieldCollectionEventForwarder : NestedEventForwarder
    {
        #region Construction and Destruction

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="propertyName"> Name of the property to be forwarded. </param>
        /// <param name="callback"> Callback to forward event to. </param>
        /// <param name="fieldCollection"> Initial field collection. </param>
        public FieldCollectionEventForwarder(string propertyName, ForwardPropertyEventCallback callback, IFieldCollection fieldCollection)
            : base(propertyName, callback)
        {
            // Checked before subscribing, because the forwarder needs a collection to hook from
            // the start.
            if (fieldCollection == null)
            {
                throw new ArgumentNullException("fieldCollection");
            }

            m_FieldCollection = fieldCollection;
            FieldCollection.CollectionChanged += InnerItemEventRaised;
        }

        #endregion

        #region Public

        public override void ReplaceInnerObject(object innerObject)
        {
            // Anything other than an IFieldCollection becomes null here and is rejected with
            // ArgumentNullException.
            ReplaceCollection(innerObject as IFieldCollection);
        }

        #endregion

        #region Protected

        protected IFieldCollection FieldCollection
        {
            get
            {
                return m_FieldCollection;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (!Disposed)
            {
                if (disposing)
                {
                    // Unsubscribing releases the collection's reference to this forwarder; it
                    // happens only on explicit disposal, not from a finalizer.
                    FieldCollection.CollectionChanged -= InnerItemEventRaised;
                }

                Disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Private

        void ReplaceCollection(IFieldCollection fieldCollection)
        {
            if (fieldCollection == null)
            {
                throw new ArgumentNullException("fieldCollection");
            }

            // Detach from the old collection first so that it stops forwarding events once it has
            // been replaced.
            FieldCollection.CollectionChanged -= InnerItemEventRaised;
            m_FieldCollection = fieldCollection;
            FieldCollection.CollectionChanged += InnerItemEventRaised;
        }
        
        #endregion

        IFieldCollection m_FieldCollection;
    }
}
