/*
 * Holds the identity of one data item version as settable properties on top of
 * DataItemVersionDescriptorBase: parent id, item type, version id, type version and CopiedId.
 */
using System;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data
{
    internal class DataItemVersionDescriptor : DataItemVersionDescriptorBase
    {
        public DataItemVersionDescriptor()
        {
        }

        public Guid ParentId
        {
            get;
            set;
        }

        public ItemTypeId TypeId
        {
            get;
            set;
        }

        public Guid VersionId
        {
            get;
            set;
        }

        public Version TypeVersion
        {
            get;
            set;
        }

        public Guid CopiedId
        {
            get;
            set;
        }
    }
}
