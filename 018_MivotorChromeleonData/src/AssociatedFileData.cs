using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;
using System;
using Mivotor.Chromeleon.Data.Exceptions;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// The AssociatedFileData class stores all data for the <see cref="DataStore.AssociatedFiles">AssociatedFiles</see> data store.
    /// </summary>
    [CmDataContract(KnownTypes="GetKnownTypes")]
    public class AssociatedFileData : ItemData
    {
        #region PropertyId string constants and PropertyIds

        /// <summary>
        /// The property id constant for the <see cref="IAssociatedFile.ShortcutPath"/> property.
        /// </summary>
        public const string PropertyShortcutPath = "ShortcutPath";

        #endregion

        /// <summary>
        /// Creates a new <see cref="AssociatedFileData"/> object that is associated with the given item.
        /// </summary>
        /// <param name="item">The DataItem instance to operate on.</param>
        public AssociatedFileData(DataItem item)
            : base(item)
        {
            // A new item always gets non-null extensible data.
            this.ExtensibleData = new ExtensibleAssociatedFileData();
        }
        
        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="data">The <see cref="AssociatedFileData"/> to copy.</param>
        /// <param name="item">The DataItem instance to operate on.</param>
        public AssociatedFileData(AssociatedFileData data, DataItem item)
            : this(data, item, data.IsShortcut)
        {
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="data">The <see cref="AssociatedFileData"/> to copy.</param>
        /// <param name="item">The DataItem instance to operate on.</param>
        /// <param name="shortcut">If <c>true</c>, a shortcut file will be made out of the data to be copied.
        /// Otherwise the data will be copied into a new data file.</param>
        public AssociatedFileData(AssociatedFileData data, DataItem item, bool shortcut)
            : base(data, item)
        {
            // With shortcut set, only the path is copied and FileInfo stays null.
            this.ExtensibleData = new ExtensibleAssociatedFileData(data.ExtensibleAssociatedFileData);

            // If the morphed instance should be a shortcut, use the data's shortcut path as the shortcut path for
            // the instance to move around.
            if (shortcut)
            {
                ShortcutPath = data.ShortcutPath;
            }
            else
            {
                // If the data to be copied is a shortcut, use the shortcut path to point to the same data file.
                if (data.IsShortcut)
                {
                    // Copying a shortcut into a real file makes the copy point at the same target
                    // file; nothing is duplicated.
                    FileInfo = new FileInfo(data.ShortcutPath);
                }
                // If the links come from an item that has already been inserted, use the file that the data
                // itself is pointing to.
                else if (data.Item.Inserted)
                {
                    // An item that is already inserted has a stable backing file, so the copy
                    // refers to it rather than writing a new one.
                    FileInfo = new FileInfo(data.FileInfo.FullName);
                }
                else
                {
                    string newFilename;
                    try
                    {
                        // copy the file to a new temp file.
                        newFilename = Path.GetTempFileName();
                    }
                    catch (IOException ex)
                    {
                        throw new DataException(Common.ErrorMessages.CannotCreateTempFile, ex);
                    }
                    // Create the new file from the sources byte content.
                    IAssociatedFile associatedFile = data.Item as IAssociatedFile;
                    associatedFile.Create(newFilename);
                    // Marks the file as one this instance created, as opposed to the shared files
                    // in the branches above.
                    IsTempFile = true;
                    FileInfo = new FileInfo(newFilename);
                }
            }
        }

        internal string ShortcutPath
        {
            get
            {
                return m_ShortcutPath;
            }
            set
            {
                m_ShortcutPath = value;
            }
        }

        internal FileInfo FileInfo
        {
            get
            {
                return m_FileInfo;
            }
            set
            {
                m_FileInfo = value;
            }
        }

        internal bool IsTempFile
        {
            get
            {
                return m_IsTempFile;
            }
            set
            {
                m_IsTempFile = value;
            }
        }

        internal bool IsShortcut
        {
            get
            {
                // An empty string and null both mean "not a shortcut"; the field defaults to
                // empty.
                return !string.IsNullOrEmpty(ShortcutPath);
            }
        }

        internal ExtensibleAssociatedFileData ExtensibleAssociatedFileData
        {
            get
            {
                return ExtensibleData as ExtensibleAssociatedFileData;
            }
        }

        internal bool IsContentOutdated
        {
            get;
            set;
        }

        #region Implementation details

        internal override ItemData Copy(DataItem newItem)
        {
            return new AssociatedFileData(this, newItem);
        }

        internal ItemData Copy(DataItem newItem, bool shortcut)
        {
            return new AssociatedFileData(this, newItem, shortcut);
        }

        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);

            // Deserialized data without extensible data gets an empty instance, which keeps it
            // non-null as the constructors do.
            if (ExtensibleData == null)
            {
                ExtensibleData = new ExtensibleAssociatedFileData();
            }
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1800:DoNotCastUnnecessarily")]
        private static IEnumerable<Type> GetKnownTypes()
        {
            yield return typeof (ExtensibleAssociatedFileData);
        }
        #endregion

        [CmDataMember(MemberName = PropertyShortcutPath)]
        private string m_ShortcutPath = string.Empty;

        private FileInfo m_FileInfo;
        private bool m_IsTempFile;
    }
}
