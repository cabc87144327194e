/*
 * Records which parts of the user-management data have changed and not yet been saved. Two flags
 * cover core and management data as a whole. Five per-org-unit sets track org unit data, org unit
 * extensions, global policies, tags and privileged actions by org unit Guid. Callers mark entries
 * with the Set methods and read them back through the Is methods or the Dirty enumerations. An
 * entry is cleared by calling its Set method with dirty set to false.
 */
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Common.UserManagement;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.XmlModule
{
    //*****************************************************************************************
    internal class DataDirtyMarker
    {
        public DataDirtyMarker()
        {
            // Each dictionary is used as a set of org unit ids: only the presence of a key
            // matters, and the stored value is always 1.
            this.m_DirtyOrgUnits = new Dictionary<Guid, int>();
            this.m_DirtyOrgUnitExtensions = new Dictionary<Guid, int>();
            this.m_DirtyGlobalPolicies = new Dictionary<Guid, int>();
            this.m_DirtyTags = new Dictionary<Guid, int>();
            this.m_DirtyPrivilegedActions = new Dictionary<Guid, int>();
        }
        //-----------------------------------------------------------------------------------------
        public bool CoreDataDirty
        {
            get
            {
                return this.m_CoreDataDirty;
            }

            set
            {
                this.m_CoreDataDirty = value;
            }
        }
        //-----------------------------------------------------------------------------------------
        public bool ManagementDataDirty
        {
            get
            {
                return this.m_ManagementDataDirty;
            }

            set
            {
                this.m_ManagementDataDirty = value;
            }
        }
        //-----------------------------------------------------------------------------------------
        public IEnumerable<Guid> DirtyOrgUnits
        {
            // Returns the live key collection, not a snapshot. Changing the same set while
            // enumerating it, for example by clearing a flag with SetOrgUnitDataDirty(id, false),
            // makes the enumerator throw InvalidOperationException, so callers that clear entries
            // in a loop must copy the keys first.
            get
            {
                return this.m_DirtyOrgUnits.Keys;
            }
        }
        //-----------------------------------------------------------------------------------------
        public IEnumerable<Guid> DirtyOrgUnitExtensions
        {
            get
            {
                return this.m_DirtyOrgUnitExtensions.Keys;
            }
        }
        //-----------------------------------------------------------------------------------------
        public IEnumerable<Guid> DirtyGlobalPolicies
        {
            get
            {
                return this.m_DirtyGlobalPolicies.Keys;
            }
        }
        //-----------------------------------------------------------------------------------------
        public IEnumerable<Guid> DirtyTags
        {
            get
            {
                return this.m_DirtyTags.Keys;
            }
        }
        //-----------------------------------------------------------------------------------------
        public IEnumerable<Guid> DirtyPrivilegedActions
        {
            get
            {
                return this.m_DirtyPrivilegedActions.Keys;
            }
        }
        //-----------------------------------------------------------------------------------------
        public bool IsOrgUnitDataDirty(Guid orgUnitId)
        {
            // True only if the id was marked and has not been cleared since; an id that was never
            // marked reports false.
            return this.m_DirtyOrgUnits.ContainsKey(orgUnitId);
        }
        //-----------------------------------------------------------------------------------------
        public void SetOrgUnitDataDirty(Guid orgUnitId, bool dirty)
        {
            // Marking is idempotent: setting an already-dirty id overwrites the same key with 1,
            // so marking twice and then clearing once leaves it clean. Clearing an id that was
            // never marked does nothing, since Remove just returns false.
            if (dirty)
                this.m_DirtyOrgUnits[orgUnitId] = 1;
            else
                this.m_DirtyOrgUnits.Remove(orgUnitId);
        }
        //-----------------------------------------------------------------------------------------
        public void SetOrgUnitDataDirty(Guid orgUnitId)
        {
            // Shorthand for marking dirty; there is no single-argument form for clearing.
            this.SetOrgUnitDataDirty(orgUnitId, true);
        }
        //-----------------------------------------------------------------------------------------
        public void SetOrgUnitExtensionDataDirty(Guid orgUnitId, bool dirty)
        {
            // Uses the same set semantics as SetOrgUnitDataDirty, applied to the extension set,
            // which is kept separate from the org unit data set.
            if (dirty)
                this.m_DirtyOrgUnitExtensions[orgUnitId] = 1;
            else
                this.m_DirtyOrgUnitExtensions.Remove(orgUnitId);
        }
        //-----------------------------------------------------------------------------------------
        public void SetOrgUnitExtensionDataDirty(Guid orgUnitId)
        {
            this.SetOrgUnitExtensionDataDirty(orgUnitId, true);
        }
        //-----------------------------------------------------------------------------------------
        public bool IsOrgUnitGlobalPoliciesDirty(Guid orgUnitId)
        {
            // Reads the global-policies set only, so an org unit whose main data is dirty is not
            // reported here.
            return this.m_DirtyGlobalPolicies.ContainsKey(orgUnitId);
        }
        //-----------------------------------------------------------------------------------------
        public void SetOrgUnitGlobalPoliciesDirty(Guid orgUnitId, bool dirty)
        {
            if (dirty)
                this.m_DirtyGlobalPolicies[orgUnitId] = 1;
            else
                this.m_DirtyGlobalPolicies.Remove(orgUnitId);
        }
        //-----------------------------------------------------------------------------------------
        public void SetOrgUnitGlobalPoliciesDirty(Guid orgUnitId)
        {
            this.SetOrgUnitGlobalPoliciesDirty(orgUnitId, true);
        }
        //-----------------------------------------------------------------------------------------
        public void SetTagsDirty(Guid orgUnitId, bool dirty)
        {
            // Tags and privileged actions have no Is query; their state can only be read through
            // DirtyTags and DirtyPrivilegedActions.
            if (dirty)
                this.m_DirtyTags[orgUnitId] = 1;
            else
                this.m_DirtyTags.Remove(orgUnitId);
        }
        //-----------------------------------------------------------------------------------------
        public void SetTagsDirty(Guid orgUnitId)
        {
            this.SetTagsDirty(orgUnitId, true);
        }
        //-----------------------------------------------------------------------------------------
        public void SetPrivilegedActionsDirty(Guid orgUnitId, bool dirty)
        {
            // Follows the same add-or-remove pattern as the other sets, keyed by org unit id.
            if (dirty)
                this.m_DirtyPrivilegedActions[orgUnitId] = 1;
            else
                this.m_DirtyPrivilegedActions.Remove(orgUnitId);
        }
        //-----------------------------------------------------------------------------------------
        public void SetPrivilegedActionsDirty(Guid orgUnitId)
        {
            this.SetPrivilegedActionsDirty(orgUnitId, true);
        }
        //-----------------------------------------------------------------------------------------
        private Dictionary<Guid, int> m_DirtyOrgUnits;
        /// <summary>
        /// All five sets start empty in the constructor and are never replaced, so the Dirty
        /// enumerations never return null.
        /// </summary>
        private Dictionary<Guid, int> m_DirtyOrgUnitExtensions;
        private Dictionary<Guid, int> m_DirtyGlobalPolicies;
        private Dictionary<Guid, int> m_DirtyTags;
        private Dictionary<Guid, int> m_DirtyPrivilegedActions;
        /// <summary>
        /// Whole-area flags that start false and stay set until a caller assigns false through the
        /// property. The per-org-unit sets do not affect them.
        /// </summary>
        private bool m_CoreDataDirty;
        private bool m_ManagementDataDirty;
    }
}
