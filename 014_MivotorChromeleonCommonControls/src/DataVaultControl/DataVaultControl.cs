/*
 * Lets the user pick a data source from a drop-down list and reports each change of selection
 * through SelectedDataSourceChanged. The list is built on a thread-pool thread:
 * DoRefreshDataSourceList takes a static lock, points ItemCache.Current at the cache shared by all
 * instances, then RefreshDataSourceList fills the combo box in stages, each stage marshalled to
 * the UI thread through ControlHelper.SafeInvoke. GetDataVaultItemList walks every host and data
 * source in the cache, filters them by the Show* properties and DataSourceFilter, and raises
 * progress messages that appear as the combo box text. Refreshes have no effect until OnLoad has
 * created the shared cache and set m_Initialized. Disposing an instance disposes that shared
 * cache.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mivotor.Chromeleon.CommonControls.Properties;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Configuration;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Data.Common.Exceptions;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.CommonControls.DataVaultControl
{
    /// <summary>
    /// This control can be used to select a data source.
    /// </summary>
    public partial class DataVaultControl : UserControl
    {
        /// <summary>
        /// Static, so refreshes from every instance of the control run one at a time, not just
        /// refreshes within one instance.
        /// </summary>
        private static readonly Object SyncLock = new Object();
        /// <summary>
        /// Keys into m_DataSourceImageList; RefreshDataSourceImages looks images up by these keys,
        /// so the keys must match those added in InitializeDataSourceImageList.
        /// </summary>
        private const string Cm7DataSource = "cm7";
        private const string Cm6DataSource = "cm6";
        private const string NotAvailableDataSource = "notAvail";
        private const string None = "unknown";

        /// <summary>
        /// Raised if the currently selected data source changes.
        /// </summary>
        public event EventHandler<DataVaultChangedEventArgs> SelectedDataSourceChanged;

        /// <summary>
        /// Raised if the progress of updating the data sources changes
        /// </summary>
        private event EventHandler<ProgressEventArg> ProgressChanged;

        /// <summary>
        /// Set only in OnLoad. Until then RefreshDataSourceList returns at once, so property
        /// changes made during construction queue refreshes that do nothing.
        /// </summary>
        private bool m_Initialized;
        /// <summary>
        /// False while a refresh is running. Set to true when the refresh finishes, and also when
        /// it returns early.
        /// </summary>
        private bool m_IsReloaded;
        private bool m_ShowControllerVaults;
        private bool m_ShowLockedDataSources;
        private bool m_ShowCm6DataSources;
        
        /// <summary>
        /// Written by IsLocked on a pool thread and read by GetDataVaultItemList after the wait. It
        /// is preset to true, so a lock check that doesn't finish in time leaves the source counted
        /// as locked.
        /// </summary>
        private bool m_IsLockedDataSource;
        /// <summary>
        /// One cache shared by every instance. The constructor resets it to null, OnLoad replaces
        /// it, and Dispose disposes and clears it.
        /// </summary>
        private static ItemCache s_ControlItemCache;

        /// <summary>
        /// Constructor
        /// </summary>
        public DataVaultControl()
        {
            // Must come before InitializeDataSourceImageList, because that method fills the image
            // list this call creates.
            InitializeComponent();
            DataSourceFilter = DataVaultFilterOption.All;
            // The backing field starts false, so this assignment goes through the setter and
            // queues a refresh. The two assignments after it match their defaults and trigger
            // nothing.
            ShowCm6DataSources = true;
            ShowControllerVaults = false;
            ShowLockedDataSources = false;
            m_Initialized = false;
            m_IsReloaded = false;
            s_ControlItemCache = null;
            InitializeDataSourceImageList();
        }

        /// <summary>
        /// Gets/sets whether locked data sources can be selected
        /// </summary>
        public bool ShowLockedDataSources
        {
            get
            {
                return m_ShowLockedDataSources;
            }
            set
            {
                // Only a real change triggers a refresh, so setting the same value again doesn't
                // restart the slow scan of every data source.
                if (m_ShowLockedDataSources != value)
                {
                    m_ShowLockedDataSources = value;
                    RefreshDataSourceList();
                }
            }
        }

        /// <summary>
        /// Gets/sets whether Cm6.8 data sources can be selected
        /// </summary>
        public bool ShowCm6DataSources
        {
            get
            {
                return m_ShowCm6DataSources;
            }
            set
            {
                if (m_ShowCm6DataSources != value)
                {
                    m_ShowCm6DataSources = value;
                    RefreshDataSourceList();
                }
            }
        }

        /// <summary>
        /// Gets/sets whether a controller vault can be selected. This includes the
        /// "Controller Vault" and the "CSM Controller Vault". Default value is false.
        /// </summary>
        public bool ShowControllerVaults
        {
            get
            {
                return m_ShowControllerVaults;
            }
            set
            {
                if (m_ShowControllerVaults != value)
                {
                    m_ShowControllerVaults = value;
                    RefreshDataSourceList();
                }
            }
        }

        /// <summary>
        /// Gets/sets the initial data vault URL. If the user chooses not to change the selected data vault,
        /// then the initial data vault will not change.
        /// </summary>
        public Uri InitialDataVaultUrl { get; set; }

        /// <summary>
        /// Controls which items will be added to the data source list. The default is AllDataVaults
        /// </summary>
        public DataVaultFilterOption DataSourceFilter { get; set; }

        /// <summary>
        /// Gets/sets the currently selected data source
        /// </summary>
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Uri SelectedDataSource
        {
            get
            {
                DataVaultUiWrapper wrapper = m_DataSourcesComboBox.SelectedItem as DataVaultUiWrapper;
                if(null == wrapper)
                {
                    return null;
                }
                return wrapper.Url;
            }
            set
            {
                // Before the handle exists the value is ignored, since SafeInvoke has no window to
                // marshal to.
                if (m_DataSourcesComboBox.IsHandleCreated)
                {
                    ControlHelper.SafeInvoke(m_DataSourcesComboBox, delegate
                    {
                        DataVaultUiWrapper dataSourceUiWrapper = new DataVaultUiWrapper(value);

                        // Matching uses the wrappers' Equals, so a URL already in the list is just
                        // selected and no refresh is needed.
                        foreach (DataVaultUiWrapper dataVaultUiWrapper in (from object item in m_DataSourcesComboBox.Items select item as DataVaultUiWrapper).Where(wrapper => null != wrapper && wrapper.Equals(dataSourceUiWrapper)))
                        {
                            // A listed source whose type is still unknown is checked again before
                            // selection, so it can change status if it has come online since.
                            if (dataVaultUiWrapper.IsUnknownDataSourceType)
                            {
                                dataVaultUiWrapper.CheckAvailability();
                            }
                            m_DataSourcesComboBox.SelectedItem = dataVaultUiWrapper;
                            return;
                        }

                        // The URL is not in the list yet. A full refresh is queued with it, and
                        // GetDataVaultItemList places it first among the new items.
                        ThreadPool.QueueUserWorkItem(DoRefreshDataSourceList, dataSourceUiWrapper);
                    });
                }
            }
        }

        /// <summary>
        /// Gets control item cache
        /// </summary>
        [DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public static ItemCache ControlItemCache
        {
            get
            {
                if (null == s_ControlItemCache)
                {
                    s_ControlItemCache = new ItemCache();
                }

                return s_ControlItemCache;
            }
        }

        /// <summary>
        /// Check if the data source list is reloaded
        /// </summary>
        public bool IsReloaded
        {
            get { return m_IsReloaded; }
        }

        /// <summary>
        /// Refresh the current list of available data sources and adds a data source that
        /// is marked as selected. If an item is marked as selected, no repaint is performed.
        /// </summary>
        private void RefreshDataSourceList(DataVaultUiWrapper dataSourceUiWrapper)
        {
            // Callers can poll IsReloaded to tell whether this rebuild has finished.
            m_IsReloaded = false;
            if (!m_Initialized || this.DesignMode)
            {
                return;
            }

            if (this.m_DataSourcesComboBox != null)
            {
                // Read before the list is cleared so the user's choice can be restored after the
                // rebuild.
                DataVaultUiWrapper selectedWrapper = m_DataSourcesComboBox.SelectedItem as DataVaultUiWrapper;
                if (this.m_DataSourcesComboBox.IsHandleCreated)
                {
                    ControlHelper.SafeInvoke(this.m_DataSourcesComboBox, delegate
                    {
                        m_DataSourcesComboBox.Items.Clear();
                        m_DataSourcesComboBox.DisplayMember = "DisplayName";
                        m_DataSourcesComboBox.ValueMember = "DisplayName";
                        m_DataSourcesComboBox.Items.Clear();
                    });
                    // The first stage, on the UI thread, lists only the initial URL, so the box
                    // shows something while the slow scan below runs on the pool thread.
                    DataVaultUiWrapper wrapper = new DataVaultUiWrapper(InitialDataVaultUrl);
                    if (!wrapper.IsNullItem())
                    {
                        wrapper.CheckAvailability();
                    }
                    // Items.Add here and the selection changes below run inside SafeInvoke on the
                    // UI thread.
                    ControlHelper.SafeInvoke(this.m_DataSourcesComboBox, delegate
                    {
                        m_DataSourcesComboBox.Items.Add(wrapper);
                        if (null != selectedWrapper)
                        {
                            bool multipleLocalFoundInList = false;
                            // Selects the first entry equal to the old selection. If none exists,
                            // the old wrapper is appended and selected so the user's choice
                            // survives the clear.
                            foreach (DataVaultUiWrapper comboBoxItem in (from object item in m_DataSourcesComboBox.Items select item as DataVaultUiWrapper).Where(wr => null != wr && wr.Equals(selectedWrapper)))
                            {
                                m_DataSourcesComboBox.SelectedItem = comboBoxItem;
                                multipleLocalFoundInList = true;
                                break;
                            }
                            if (!multipleLocalFoundInList)
                            {
                                m_DataSourcesComboBox.Items.Add(selectedWrapper);
                                m_DataSourcesComboBox.SelectedItem = selectedWrapper;
                            }

                        }
                        else
                        {
                            m_DataSourcesComboBox.SelectedItem = wrapper;
                        }
                        RefreshDataSourceImages();
                        this.Invalidate(true);
                    });
                }

                // Passed through GetDataVaultItemList to the final progress event, whose handler
                // writes its display name back as the combo box text and selects it after the
                // scan.
                DataVaultUiWrapper oldItem = m_DataSourcesComboBox.SelectedItem as DataVaultUiWrapper;

                // Runs on the calling pool thread, outside SafeInvoke, because it can wait up to
                // two seconds per data source for the lock check.
                IEnumerable<DataVaultUiWrapper> itemList = GetDataVaultItemList(dataSourceUiWrapper, oldItem);
                if (this.m_DataSourcesComboBox.IsHandleCreated)
                {
                    ControlHelper.SafeInvoke(this.m_DataSourcesComboBox, delegate
                    {
                        // LINQ OrderBy is a stable sort, so the second key decides and the first
                        // breaks ties. Local sources (key false) come before remote ones, and each
                        // group is in host-name order. For hosts "b" (local), "a" (remote) and "a"
                        // (local), the order is a-local, b-local, a-remote.
                        foreach (DataVaultUiWrapper item in itemList.OrderBy(item => item.Hostname).OrderBy(item => !item.IsLocal()))
                        {
                            // Skips the initial URL and the restored selection, which were added
                            // in the first stage.
                            if (!m_DataSourcesComboBox.Items.Contains(item))
                            {
                                m_DataSourcesComboBox.Items.Add(item);
                            }
                        }

                        RefreshDataSourceImages();

                        if (null != selectedWrapper)
                        {
                            IEnumerable<DataVaultUiWrapper> wrappers = m_DataSourcesComboBox.Items.Cast<DataVaultUiWrapper>();
                            // Looks for the selection again after the full list was added. If it
                            // has vanished, the first item is selected, or nothing when the list
                            // is empty.
                            DataVaultUiWrapper validUiWrapper = wrappers.FirstOrDefault(selectedWrapper.Equals);
                            if (null != validUiWrapper)
                            {
                                m_DataSourcesComboBox.SelectedItem = validUiWrapper;
                            }
                            else
                            {
                                m_DataSourcesComboBox.SelectedIndex = (m_DataSourcesComboBox.Items.Count > 0) ? 0 : -1;
                            }
                        }
                        else
                        {
                            m_DataSourcesComboBox.SelectedIndex = (m_DataSourcesComboBox.Items.Count > 0) ? 0 : -1;
                        }
                    });
                }
            }

            m_IsReloaded = true;
        }

        /// <summary>
        /// Returns a filtered list of data source IDs based on the current control properties.
        /// </summary>
        /// <param name="dataSourceUiWrapper"> </param>
        /// <param name="oldItem"> </param>
        private IEnumerable<DataVaultUiWrapper> GetDataVaultItemList(DataVaultUiWrapper dataSourceUiWrapper, DataVaultUiWrapper oldItem)
        {
            // The wrapper the caller asked for always comes first, even if the filters below would
            // exclude it.
            IList<DataVaultUiWrapper> filteredItemList = new List<DataVaultUiWrapper>();
            if (null != dataSourceUiWrapper)
            {
                filteredItemList.Add(dataSourceUiWrapper);
            }

            double curProgress = 0.0;
            // With no hosts the loop is skipped, the list holds only the requested wrapper, and no
            // final progress event is raised.
            double progressInterval = ItemCache.RootItem.DataSourceHosts.Count;
            if (progressInterval > 0.0)
            {
                foreach (IDataSourceHost item in ItemCache.RootItem.DataSourceHosts)
                {
                    // Percent of hosts already finished. With 4 hosts, the third host (curProgress
                    // 2) reports 50.
                    double hostProgress = curProgress / progressInterval * 100;
                    double subProgress = 0.0;
                    double subInterval = item.DataSources.Count;

                    foreach (IDataSource dataSource in item.DataSources)
                    {
                        try
                        {
                            subProgress++;
                            // Percent of this host's sources reached, counting the current one.
                            // With 5 sources, the second reports 40. A host with no sources never
                            // enters this loop, so the zero divisor is never used.
                            double dataVaultProgress = subProgress / subInterval * 100;
                            string progressMessage = string.Format(
                                    CultureInfo.CurrentCulture,
                                    Resources.ProgressMessageIsUpdatingPercent,
                                    hostProgress,
                                    dataVaultProgress);
                            InvokeProgressChanged(new ProgressEventArg(progressMessage));
                            if (!ShowLockedDataSources)
                            {
                                // Preset to true before the check is queued. If IsLocked doesn't
                                // signal within two seconds, the source is treated as locked and
                                // left out.
                                m_IsLockedDataSource = true;
                                using (AutoResetEvent resetEvent = new AutoResetEvent(false))
                                {
                                    ThreadPool.QueueUserWorkItem(IsLocked, new object[] { dataSource, resetEvent });
                                    // The using block disposes the event after the wait. IsLocked
                                    // catches ObjectDisposedException for the case where it
                                    // signals after the timeout.
                                    resetEvent.WaitOne(new TimeSpan(0, 0, 2));
                                }
                                if (m_IsLockedDataSource)
                                {
                                    continue;
                                }
                            }
                            if (!ShowCm6DataSources && dataSource.Type == DataSourceType.Chromeleon6Legacy)
                            {
                                continue;
                            }
                            if (!ShowControllerVaults && dataSource.IsControllerVault)
                            {
                                continue;
                            }
                            // DataVaultFilterOption.All has no case here, so under that option
                            // every source that passed the checks above is added.
                            switch (DataSourceFilter)
                            {
                                case DataVaultFilterOption.Locals:
                                    if (!DataVaultFavorites.IsLocal(dataSource))
                                    {
                                        continue;
                                    }
                                    break;

                                case DataVaultFilterOption.Favorites:
                                    if (!DataVaultFavorites.IsFavorite(dataSource))
                                    {
                                        continue;
                                    }
                                    break;
                            }
                            filteredItemList.Add(new DataVaultUiWrapper(dataSource.Url, new ExtendedDataVaultType(dataSource.Type)));
                        }
                        catch (DataAdapterException)
                        {
                            // If reading any property above fails with this exception, the source
                            // is still listed, but with no type. RefreshDataSourceImages then
                            // checks its availability again.
                            filteredItemList.Add(new DataVaultUiWrapper(dataSource.Url, null));
                        }
                    }
                    curProgress++;
                }

                // An empty message with oldItem makes OnProgressChanged put the old item's name
                // back in the text box and select it, replacing the last progress text.
                InvokeProgressChanged(new ProgressEventArg(string.Empty, oldItem));
            }

            return filteredItemList;
        }

        /// <summary>
        /// Verifies if the given data source is locked.
        /// Do not run this method form within main thread.
        /// </summary>
        /// <param name="state"></param>
        private void IsLocked(Object state)
        {
            // State is the two-element array built in GetDataVaultItemList: the data source, then
            // the event that releases the waiting thread.
            object[] data = state as object[];
            if (null == data)
            {
                return;
            }

            try
            {
                IDataSource dataSource = data[0] as IDataSource;
                // Writes the shared flag, so only one lock check can be pending at a time.
                // GetDataVaultItemList waits for each check before starting the next.
                m_IsLockedDataSource = dataSource.Locked;
            }
            catch (DataVaultServiceException)
            {
                // ignore inaccessible data sources
            }
            catch (DataAdapterException)
            {
                // ignore unknown data sources
            }
            // Signalled even when the property read failed. The waiter then goes on at once
            // instead of waiting out the full two seconds, and the flag stays true.
            AutoResetEvent resetEvent = data[1] as AutoResetEvent;
            if (null != resetEvent)
            {
                try
                {
                    resetEvent.Set();
                }
                catch (ObjectDisposedException)
                {
                }
            }
        }

        /// <summary>
        /// Refreshes the data-source list
        /// </summary>
        private void RefreshDataSourceList()
        {
            // IsInDesignMode also checks LicenseManager.UsageMode, which reports design time even
            // inside the constructor, where DesignMode is still false.
            if (IsInDesignMode)
            {
                return;
            }
            // The rebuild runs on the thread pool. This method returns after a short pause and
            // shows the updating text while the scan proceeds.
            ThreadPool.QueueUserWorkItem(DoRefreshDataSourceList, null);
            Thread.Sleep(100);
            SetProgressText(string.Format(CultureInfo.CurrentCulture, Resources.ProgressMessageIsUpdating), null);
        }

        /// <summary>
        /// Checks whether this the designer is open
        /// </summary>
        private bool IsInDesignMode
        {
            get
            {
                if (DesignMode || LicenseManager.UsageMode == LicenseUsageMode.Designtime)
                {
                    return true;
                }
                return false;
            }
        }

        private void DoRefreshDataSourceList(Object obj)
        {
            lock (SyncLock)
            {
                // A control disposed before its queued refresh ran has disposed its cache; reading
                // ControlItemCache then would make a new cache nobody disposes (and an item cache
                // left open keeps the in-process data server running).
                ItemCache cache = s_ControlItemCache;
                if (cache == null || IsDisposed)
                {
                    return;
                }
                try
                {
                    // Aims the cache's static Current at this control's cache before any
                    // ItemCache.RootItem lookups in GetDataVaultItemList. The static lock keeps
                    // other refreshes from changing it in the meantime.
                    ItemCache.Current = cache;
                    // Null for a plain refresh. A wrapper when the SelectedDataSource setter asked
                    // for a URL that was not listed.
                    RefreshDataSourceList(obj as DataVaultUiWrapper);
                }
                catch (Exception)
                {
                    //ignore the event if any data source caused an exception (the event will be raised once the data source comes online)
                }
            }
        }

        private void SetProgressText(string message, DataVaultUiWrapper selectedItem)
        {
            // SafeInvoke needs a window handle. Creating one here lets the text be shown even when
            // this is called from the constructor before the control is shown.
            if (!m_DataSourcesComboBox.IsHandleCreated)
            {
                m_DataSourcesComboBox.CreateControl();
            }
            ControlHelper.SafeInvoke(m_DataSourcesComboBox, delegate
            {
                // A selected item takes priority over the message, so the final progress event
                // restores the selection's name instead of the empty message.
                if (null != selectedItem)
                {
                    m_DataSourcesComboBox.TextBox.Text = selectedItem.DisplayName;
                    m_DataSourcesComboBox.SelectedItem = selectedItem;
                }
                else
                {
                    m_DataSourcesComboBox.TextBox.Text = message;
                }
                this.Invalidate(true);
                // Update forces the repaint now, so progress text shows while the scan is still
                // running.
                this.Update();
            });
        }

        /// <summary>
        /// Must run on the UI thread; both callers invoke it inside SafeInvoke. Image indexes are
        /// matched to items by position, so it must run again after items are added.
        /// </summary>
        private void RefreshDataSourceImages()
        {
            for (int index = 0; index < m_DataSourcesComboBox.Items.Count; ++index)
            {
                DataVaultUiWrapper dataSourceWrapper = m_DataSourcesComboBox.Items[index] as DataVaultUiWrapper;
                if (dataSourceWrapper != null)
                {
                    if (!dataSourceWrapper.IsNullItem())
                    {
                        // check for availability first
                        dataSourceWrapper.CheckAvailability();
                        if (!dataSourceWrapper.IsUnknownDataSourceType)
                        {
                            // Known types other than these two keep whatever image index they had.
                            // ImageList.Images.IndexOfKey returns -1 for a key it doesn't hold.
                            if (dataSourceWrapper.Type == DataSourceType.Chromeleon7Database)
                            {
                                m_DataSourcesComboBox.ImageIndexes[index] = m_DataSourceImageList.Images.IndexOfKey(Cm7DataSource);
                            }
                            else if (dataSourceWrapper.Type == DataSourceType.Chromeleon6Legacy)
                            {
                                m_DataSourcesComboBox.ImageIndexes[index] = m_DataSourceImageList.Images.IndexOfKey(Cm6DataSource);
                            }
                        }
                        else
                        {
                            m_DataSourcesComboBox.ImageIndexes[index] = m_DataSourceImageList.Images.IndexOfKey(NotAvailableDataSource);
                        }
                    }
                    else
                    {
                        // Items with no URL, such as a null initial URL, get the group image.
                        m_DataSourcesComboBox.ImageIndexes[index] = m_DataSourceImageList.Images.IndexOfKey(None);
                    }
                }
            }

            m_DataSourcesComboBox.Refresh();
        }

        private void InitializeDataSourceImageList()
        {
            m_DataSourceImageList.ColorDepth = ColorDepth.Depth32Bit;
            // Each image is stored under its key constant, which RefreshDataSourceImages later
            // uses to look it up.
            m_DataSourceImageList.Images.Add(Cm7DataSource, Resources.Datasource_16x16);
            m_DataSourceImageList.Images.Add(Cm6DataSource, Resources.Data6Vault_16x16);
            m_DataSourceImageList.Images.Add(NotAvailableDataSource, Resources.NotAvailable);
            m_DataSourceImageList.Images.Add(None, Resources.Group_Open_16x16);
            this.m_DataSourcesComboBox.ImageList = m_DataSourceImageList;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Set before the refresh below so RefreshDataSourceList no longer returns early.
            m_Initialized = true;
            if (!this.DesignMode)
            {
                // Replaces any cache from an earlier instance without disposing it, and every
                // instance shares this new one.
                s_ControlItemCache = new ItemCache();
                // Progress messages reach the text box only through this handler, so a control in
                // the designer never shows them.
                ProgressChanged += OnProgressChanged; // register progress event only if the control is in run-time
                RefreshDataSourceList();
            }
        }

        private void OnProgressChanged(Object sender, ProgressEventArg e)
        {
            // Called on the pool thread that runs the scan. SetProgressText marshals the update to
            // the UI thread.
            SetProgressText(e.ProgressMessage, e.SelectedItem);
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Returning true marks F5 as handled, so it is not passed on to the parent form.
            if (Keys.F5 == keyData)
            {
                RefreshDataSourceList();
                return true;
            }

            return base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Runs whether or not disposing is true, so no later progress event reaches this
            // control.
            this.ProgressChanged -= OnProgressChanged;

            // The cache is static, so this disposes it for every instance. Their queued refreshes
            // then see null and return early in DoRefreshDataSourceList.
            if (null != s_ControlItemCache)
            {
                ControlItemCache.Dispose();
                s_ControlItemCache = null;
            }

            base.Dispose(disposing);
        }

        private void InvokeProgressChanged(ProgressEventArg e)
        {
            // Copied to a local so an unsubscribe on another thread between the check and the call
            // can't leave a null delegate.
            EventHandler<ProgressEventArg> progressChanged = ProgressChanged;
            if (null != progressChanged)
            {
                progressChanged(this, e);
            }
        }

        #region raising events

        /// <summary>
        /// Raises SelectedDataSourceChanged event
        /// </summary>
        protected virtual void OnSelectedDataSourceChanged(DataVaultChangedEventArgs e)
        {
            EventHandler<DataVaultChangedEventArgs> handler = SelectedDataSourceChanged;
            if (null != handler)
            {
                handler(this, e);
            }
        }

        #endregion

        /// <summary>
        /// Raised for every selection change, including those the refresh makes itself, and with a
        /// null URL when nothing is selected.
        /// </summary>
        private void OnDataSourcesSelectedIndexChanged(Object sender, EventArgs e)
        {
            Uri selectedDataSource = null;
            DataVaultUiWrapper selectedItem = m_DataSourcesComboBox.SelectedItem as DataVaultUiWrapper;
            if (null != selectedItem)
            {
                selectedDataSource = selectedItem.Url;
            }
            OnSelectedDataSourceChanged(new DataVaultChangedEventArgs(selectedDataSource));
        }
    }
}
