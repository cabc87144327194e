#region Using directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using Syncfusion.Grouping;
using Syncfusion.Windows.Forms.Grid.Grouping;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects;
using Mivotor.Common.Utilities;
#endregion
namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
    #region Public API

    /// <summary>
    /// A user control that allows a user to navigate grid of discovery objects by computer group, 
    /// gather certain details about them, and launch one of the supported administrative functions on them.
    /// </summary>
    public partial class DiscoveryManager : UserControl
    {
        /// <summary>
        /// Predefined list of actions that can be invoked from the DiscoveryManager.
        /// This list is used when a different subset of these actions are available
        /// via <see cref="TabVisibilities"/> options.
        /// </summary>
        public enum SupportedAction
        {       
            /// <summary>
            /// Launches the Data Vault Manager.
            /// </summary>
            ManageDataVaults,
            /// <summary>
            /// Shows the properties of a Data Vault.
            /// </summary>
            ShowVaultProperties ,
            /// <summary>
            /// Configures an Instrument.
            /// </summary>
            ConfigureInstrument,
            /// <summary>
            /// Configures an Instrument Controller.
            /// </summary>
            ConfigureInstrumentController,
            /// <summary>
            /// Launches the ComputerActivityManager dialog.
            /// </summary>
            ManageComputerActivity,
            /// <summary>
            /// Convert a Vault for use in another Chromeleon domain.
            /// </summary>
            ConvertToControllerVault,
            /// <summary>
            /// Convert a Vault from another domain to Direct Entry mode.
            /// </summary>
            ConvertToDataVault,
            /// <summary>
            /// Shows the XML data contained in a discovery resource.
            /// </summary>
            ShowRawResourceData,
            /// <summary>
            /// Removes a resource from the discovery info.
            /// </summary>
            RemoveResource,
            /// <summary>
            /// Save any change made to the discovery info data.
            /// </summary>
            SaveChanges,
            /// <summary>
            /// Reverts any change made to the discovery info data.
            /// </summary>
            RollbackChanges,
            /// <summary>
            /// Creates a custom report in Excel if Excel is installed.
            /// </summary>
            GenerateReport,
            /// <summary>
            /// Displays the Discovery audit trail and shouldn't be used as a bitwise OR operator with <see cref="TabVisibilities"/>.
            /// </summary>
            ShowDiscoveryAuditTrail,
            /// <summary>
            /// Displays the Instrument configuration audit trail and shouldn't be used as a bitwise OR operator with <see cref="TabVisibilities"/>.
            /// </summary>
            ShowInstrumentConfigurationAuditTrail,
            /// <summary>
            /// Displays the Station configuration audit trail and shouldn't be used as a bitwise OR operator with <see cref="TabVisibilities"/>.
            /// </summary>
            ShowStationAuditTrail,
            /// <summary>
            /// Displays the DataVaultManager audit trail and shouldn't be used as a bitwise OR operator with <see cref="TabVisibilities"/>.
            /// </summary>
            ShowDataVaultManagerAuditTrail,
            /// <summary>
            /// Manages the updater repository.
            /// </summary>
            ManageUpdaterRepository,
            /// <summary>
            /// Creates an import updater package.
            /// </summary>
            CreateImportUpdaterPackage,
            /// <summary>
            /// Add a printer on selected print server
            /// </summary>
            AddPrinter,
            /// <summary>
            /// Edit a printer on selected print server
            /// </summary>
            EditPrinter
        }

        /// <summary>
        /// Used to determine which main tabs should be displayed in <see cref="DiscoveryManager"/>.
        /// </summary>
        [Flags]
        public enum TabVisibilities
        {
            /// <summary>
            /// When this option is chosen nothing would get displayed (not recommended).
            /// </summary>
            None = 0,
            /// <summary>
            /// Shows a tab listing instrument resources.
            /// </summary>
            Instrument = 0x1,
            /// <summary>
            /// Shows a tab listing instrument controller resources.
            /// </summary>
            InstrumentController = 0x2,
            /// <summary>
            /// Shows a tab listing data vault resources.
            /// </summary>
            DataVault = 0x4,
            /// <summary>
            /// Shows a tab listing data server resources.
            /// </summary>
            DataServer = 0x8,
            /// <summary>
            /// Shows a tab listing console resources.
            /// </summary>
            Console = 0x10,
            /// <summary>
            /// Shows a tab listing all resources (excluding computer ones).
            /// </summary>
            AllResources = 0x20,
            /// <summary>
            /// Shows a tab listing computer resources.
            /// </summary>
            Computers = 0x40,
            /// <summary>
            /// Shows a tab listing all updater resources.
            /// </summary>
            Updater = 0x80,
            /// <summary>
            /// Shows a tab listing all print server resources.
            /// </summary>
            PrintServer = 0x100,

            /// <summary>
            /// Shows a tab listing all printer resources.
            /// </summary>
            Printer = 0x200,

            /// <summary>
            /// Shows all tabs.
            /// </summary>
            All = Instrument | InstrumentController | DataVault | DataServer | Console | AllResources | Computers | Printer | Updater | PrintServer,
        }
        
        #region Private Misc 
        private partial class DiscoveryGridInfo : IDisposable
        {
            //
            // Disposable implementation 
            //
            #region IDisposable Members

            /// <summary>
            /// Perform the final cleanup of all internal variables.
            /// </summary>
            [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly",
                Justification = "Cant compile if fxCop satisfied")]
            public void Dispose()
            {
                // The lock together with the m_Disposed check makes Dispose(true) run at most
                // once, even if Dispose is called twice or from two threads at once.
                lock (this)
                {
                    if (!m_Disposed)
                    {
                        Dispose(true);

                        m_Disposed = true;
                        // Once disposed explicitly, the finalizer is skipped, so Dispose(false)
                        // never runs after Dispose(true).
                        GC.SuppressFinalize(this);
                    }
                }
            }
            /// <summary>
            /// protection for base class
            /// </summary>
            ~DiscoveryGridInfo()
            {
                // Passes false so the Dispose(bool) overload can tell it is running from the
                // finalizer rather than from an explicit Dispose.
                Dispose(false);
            }

            #endregion

            /// <summary>
            /// Checks if this instance is already in disposed and consequently not usable.
            /// </summary>
            /// <remarks>Use this
            /// function to guard every interface call.</remarks>
            protected void CheckDisposed()
            {
                // Every member that uses the instance calls this first, so use after Dispose fails
                // with ObjectDisposedException.
                if (Disposed)
                    throw new ObjectDisposedException(ToString());
            }
            private static readonly string s_CellModelName = "DiscoveryCellModel";
            private static readonly string s_XvaultColumnName = "IsXvault";
            private static readonly string s_IdColumnName = "Guid";
            private static readonly int s_AutosizeMargin = 5;
            private static readonly ServiceInfoDataComparer s_ServiceComparer = new ServiceInfoDataComparer();
            private static readonly ComputerDataComparer s_ComputerComparer = new ComputerDataComparer();
            private static readonly StringNaturalComparer s_StringComparer = new StringNaturalComparer();
            private static readonly VersionComparer s_VersionComparer = new VersionComparer();
            private static readonly TimeSpanComparer s_TimeSpanComparer = new TimeSpanComparer();

            /// <summary>
            /// Static, so this one dictionary is shared by every DiscoveryGridInfo and lives as
            /// long as the process.
            /// </summary>
            private static readonly Dictionary<string, float> m_StringWidths = new Dictionary<string, float>();
        }
        #endregion

        #region Private ProfileSettings

        /// <summary>
        /// A user profile of all user customizations done to the discovery info grid.
        /// </summary>
        [CmDataContract]
        private class ProfileSettings : ICmSerializable, IDisposable
        {
            #region Implementation 

            /// <summary>
            /// Maps the "sort" and "group" tags to the two collections below, so ReadFrom and
            /// WriteTo handle sort and group columns with the same loop.
            /// </summary>
            private readonly Dictionary<string, SortColumnDescriptorCollection> m_ColumnDescriptorMap;
            private bool m_Disposed;

            /// <summary>
            /// These collections are never replaced, only cleared and refilled in place, because
            /// m_ColumnDescriptorMap holds references to these exact instances.
            /// </summary>
            private readonly SortColumnDescriptorCollection m_SortedColumns = new SortColumnDescriptorCollection();
            private readonly SortColumnDescriptorCollection m_GroupedColumns = new SortColumnDescriptorCollection();
            private readonly GridVisibleColumnDescriptorCollection m_VisibleColumns =
                new GridVisibleColumnDescriptorCollection();

            /// <summary>
            /// Stored layout: sort/&lt;column&gt;/direction and group/&lt;column&gt;/direction hold
            /// the enum name, and visible/&lt;column&gt; holds only the name, in column order.
            /// </summary>
            private static readonly string s_DirectionTag = "direction";

            private static readonly string s_SortTag = "sort";
            private static readonly string s_GroupTag = "group";
            private static readonly string s_VisibleTag = "visible";

            /// <summary>
            /// Builds the tag map; the public constructor chains here so the map exists before
            /// ReadFromTable fills the collections.
            /// </summary>
            private ProfileSettings()
            {
                m_ColumnDescriptorMap = new Dictionary<string, SortColumnDescriptorCollection>
                                            {
                                                {s_SortTag, m_SortedColumns},
                                                {s_GroupTag, m_GroupedColumns}
                                            };
            }

            /// <summary>
            /// Initializes a profile from a grid instance. 
            /// </summary>
            /// <param name="tableDescriptor">The table descriptor of the grid.</param>
            /// <exception cref="ArgumentNullException">
            /// Thrown if the <paramref name="tableDescriptor"/> reference is null.
            /// </exception>
            public ProfileSettings(GridTableDescriptor tableDescriptor)
                : this()
            {
                ReadFromTable(tableDescriptor);
            }

            /// <summary>
            /// Reads the profile settings from a grid.
            /// </summary>
            /// <param name="tableDescriptor">The table descriptor.</param>
            /// <exception cref="ArgumentNullException">
            /// Thrown if the <paramref name="tableDescriptor"/> reference is null.
            /// </exception>
            public void ReadFromTable(GridTableDescriptor tableDescriptor)
            {
                if (tableDescriptor == null)
                {
                    throw new ArgumentNullException("tableDescriptor");
                }
                // The null check comes first, so a null argument throws ArgumentNullException even
                // on a disposed instance.
                CheckDisposed();

                // Takes a snapshot of the grid's current sort, group and visible column layout.
                m_SortedColumns.InitializeFrom(tableDescriptor.SortedColumns);
                m_GroupedColumns.InitializeFrom(tableDescriptor.GroupedColumns);
                m_VisibleColumns.InitializeFrom(tableDescriptor.VisibleColumns);
            }

            /// <summary>
            /// Attempts to write the current profile settings to the supplied grid. 
            /// </summary>
            /// <param name="tableDescriptor">The table descriptor.</param>
            /// <exception cref="ArgumentNullException">
            /// Thrown if the <paramref name="tableDescriptor"/> reference is null.
            /// </exception>
            /// <returns>
            /// True on success.
            /// </returns>
            public bool TryWriteToTable(GridTableDescriptor tableDescriptor)
            {
                if (tableDescriptor == null)
                {
                    throw new ArgumentNullException("tableDescriptor");
                }
                CheckDisposed();

                // Any exception while applying makes the method return false, and steps already
                // applied stay applied. For example, column moves done before a failing sort are
                // kept.
                try
                {
                    // Moves each saved column to the index it had in the saved list. Saved names
                    // not in the grid are skipped but keep their slot. With saved [X, A] and grid
                    // [A, B], A moves to index 1, giving [B, A]. Grid columns not in the profile
                    // end up after the placed ones.
                    for (int i = 0; i < m_VisibleColumns.Count; i++)
                    {
                        int index = tableDescriptor.VisibleColumns.IndexOf(m_VisibleColumns[i].Name);
                        if (index >= 0)
                        {
                            tableDescriptor.VisibleColumns.Move(index, i);
                        }
                    }
                    // Sort and group are replaced wholesale, after the column order is set.
                    tableDescriptor.SortedColumns.InitializeFrom(m_SortedColumns);
                    tableDescriptor.GroupedColumns.InitializeFrom(m_GroupedColumns);
                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            #endregion

            #region ICmSerializable Members

            /// <summary>
            /// Reads the settings from a serialization source.
            /// </summary>
            /// <param name="source">The serialization source.</param>
            public void ReadFrom(ICmSerializationSource source)
            {
                CheckDisposed();
                // For each of sort and group, the stored list replaces the current one instead of
                // being appended to it.
                foreach (KeyValuePair<string, SortColumnDescriptorCollection> pair in m_ColumnDescriptorMap)
                {
                    ICmSerializationSource subSource = source.GetSubSource(pair.Key, true);
                    pair.Value.Clear();
                    foreach (ICmSerializationSource columnSource in subSource.SubSources)
                    {
                        string columnName = columnSource.Name;
                        string sortDirectionName;
                        ListSortDirection sortDirection;
                        // An entry whose direction is missing or is not a ListSortDirection name
                        // is dropped, and the other entries still load.
                        if (columnSource.ReadString(s_DirectionTag, out sortDirectionName, true) &&
                            EnumHelper.TryParse(sortDirectionName, out sortDirection))
                        {
                            pair.Value.Add(columnName, sortDirection);
                        }
                    }
                }


                // Only the names are restored, in stored order; TryWriteToTable later uses that
                // order as the column positions.
                ICmSerializationSource visibleSource = source.GetSubSource(s_VisibleTag, true);
                m_VisibleColumns.Clear();
                foreach (ICmSerializationSource columnSource in visibleSource.SubSources)
                {
                    m_VisibleColumns.Add(columnSource.Name);
                }
            }

            /// <summary>
            /// Writes the settings to a serialization target.
            /// </summary>
            /// <param name="target">The serialization target.</param>
            public void WriteTo(ICmSerializationTarget target)
            {
                // Output must keep the layout ReadFrom expects: tag, then column name, then
                // direction.
                CheckDisposed();
                foreach (KeyValuePair<string, SortColumnDescriptorCollection> pair in m_ColumnDescriptorMap)
                {
                    ICmSerializationTarget subTarget = target.AddSubTarget(pair.Key);
                    foreach (SortColumnDescriptor entry in pair.Value)
                    {
                        ICmSerializationTarget columnTarget = subTarget.AddSubTarget(entry.Name);
                        // Writes the enum name, for example "Ascending", which EnumHelper.TryParse
                        // in ReadFrom turns back into the value.
                        columnTarget.WriteString(s_DirectionTag, entry.SortDirection.ToString());
                    }
                }

                ICmSerializationTarget visibleTarget = target.AddSubTarget(s_VisibleTag);
                foreach (GridVisibleColumnDescriptor column in m_VisibleColumns)
                {
                    // An empty sub-target per column; only its name and its order carry
                    // information.
                    visibleTarget.AddSubTarget(column.Name);
                }
            }
            #endregion

            #region IDisposable Members

            /// <summary>
            /// Perform the final cleanup of all internal variables.
            /// </summary>
            [SuppressMessage("Microsoft.Design", "CA1063:ImplementIDisposableCorrectly",
                Justification = "Cant compile if fxCop satisfied")]
            public void Dispose()
            {
                // Same once-only dispose rule as the Dispose() above, guarded by the same lock.
                lock (this)
                {
                    if (!m_Disposed)
                    {
                        Dispose(true);

                        m_Disposed = true;
                        GC.SuppressFinalize(this);
                    }
                }
            }
            /// <summary>
            /// protection for base class
            /// </summary>
            ~ProfileSettings()
            {
                Dispose(false);
            }

            /// <summary>
            /// Lets deriving classes determine if this instance is already disposed)
            /// </summary>
            protected bool Disposed
            {
                get
                {
                    // Read under the same lock that Dispose takes, so the flag is never read
                    // halfway through a dispose.
                    lock (this)
                    {
                        return m_Disposed;
                    }
                }
            }

            /// <summary>
            /// Perform the final cleanup of all internal variables.
            /// </summary>
            /// <param name="disposing">Called from our IDisposable Dipose() implementation or from 
            /// derived classes.</param>
            protected virtual void Dispose(bool disposing)
            {
                // The three collections are disposed only on an explicit Dispose; the finalizer
                // path leaves them alone, since they may already have been finalized.
                if (disposing)
                {
                    m_SortedColumns.Dispose();
                    m_GroupedColumns.Dispose();
                    m_VisibleColumns.Dispose();
                }
            }

            /// <summary>
            /// Checks if this instance is already in disposed and consequently not usable.
            /// </summary>
            /// <remarks>Use this
            /// function to guard every interface call.</remarks>
            protected void CheckDisposed()
            {
                if (Disposed)
                    throw new ObjectDisposedException(ToString());
            }
            #endregion
        }
        #endregion

        #region Private Confirmation Prompter
        private interface IConfirmationPrompter
        {
            bool ChangeConfirmed { get; }
            void ShowPrompt();
        }
        #endregion
    }
    #endregion
}
