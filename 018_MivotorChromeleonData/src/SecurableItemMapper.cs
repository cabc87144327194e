/*
 * Extends lockable item mapping with loading of an item's access control list through an
 * AccessControlMapper. That mapper is created on first use from this mapper's CommandManager and
 * reused afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;

using Mivotor.Chromeleon.Common.UserManagement;
using Mivotor.Chromeleon.Common.UserManagement.AccessControl;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Server;

namespace Mivotor.Chromeleon.Data
{
    internal abstract class SecurableItemMapper : LockableItemMapper
    {
        private AccessControlMapper m_AccessControlMapper;

        protected SecurableItemMapper(DbConnectionAdapter adapter, Type itemType) : base(adapter, itemType)
        {
        }

        public IList<IAccessControlEntry> LoadAccessControl(ISecurableItem item)
        {
            // Connects and checks that the schema can be read before loading the entries by the
            // item's Id.
            ConnectionAdapter.Connect();
            ConnectionAdapter.AssertSchemaReadCompatibility();

            return AccessControlMapper.Load(item.Id);
        }

        protected AccessControlMapper AccessControlMapper
        {
            get
            {
                if (m_AccessControlMapper == null)
                {
                    m_AccessControlMapper = new AccessControlMapper(CommandManager);
                }

                return m_AccessControlMapper;
            }
        }
    }
}
