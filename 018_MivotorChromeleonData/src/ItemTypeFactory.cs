/*
 * Builds data items of one class by reflection, calling a public or non-public instance
 * constructor that matches one of two fixed parameter lists. Each ItemTypeFactory is bound to one
 * cache and one class. New items receive only a name and a parent, while stored items also receive
 * the cache, their identity, version and relation. Exceptions thrown inside those constructors are
 * unwrapped before callers see them. FactoryDictionary falls back to the factory registered for a
 * type's interface when the type has no entry of its own.
 */
namespace Mivotor.Chromeleon.Data
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Reflection;

    using Mivotor.Chromeleon.Data.Common;

    /// <summary>
    /// Creates the items of one item class for a cache: new items by name and parent, and items
    /// already stored in the data source from their stored identity.
    /// </summary>
    internal class ItemTypeFactory
    {
        /// <summary>
        /// The order must match the arguments passed in CreateExistingItem, because constructors
        /// are matched by exact parameter types.
        /// </summary>
        private static readonly Type[] s_ExistingItemSignature =
        {
            typeof(ItemCache), typeof(Guid), typeof(Guid), typeof(long), typeof(string), typeof(IParentItem), typeof(int), typeof(ParentChildRelationType)
        };

        private static readonly Type[] s_NewItemSignature = { typeof(string), typeof(IParentItem) };

        private readonly ItemCache m_Cache;
        private readonly Type m_ClassType;

        public ItemTypeFactory(ItemCache cache, Type classType)
        {
            m_Cache = cache;
            m_ClassType = classType;
        }

        public Type ClassType
        {
            get { return m_ClassType; }
        }

        public IDataItem CreateNewItem(string name, IParentItem parent)
        {
            ConstructorInfo constructor = m_ClassType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, s_NewItemSignature, null);
            // The abstract check is needed because GetConstructor can find a constructor on an
            // abstract class that Invoke still cannot call.
            if (constructor == null || m_ClassType.IsAbstract)
            {
                throw new NotSupportedException(string.Format(CultureInfo.CurrentCulture,
                    Properties.Resources.Error_ItemTypeFactory_CreateNewItem_RequestedTypeCannotBeCreated, m_ClassType.Name));
            }
            return (IDataItem)Invoke(constructor, name, parent);
        }

        public IDataItem CreateExistingItem(Guid id, Guid copiedId, long versionTransactionNumber, string name,
            IParentItem parent, int relativeId, ParentChildRelationType relationType)
        {
            ConstructorInfo constructor = m_ClassType.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, s_ExistingItemSignature, null);
            if (constructor == null)
            {
                // Unlike CreateNewItem, this path has no abstract check and reports a missing
                // constructor rather than NotSupportedException.
                throw new MissingMethodException(m_ClassType.FullName, ".ctor");
            }
            return (IDataItem)Invoke(constructor, m_Cache, id, copiedId, versionTransactionNumber, name, parent, relativeId, relationType);
        }

        private static object Invoke(ConstructorInfo constructor, params object[] arguments)
        {
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e)
            {
                // Callers see the constructor's own exception, or the wrapper itself if there is
                // no inner exception.
                throw e.InnerException ?? e;
            }
        }
    }

    /// <summary>
    /// The item factories of a cache by item interface; an item class finds the factory of the
    /// item type it implements.
    /// </summary>
    internal class FactoryDictionary : Dictionary<Type, ItemTypeFactory>
    {
        public new ItemTypeFactory this[Type type]
        {
            get
            {
                ItemTypeFactory factory;
                if (TryGetValue(type, out factory))
                {
                    return factory;
                }
                // If the interface type has no entry, the base indexer throws
                // KeyNotFoundException.
                return base[ItemTypeCollection.KnownTypes[type].InterfaceType];
            }
        }
    }
}
