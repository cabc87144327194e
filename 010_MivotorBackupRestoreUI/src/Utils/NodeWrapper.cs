using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.BackupRestore.UI.Utils
{
    /// <summary>
    /// Wrape th REST data items in a .NET type we can use
    /// for binding.  Do as little casting as possible.
    /// </summary>
    internal class NodeWrapper
    {
        public NodeWrapper(IDataItem item)
        {
            ItemUrl = item.Url;
            ItemName = item.Name;
            // Throws KeyNotFoundException when the item's runtime type is missing from KnownTypes.
            ItemType = ItemTypeCollection.KnownTypes[item.GetType()];
        }

        public Uri ItemUrl { get; private set; }
        public string ItemName { get; private set; }
        public ItemType ItemType { get; private set; }

        public override string ToString()
        {
            return ItemName;
        }
    }

    /// <summary>
    /// Wraps a injection node into a .NET class so that
    /// we can use it in data binding for the treeview
    /// </summary>
    internal class InjectionNodeWrapper : NodeWrapper
    {
        public InjectionNodeWrapper(IInjection item) 
            : base(item)
        {
            // Raw type values that have no matching SampleType member map to SampleType.Unknown
            // instead of an undefined enum value.
            SampleType = (item.Type.Value.HasValue && Enum.IsDefined(typeof (SampleType), (int) item.Type.Value.Value)) ? (SampleType) (int) item.Type.Value.Value : SampleType.Unknown;
        }

        public SampleType SampleType { get; set; }
    }

    internal class SpectraLibraryNodeWrapper : NodeWrapper
    {
        public SpectraLibraryNodeWrapper(SpectraLibrary item)
            : base(item)
        {
            SpectraLibrary = item;
        }

        public SpectraLibrary SpectraLibrary { get; set; }
    }

    /// <summary>
    /// common base class for nodes that have children (folder, lists, etc)
    /// </summary>
    internal class NodeWrapperParent : NodeWrapper
    {
        /// <summary>
        /// Holds the children in insertion order; RemoveChild removes only the first match by
        /// Equals.
        /// </summary>
        private readonly List<NodeWrapper> m_Children = new List<NodeWrapper>();

        public NodeWrapperParent(IDataItem item) : base(item) {}

        public void AddChild(NodeWrapper child)
        {
            m_Children.Add(child);
        }

        public void RemoveChild(NodeWrapper child)
        {
            m_Children.Remove(child);
        }

        public IEnumerable<NodeWrapper> Children
        {
            get { return m_Children; }
        }
    }
}
