/*
 * Builds a bindable, sorted list of every data vault offered by the data source hosts in the item
 * cache, and decides which vaults may be shown. The constructor turns change notifications off,
 * fills the backing list directly, sorts it with SortComparer and raises one reset so bound
 * controls refresh once. Notifications stay off afterwards. Assigning SortComparer re-sorts the
 * list in place.
 */
namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;

    using Mivotor.Chromeleon.Common.UserManagement.Logon;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Common.Utilities;
    
    public class DataVaultBindingList : SafeBindingList<IDataSource>
    {
        public DataVaultBindingList()
        {
            // set to false so we don't fire events during initialization
            RaiseListChangedEvents = false;
            RaiseListChangedForNewSubscribers = false;

            Initialize();
        }

        /// <summary>
        /// Favorites and local vaults are always shown. Otherwise a vault is shown when the org
        /// unit policy allows local vaults of remote systems, when it is a multi-user vault, or
        /// when user mode is on and the user holds the security-settings privilege. Any exception
        /// during these checks yields true, so a failed lookup shows the vault rather than hiding
        /// it.
        /// </summary>
        public static bool CanShowDataVault(IDataSource dataVault)
        {
            bool showIt;

            try
            {
                // say yes if it's local or has been identified as a favorite
                if (dataVault.IsFavorite() || dataVault.IsLocal())
                {
                    return true;
                }

                showIt = LogonData.GetEffectiveGlobalPoliciesOfOrgUnit(LogonData.ActiveOrgUnitId).ShowLocalDataVaultsOfRemoteSystems ||
                    dataVault.IsMultiUserVault ||
                    (LogonData.IsUserModeEnabled && LogonData.HasPrivilegeForOrgUnit("ModifyGlobalSecuritySettings", null));
            }
            catch
            {
                showIt = true;
            }

            return showIt;
        }

        /// <summary>
        /// Ignores the property and direction arguments. The order comes only from SortComparer,
        /// applied to the backing list in place, so no ListChanged event is raised here.
        /// </summary>
        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            DataVaultList.Sort(this.SortComparer);
        }

        private List<IDataSource> m_DataVaultList;
        private List<IDataSource> DataVaultList
        {
            get
            {
                // Caches the protected Items collection as a List so it can be sorted and
                // range-filled directly, without per-item add notifications.
                return m_DataVaultList ?? (m_DataVaultList = this.Items as List<IDataSource>);
            }
        }

        private IComparer<IDataSource> m_SortComparer;

        protected override bool SupportsSortingCore
        {
            get { return true; }
        }

        public IComparer<IDataSource> SortComparer
        {
            get
            {
                if (m_SortComparer == null)
                {
                    m_SortComparer = new DataVaultSortComparer();
                }
                return m_SortComparer;
            }
            // Assigning the same instance does nothing. Assigning a different non-null comparer
            // re-sorts at once. Assigning null lets the getter create a fresh default comparer on
            // the next read.
            set
            {
                if (value != m_SortComparer)
                {
                    m_SortComparer = value;
                    if (m_SortComparer != null)
                    {
                        ApplySortCore(SortPropertyCore, SortDirectionCore);
                    }
                }
            }
        }

        private void Initialize()
        {
            this.Clear();

            // Each host is read separately and its exceptions are swallowed, so one failing host
            // leaves out only its own vaults.
            foreach (var host in ItemCache.RootItem.DataSourceHosts)
            {
                try
                {
                    DataVaultList.AddRange(host.DataSources);
                }
                catch{ }
            }

            this.ApplySortCore(SortPropertyCore, SortDirectionCore);

            // Notifications are on only around ResetBindings, so subscribers see exactly one reset
            // before they are switched off again.
            RaiseListChangedEvents = true;
            ResetBindings();
            RaiseListChangedEvents = false;
        }
    }
}
