using System;
using System.Runtime.Serialization;
using Mivotor.BackupRestore.Engine.Properties;
using Mivotor.Chromeleon.Data;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Exception thrown when there is an error during item export.
    /// </summary>
    [Serializable]
    public class CmExportException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CmExportException"/> class.
        /// </summary>
        public CmExportException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmExportException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message describing the error.</param>
        public CmExportException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmExportException"/> class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message describing the error.</param>
        /// <param name="inner">The exception that is the cause of the current exception.</param>
        /// If the innerException parameter 
        /// is not a null reference, the current exception is raised in a 
        /// <code>catch</code> block that handles the inner exception. 
        public CmExportException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmExportException"/> class
        /// with the optionally specified exception and <see cref="IDataItem"/> instance.
        /// </summary>
        /// <param name="inner">The exception. May be null.</param>
        /// <param name="item">The Chromeleon 7 data item that could not be exported. May be null.</param>
        public CmExportException(Exception inner, IDataItem item)
            : this(Resource.ErrorOccurredDuringSendTo, inner, item)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmExportException"/> class
        /// with the optionally specified exception and <see cref="IDataItem"/> instance.
        /// </summary>
        /// <param name="message">The error message string</param>
        /// <param name="inner">The exception. May be null.</param>
        /// <param name="dataItem">The Chromeleon 7 data item that could not be exported.</param>
        public CmExportException(string message, Exception inner, IDataItem dataItem)
            : base(message, inner)
        {
            // A null item and an item with a null Url both give an empty string, so this
            // constructor never leaves ItemUri null. The constructors that take no item leave both
            // properties null.
            ItemUri = dataItem != null && dataItem.Url != null ? dataItem.Url.ToString() : string.Empty;
            // GetType() returns the runtime class, so this records the concrete class name without
            // its namespace, never the IDataItem interface name.
            ItemType = dataItem != null ? dataItem.GetType().Name : string.Empty; 
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the item URI.
        /// </summary>
        public string ItemUri { get; private set; }
        /// <summary>
        /// Gets the type of item that could not be exported.
        /// </summary>
        public string ItemType { get; private set; }

        #endregion Properties

        #region Serialization


        /// <summary>
        /// When overridden in a derived class, see <see cref="M:System.Exception.GetObjectData(System.Runtime.Serialization.SerializationInfo,System.Runtime.Serialization.StreamingContext)"/> for more info.
        /// </summary>
        /// <param name="info">The <see cref="T:System.Runtime.Serialization.SerializationInfo"/> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="T:System.Runtime.Serialization.StreamingContext"/> that contains contextual information about the source or destination.</param>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base call comes first so the message, inner exception and stack trace are
            // stored. The keys added below must not clash with the names the base class uses.
            base.GetObjectData(info, context);
            // The key strings match the property names. Any code reading this data back must use
            // the same strings, so renaming a key breaks existing serialized data. The value may
            // be null when a constructor without an item was used.
            info.AddValue("ItemUri", ItemUri);
            info.AddValue("ItemType", ItemType);
        }

        #endregion Serialization
    }


}
