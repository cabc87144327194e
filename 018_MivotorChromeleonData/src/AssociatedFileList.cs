#region +++ using directives +++
using System;

using Mivotor.Chromeleon.Data.Common;
using Mivotor.Common.Serialization;
using System.Collections.Generic;
#endregion

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a list of associated files in a Chromeleon data base.
    /// </summary>

    [CmDataContractAttribute(KnownTypes = "GetKnownTypes")]
    public class AssociatedFileList : SortableItemList<IAssociatedFile>, IAssociatedFileList
    {
        #region ++++ constructors ++++
        /// <summary>
        /// The constructor must stay internal, non-public and take exactly these four parameters,
        /// because ChildCollection finds and invokes it by reflection with that signature.
        /// </summary>
        internal AssociatedFileList
        (
            ChildCollection masterCollection,
            int minCount,
            int maxCount,
            ParentChildRelationType relationType
        )
            : base(masterCollection, minCount, maxCount, relationType)
        {
            
        }
        #endregion

        #region static 
        private static List<Type> m_KnownTypeList = new List<Type>()
        {
            typeof(AssociatedFile)
        };
        #endregion 

        #region ++++ methods ++++
        /// <summary>
        /// Returns the file with the provided 
        /// name if this file is present in the list, 
        /// otherwise null will be returned.
        /// </summary>
        /// <param name="name">
        /// Name of the file.
        /// </param>
        /// <returns>
        /// Return the file with the provided 
        /// name if this file is present in the list, 
        /// otherwise null will be returned.
        /// </returns>
        public IAssociatedFile GetFileByName(string name)
        {
            foreach (IAssociatedFile file in List)
            {
                // Items without a name are skipped. The comparison is ordinal and case-sensitive,
                // and a null argument never matches.
                if (file.Name != null && 
                    file.Name.Equals(name))
                    return file;
            }
            return null;
        }
        #endregion

        #region Serialization & XML attributes

        #region ++++ methods ++++
        /// <summary>
        /// This is named in the data contract attribute as the provider of known types, so renaming
        /// it breaks serialization.
        /// </summary>
        static IEnumerable<Type> GetKnownTypes()
        {
            return m_KnownTypeList;
        }
        #endregion 

        #region ++++ ICmSerializable Members ++++
        public void ReadFrom(ICmSerializationSource source)
        {
            IEnumerable<ICmSerializationSource> children = source.SubSources;
            foreach (ICmSerializationSource child in children)
            {
                // Only sub sources named "AssociatedFile" are read, and any other child elements
                // are ignored. This must match the name written by WriteTo.
                if (child.Name == "AssociatedFile")
                {
                    IAssociatedFile file = child.ReadKnownObject
                        <IAssociatedFile>(String.Empty, true);
                    // Each file goes through the normal Add path, so the list's count limits and
                    // other rules apply while reading.
                    this.Add(file);
                }
            }
        }
        public void WriteTo(ICmSerializationTarget target)
        {
            foreach (IAssociatedFile file in this)
            { 
                 // Each file gets its own "AssociatedFile" sub target so that ReadFrom can find it
                 // again by that name.
                 target.AddSubTarget("AssociatedFile").WriteObject(
                     string.Empty, file);
            }
        }
        #endregion
        #endregion    
    }
}
