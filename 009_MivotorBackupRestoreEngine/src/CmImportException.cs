using System;
using System.Runtime.Serialization;
using System.Xml;
using Mivotor.BackupRestore.Engine.Properties;

namespace Mivotor.BackupRestore.Engine
{
    /// <summary>
    /// Exception thrown when there is an error during item import.
    /// </summary>
    [Serializable]
    public class CmImportException : Exception
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CmImportException"/> class.
        /// </summary>
        public CmImportException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmImportException"/> class with a specified error message.
        /// </summary>
        /// <param name="message">The message describing the error.</param>
        public CmImportException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmImportException"/> class with a specified error message
        /// and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The message describing the error.</param>
        /// <param name="inner">The exception that is the cause of the current exception.</param>
        /// If the innerException parameter 
        /// is not a null reference, the current exception is raised in a 
        /// <code>catch</code> block that handles the inner exception. 
        public CmImportException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmImportException"/> class with the optionally
        /// specified exception and <see cref="XmlNode"/>.
        /// </summary>
        /// <param name="inner">The exception. May be null.</param>
        /// <param name="node">The Chromeleon 7 archive node that could not be restored.</param>
        public CmImportException(Exception inner, XmlNode node)
            : this(Resource.ErrorOccurredDuringImport, inner, node)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CmImportException"/> class with the optionally
        /// specified exception and <see cref="XmlNode"/>.
        /// </summary>
        /// <param name="message">The error message string</param>
        /// <param name="inner">The exception. May be null.</param>
        /// <param name="node">The Chromeleon 7 archive node that could not be restored.</param>
        public CmImportException(string message, Exception inner, XmlNode node)
            : base(message, inner)
        {
            // Each property checks the node on its own, so a null node gives empty strings for all
            // three. The extension methods run only on a non-null node, and what they return for a
            // node lacking that data is up to them.
            ArchivedItemFilename = node != null ? node.GetFileName() : string.Empty;
            // ItemName holds the node's name as reported by GetName, such as "Data".
            ItemName = node != null ? node.GetName() : string.Empty; 
            // ItemType comes from the archive node here, unlike the export error, which takes the
            // runtime class name of the data item.
            ItemType = node != null ? node.GetItemType() : string.Empty;
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Gets the name of the node that could not be restored (e.g. "Data").
        /// </summary>
        public string ItemName { get; private set; }

        /// <summary>
        /// Gets the archived item filename that could not be restored.
        /// </summary>
        public string ArchivedItemFilename { get; private set; }

        /// <summary>
        /// Gets the type of item that could not be restored.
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
            // The base call comes first so the standard exception fields are stored. The keys
            // added below must stay distinct from the base class keys.
            base.GetObjectData(info, context);
            // The key strings match the property names, and any code reading the data back must
            // use the same strings. The values are null when a constructor without a node was
            // used.
            info.AddValue("ItemName", ItemName);
            info.AddValue("ArchivedItemFilename", ArchivedItemFilename);
            // ItemType uses the same key as in the export error. The two types are serialized
            // separately, so the shared name does not collide.
            info.AddValue("ItemType", ItemType);
        }

        #endregion Serialization
    }


}
