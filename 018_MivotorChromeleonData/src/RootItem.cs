/*
 * Acts as the top of the item tree and parents the data source hosts; a host's parent is this
 * item. Attempts to rename, reparent, delete, update or copy it throw. Its Children getter lets
 * the base class load the children and, on the first load only, makes sure a "localhost" host from
 * the RootAdapter is present, even as a non-persistent entry. GetHost looks a host up by name,
 * then by alternative name, then through the adapter, and records the requested name as an
 * alternative name. A single adapter is created lazily, serves both ParentAdapter and
 * ConnectionAdapter, and is disposed with the item's data.
 */
using Mivotor.Chromeleon.Common;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.ServiceModel;
using Mivotor.Chromeleon.Data.Common;
using System.Data.Common;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Chromeleon.Data.Interfaces;
using log4net;
using System.Linq;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Pseudoroot item that parents a list of data source hosts.
    /// </summary>
    public class RootItem : ParentItem<RootItemData>, IRootItem
    {
        /// <summary>
        /// Created on first access through ParentAdapter and disposed in DisposeData; it stays null
        /// until someone asks for an adapter.
        /// </summary>
        private IParentAdapter m_ConnectionAdapter;

        internal RootItem(ItemCache cache, Guid id, Guid copiedId, long versionTransactionNumber,
            string name, IParentItem parent, int relativeId, ParentChildRelationType relationType)
            : base(cache, id, copiedId,versionTransactionNumber, name, parent, relativeId, relationType)
        { }

        #region IDataItem Members

        /// <summary>
        /// Root items cannot be renamed.
        /// </summary>
        public override string Name
        {
            set { throw new InvalidOperationException("Cannot rename root item."); }
        }

        /// <summary>
        /// The root elements chrom: URI.
        /// </summary>
        public override Uri Url
        {
            get
            {
                string url = "chrom:";
                // The current version gets the bare "chrom:" URI; an older version adds its
                // transaction number as a query, e.g. version 42 gives "chrom:?" +
                // DataSourceHost.UriQueryTransactionNumberField + "=42".
                if (VersionTransactionNumber != CurrentVersionTransactionNumber)
                {
                    url += String.Format(CultureInfo.InvariantCulture,
                        "?{0}={1}", DataSourceHost.UriQueryTransactionNumberField, VersionTransactionNumber);
                }
                return new Uri(url);
            }
        }

        /// <summary>
        /// The root item has no parent.
        /// </summary>
        public override IParentItem Parent
        {
            set { throw new InvalidOperationException("The root item cannot have a parent."); }
        }

        /// <summary>
        /// The root item has no data source.
        /// </summary>
        public override IDataSource DataSource
        {
            get { return null; }
        }

        /// <summary>
        /// The root item is not part of a host.
        /// </summary>
        public override IDataSourceHost Host
        {
            get { return null; }
        }

        /// <summary>
        /// The root item cannot be deleted.
        /// </summary>
        public override void Delete()
        {
            throw new InvalidOperationException("The root item cannot be deleted.");
        }

        /// <summary>
        /// The root item has no versioning ancestor.
        /// </summary>
        public override bool HasVersioningAncestor
        {
            get { return false; }
        }
        
        /// <summary>
        /// The root item cannot be updated.
        /// </summary>
        public override void UpdateFrom(IDataItem item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Overrides the default implementation to additionally load
        /// the host list.
        /// </summary>
        public override IChildCollection Children
        {
            get
            {
                try
                {
                    // This is read before base.Children runs, so the localhost check below happens
                    // only on the call that does the first load.
                    bool needInit = !ChildrenLoaded;
                    IChildCollection children = base.Children;
                    //RootItem.Children is expensive operation, 
                    //so we need to load Hosts only once when needInit flag is true
                    if (needInit)
                    {
                        try
                        {
                            var localHost = ((RootAdapter)ConnectionAdapter).LoadChild(typeof(IDataSourceHost), "localhost", this);
                            // A configured host counts as the local host if its Id matches, or if
                            // its name matches ignoring case.
                            bool containsLocalHost = children.Any(child => child.Id == localHost.Id ||
                                                                           String.Equals(child.Name, localHost.Name, StringComparison.OrdinalIgnoreCase));
                            // no local host instance configured?
                            if (!containsLocalHost)
                            {
                                // use a non-persistent instance
                                ((ChildCollection)children).AddInternal(localHost);

                                // The missing-host warning is not logged when running unit tests
                                // or setup.
                                if (!Cache.IsUnitTestInternal && !Cache.IsSetupInternal)
                                {
                                    // warning to observers
                                    Log.Warn(ErrorMessages.LocalDataVaultHostMissing);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // A failure while loading or adding the local host is logged and
                            // ignored, and the children as loaded by the base class are still
                            // returned.
                            Log.ErrorFormat("RootItem.Children\r\n{0}", ex.ExtendedMessage(Environment.StackTrace));
                        }
                    }

                    return children;
                }
                catch (DataDiscoveryClientException ex)
                {
                    // If discovery fails, a fresh collection is built instead of the loaded one,
                    // holding at most the local host.
                    DataItem.Log.Error(ex.Message, ex);
                    ChildCollection children = new ChildCollection(this);
                    try
                    {
                        // best effort to keep "localhost" in the child collection
                        IDataItem localHost = ((RootAdapter)ConnectionAdapter).LoadChild(typeof(IDataSourceHost), "localhost", this);
                        children.AddInternal(localHost);
                    }
                    catch
                    {
                        // ignore
                    }
                    // The fallback collection is stored so later calls reuse it rather than
                    // repeating the failed discovery.
                    ChildrenInternal = children;
                    return children;
                }
            }
        }

        /// <summary>
        /// No redirect info
        /// </summary>
        public override IRedirectInfo RedirectInfo
        {
            get { return RedirectInfoStub.Instance; }
        }

        #endregion IDataItem Members

        #region IRootItem Members

        /// <summary>
        /// Returns the host instance with the given name.
        /// </summary>
        /// <param name="name">the name of the host</param>
        /// <returns>the host with the given name, or <code>null</code> if no instance exists with that name.</returns>
        public IDataSourceHost GetHost(string name)
        {
            var hosts = DataSourceHosts;
            IDataSourceHost host;
            // This first step is a direct lookup of the requested name in the host list.
            if (!hosts.TryGetValue(name, out host))
            {
                // host has been renamed?
                foreach (var h in hosts)
                {
                    // Fallback: a host that lists the requested name among its alternative names,
                    // compared ignoring case, is taken instead.
                    if (h.AlternativeNames.Any(item => 0 == string.Compare(name, item, StringComparison.OrdinalIgnoreCase)))
                    {
                        host = h;
                        break;
                    }
                }
            }

            if (host == null)
            {
                // Neither lookup matched, so the adapter resolves the name. The result must still
                // match a host that is registered in the list.
                host = (IDataSourceHost)((RootAdapter)ConnectionAdapter).LoadChild(typeof(IDataSourceHost), name, this);
                if (!hosts.ContainsKey(host.Name))
                {
                    // A host that the adapter returns but that is missing from the host list is
                    // reported as an unregistered data server.
                    throw new DataAdapterException(String.Format(CultureInfo.CurrentCulture, ErrorMessages.UnregisteredDataServer, name));
                }
                var duplicate = hosts[host.Name];
                // If the registered entry with that name has a different Id, the error is logged
                // and the registered instance wins, so callers always get the object held in the
                // list.
                if (duplicate.Id != host.Id)
                {
                    DataItem.Log.ErrorFormat(CultureInfo.CurrentCulture, ErrorMessages.DuplicateHostName2, name, host.Id, duplicate.Id);
                    host = duplicate;
                }

                // This comparison is case-sensitive. For example, asking for "LAB1" when the host
                // is named "Lab1" still records "LAB1" as an alternative name.
                if (String.Compare(name, host.Name) != 0)
                {
                    // host lives under a different name
                    // change the host name
                    if (!host.AlternativeNames.Any(item => 0 == string.Compare(name, item, StringComparison.OrdinalIgnoreCase)))
                    {
                        // After the name is recorded, the next GetHost call with the same name is
                        // resolved by the alternative-name loop and does not reach the adapter.
                        var dsHost = host as DataSourceHost;
                        dsHost.AlternativeNameList.Add(name);
                    }
                }
            }

            return host;
        }

        /// <summary>
        /// Returns the list of data source hosts that are children of this instance.
        /// </summary>
        public IDataSourceHostList DataSourceHosts
        {
            // This goes through Children, so the first access also runs the localhost check in the
            // Children getter.
            get { return this.Children.DataSourceHosts; }
        }

        #endregion IRootItem Members

        internal IParentAdapter ParentAdapter
        {
            get
            {
                // The adapter is built only once from the item cache; ConnectionAdapter returns
                // the same instance.
                if (m_ConnectionAdapter == null)
                    m_ConnectionAdapter = new RootAdapter(Cache);
                return m_ConnectionAdapter;
            }
        }

        /// <summary>
        /// The root contributes an empty path segment, and OldUrl and OldPath return the current
        /// values.
        /// </summary>
        internal override string Path
        {
            get { return string.Empty; }
        }

        internal override Uri OldUrl
        {
            get { return Url; }
        }

        internal override string OldPath
        {
            get { return Path; }
        }

        internal override DataSource DataSourceInternal
        {
            get { return null; }
        }
        internal override void DisposeData()
        {
            base.DisposeData();
            // The adapter is disposed only if it was created and implements IDisposable.
            IDisposable c = m_ConnectionAdapter as IDisposable;
            if (c != null)
            {
                c.Dispose();
            }
        }

        protected override bool IsPersistent
        {
            get { return true; }
        }

        internal override IConnectionAdapter ConnectionAdapter
        {
            get { return ParentAdapter; }
        }

        internal override bool HadVersioningAncestor
        {
            get { return false; }
        }

        protected override IList<IDataItemVersionInfo> LoadRawVersionInfoList()
        {
            // The root reports exactly one version entry, numbered 1, because the list is not
            // loaded from storage.
            DataItemVersionInfo versionInfo = new DataItemVersionInfo(1);
            List<IDataItemVersionInfo> list = new List<IDataItemVersionInfo>() { versionInfo };
            return list;
        }

        /// <summary>
        /// Change events from the hosts are not passed further up, since the root has no parent.
        /// </summary>
        protected override bool ForwardChildItemChangedEvents
        {
            get { return false; }
        }

        protected override RootItemData NewData()
        {
            return new RootItemData(this);
        }

        protected override void ReloadChildrenImplementation(bool forceDispose)
        {
            // Reloading only disposes the child collection. The forceDispose flag is not
            // consulted.
            DisposeChildCollection();
        }

        internal override DataItem CopyItemNoVersions(IParentItem parent, string name, Predicate<IDataItem> copyChild,
            CopyProgressCallback progressCallback, DataItem.CopyAborted copyAborted)
        {
            throw new NotSupportedException();
        }

        protected override IDataItem CopyVersion(Guid id, IParentItem parent, string name,
            IDataItemVersionInfo versionInfo)
        {
            throw new NotSupportedException("Copying the root item is not supported.");
        }

        protected override IDataItem CopyVersion(long versionTransactionNumber, IParentItem parent)
        {
            throw new NotSupportedException("Copying a root item is not supported.");
        }

        protected override ISequence SequenceInternal
        {
            get { return null; }
        }

        internal override ISequence OldSequence
        {
            get { return null; }
        }
    }
}
