/*
 * An in-memory object that presents itself as a sequence to code expecting the sequence and
 * data-item interfaces, while holding almost no data of its own. Each instance holds one injection
 * list, a Guid made at construction, a fixed Url and four report settings. Members backed by
 * these, plus a few that return constants or null, give answers. The event accessors accept and
 * drop handlers, and most other members throw NotSupportedException. No call order is needed,
 * because every field is set by its initializer before any member can run.
 */
using System;
using System.ComponentModel;
using System.Transactions;
using Mivotor.Chromeleon.Common.Notifications;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.VisualComponents
{
    /// <summary>
    /// This is a special 'sequence' used to view and create 'Preview Time'.
    /// It is just used represent the calibration and quantitation injections
    /// and should never be saved.
    /// </summary>
    internal class PreviewSequence : ISequence
    {
        /// <summary>
        /// Created once per instance. ISequence.Injections returns this same object on every read,
        /// so all callers share one list for the life of the preview.
        /// </summary>
        IInjectionList m_Injections = new PreviewInjectionList();
        /// <summary>
        /// A new Guid for each instance, so two previews report different IDataItem.Id values even
        /// though their Name and Url are the same.
        /// </summary>
        Guid m_Guid = Guid.NewGuid();
        /// <summary>
        /// Parsed by the field initializer on each construction, so a bad address string would make
        /// the constructor fail. Unlike the Id, this value is the same for every instance.
        /// </summary>
        Uri m_Url = new Uri("chrom:PreviewSequence.seq");

        #region ISequence Members

        /// <summary>
        /// Like most members here, this getter throws instead of returning an empty list. Code
        /// given a PreviewSequence must keep to the few members that return values, or it fails at
        /// the first unsupported one.
        /// </summary>
        IAssociatedFileList ISequence.AssociatedFiles
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Both accessors throw, so even reading this flag is an error rather than a false.
        /// </summary>
        bool ISequence.CreatedByQualificationRun
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        ICustomFieldValueCollection ISequence.CustomFieldValues
        {
            get { throw new NotSupportedException(); }
        }

        ICustomFieldCollection ISequence.CustomFields
        {
            get { throw new NotSupportedException(); }
        }

        IDataPresentationLayoutList ISequence.DataPresentationLayouts
        {
            get { throw new NotSupportedException(); }
        }

        SignatureStatus ISequence.DesignatedSignatureStates
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        bool ISequence.DisplayingImportedResults
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        IElectronicReportList ISequence.ElectronicReports
        {
            get { throw new NotSupportedException(); }
        }

        bool ISequence.HasChangedDisplayingImportedResults
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        bool ISequence.Imported
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The main collection in this class that returns real data: the list built in the field
        /// initializer, never null.
        /// </summary>
        IInjectionList ISequence.Injections
        {
            get { return m_Injections; }
        }

        string ISequence.Instrument
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Returns null rather than throwing, so callers that test for null can treat the preview
        /// as having no instrument methods. ProcessingMethods, InstrumentUri and PreferredChannel
        /// follow the same pattern.
        /// </summary>
        IInstrumentMethodList ISequence.InstrumentMethods
        {
            get { return null; }
        }

        /// <summary>
        /// Readable but not writable: the getter gives null and the setter throws.
        /// </summary>
        Uri ISequence.InstrumentUri
        {
            get { return null; }
            set
            {
                throw new NotSupportedException();
            }
        }

        IProcedure ISequence.OriginalProcedure
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The getter gives null, so callers choosing a channel from this value must cope with no
        /// preference. Assigning a channel throws.
        /// </summary>
        string ISequence.PreferredChannel
        {
            get { return null; }
            set
            {
                throw new NotSupportedException();
            }
        }

        IDataPresentationLayout ISequence.PreferredDataPresentationLayout
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        string ISequence.PreferredDataPresentationLayoutName
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        IReportDefinition ISequence.PreferredReportDefinition
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        string ISequence.PreferredReportDefinitionName
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Null rather than an empty list, so callers must null-check before enumerating.
        /// </summary>
        IProcessingMethodList ISequence.ProcessingMethods
        {
            get { return null; }
        }

        /// <summary>
        /// Operations that would change or replace sequence data are refused here, as are Revert
        /// and SetTableLayout below.
        /// </summary>
        void ISequence.RemoveAllImportedData()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws before looking at any argument, so null or invalid parameters raise
        /// NotSupportedException, not an argument exception.
        /// </summary>
        ISequence ISequence.ReplaceKeepRawData(ISequence replacedSequence, CopyOptions copyOptions, CopyProgressCallback progressCallback)
        {
            throw new NotSupportedException();
        }

        IReportDefinitionList ISequence.ReportDefinitions
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Throws for every version number, valid or not.
        /// </summary>
        void ISequence.Revert(int versionNumber, bool injectionsOnly)
        {
            throw new NotSupportedException();
        }

        string ISequence.Server
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// The layout reads as the default through TableLayoutIsDefault, but it cannot be changed
        /// through this method.
        /// </summary>
        void ISequence.SetTableLayout(string layout, bool isDefault, bool implicitUpdate)
        {
            throw new NotSupportedException();
        }

        ISpectraLibraryList ISequence.SpectraLibraries
        {
            get { throw new NotSupportedException(); }
        }

        string ISequence.TableLayout
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        // The report settings (ISequence.Reporting.cs, read by the report manager) are kept with the preview only:
        // it is never queued or saved, so no report is made of it.
        bool m_PrintReport;
        /// <summary>
        /// Until a setter runs, these flags are false and the option holds its enum's default
        /// value, because nothing initializes them.
        /// </summary>
        bool m_ExportReport;
        bool m_SaveElectronicReport;
        Mivotor.InstrumentServerInterfaces.ReportingOption m_ReportingOption;

        /// <summary>
        /// This plain get/set pair and the three after it accept writes, unlike the rest of
        /// ISequence here. A caller can store its report choices on the preview and read them back,
        /// but no change notification is raised.
        /// </summary>
        bool ISequence.PrintReport
        {
            get { return m_PrintReport; }
            set { m_PrintReport = value; }
        }

        bool ISequence.ExportReport
        {
            get { return m_ExportReport; }
            set { m_ExportReport = value; }
        }

        bool ISequence.SaveElectronicReport
        {
            get { return m_SaveElectronicReport; }
            set { m_SaveElectronicReport = value; }
        }

        /// <summary>
        /// Stores whatever value is assigned, with no range check, including values that match no
        /// named member of the enum.
        /// </summary>
        Mivotor.InstrumentServerInterfaces.ReportingOption ISequence.ReportingOption
        {
            get { return m_ReportingOption; }
            set { m_ReportingOption = value; }
        }

        /// <summary>
        /// Always reports true, but assigning any value throws, including assigning true.
        /// </summary>
        bool ISequence.TableLayoutIsDefault
        {
            get { return true; }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Both accessors throw, so a caller needing a label for the preview has to use
        /// IDataItem.Name, which returns a constant.
        /// </summary>
        string ISequence.Title
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #endregion

        #region ILockableItem Members

        /// <summary>
        /// This ILockableItem flag throws both ways. IDataItem.Locked further down is a separate
        /// member, and it also throws.
        /// </summary>
        bool ILockableItem.Locked
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        bool ILockableItem.SelfLocked
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region IParentItem Members

        /// <summary>
        /// Child enumeration is refused, so generic tree-walking code cannot descend into the
        /// preview. Injections must be reached through ISequence.Injections.
        /// </summary>
        System.Collections.Generic.IEnumerable<Type> IParentItem.ChildTypes
        {
            get { throw new NotSupportedException(); }
        }

        IChildCollection IParentItem.Children
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The empty add and remove accessors accept a handler and discard it. Subscribing and
        /// unsubscribing both succeed, and no handler is ever called. The other events in this
        /// class work the same way.
        /// </summary>
        event EventHandler<DisposeEventArgs> IParentItem.ChildrenDisposed
        {
            add { }
            remove { }
        }

        event EventHandler<DisposeEventArgs> IParentItem.ChildrenDisposing
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Both ResurrectChildItem overloads throw whatever child or predicate is passed.
        /// </summary>
        IDataItem IParentItem.ResurrectChildItem(IDataItem oldChildVersion, PairPredicate<IDataItem> revertChild)
        {
            throw new NotSupportedException();
        }

        IDataItem IParentItem.ResurrectChildItem(IDataItem oldChildVersion)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IDataItem Members

        /// <summary>
        /// Audit entries are refused, so an operation that logs to the item's audit trail fails on
        /// the preview.
        /// </summary>
        void IDataItem.AddAuditTrailEntry(ItemOperation operation, string description)
        {
            throw new NotSupportedException();
        }

        System.Collections.Generic.IEnumerable<ICm6HistoryEntry> IDataItem.Cm6History
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Handlers for the commit events are dropped, so listeners never learn of commits on the
        /// preview.
        /// </summary>
        event EventHandler<DataItemCommittedEventArgs> IDataItem.Committed
        {
            add { }
            remove { }
        }

        event EventHandler<DataItemCommittingEventArgs> IDataItem.Committing
        {
            add { }
            remove { }
        }

        IItemList IDataItem.ContainingList
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Declared as an ordinary public member rather than an explicit one, so it can be reached
        /// on a PreviewSequence reference without a cast. It still throws.
        /// </summary>
        public bool Copied
        {
            get { throw new NotSupportedException(); }
        }

        Guid IDataItem.CopiedId
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// This CopyTo overload and the eleven after it all throw, whatever their parent, name,
        /// predicate, options or callback.
        /// </summary>
        IDataItem IDataItem.CopyTo(IParentItem parent, string name, System.Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
        {
            throw new NotSupportedException();
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, string name, System.Predicate<IDataItem> copyChild, CopyOptions options)
        {
            throw new NotSupportedException();
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, string name, System.Predicate<IDataItem> copyChild)
        {
            throw new NotSupportedException();
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, System.Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
        {
            throw new NotSupportedException();
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, System.Predicate<IDataItem> copyChild, CopyOptions options)
        {
            throw new NotSupportedException();
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, System.Predicate<IDataItem> copyChild)
        {
            throw new NotSupportedException();
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, string name, CopyOptions options, CopyProgressCallback progressCallback)
        {
            throw new NotSupportedException();
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, string name, CopyOptions options)
        {
            throw new NotSupportedException();
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, string name)
        {
            throw new NotSupportedException();
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, CopyOptions options, CopyProgressCallback progressCallback)
        {
            throw new NotSupportedException();
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, CopyOptions options)
        {
            throw new NotSupportedException();
        }

        IDataItem IDataItem.CopyTo(IParentItem parent)
        {
            throw new NotSupportedException();
        }

        ITransactionLogEntry IDataItem.CreationLogEntry
        {
            get { throw new NotSupportedException(); }
        }

        Version IDataItem.CurrentTypeVersion
        {
            get { throw new NotSupportedException(); }
        }

        event EventHandler<DisposeEventArgs> IDataItem.DataDisposed
        {
            add { }
            remove { }
        }

        event EventHandler<DisposeEventArgs> IDataItem.DataDisposing
        {
            add { }
            remove { }
        }

        /// <summary>
        /// An IParentItem member placed among the IDataItem ones. It throws, like the other
        /// child-related members.
        /// </summary>
        bool IParentItem.ChildrenLoaded
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Returns null, so code that needs the item's data source must handle its absence.
        /// </summary>
        IDataSource IDataItem.DataSource
        {
            get { return null; }
        }

        /// <summary>
        /// Deleting throws, while Deleted below still reports false.
        /// </summary>
        void IDataItem.Delete()
        {
            throw new NotSupportedException();
        }

        /// <summary>The preview is never stored, so never deleted (the sequence editor asks before it saves its layout).</summary>
        bool IDataItem.Deleted
        {
            get { return false; }
        }

        string IDataItem.Extension
        {
            get { throw new NotSupportedException(); }
        }

        void IDataItem.ForceChanged()
        {
            throw new NotSupportedException();
        }

        System.Collections.Generic.IEnumerable<ParentChildRelationType> IDataItem.GetChildRelations(Type childType)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Version lookups throw: neither the current version nor a numbered one can be fetched.
        /// </summary>
        IDataItem IDataItem.GetCurrentVersion()
        {
            throw new NotSupportedException();
        }

        IRawDataStatistic IDataItem.GetRawDataStatistic()
        {
            throw new NotSupportedException();
        }

        IDataItem IDataItem.GetVersion(int versionNumber)
        {
            throw new NotSupportedException();
        }

        bool IDataItem.HasChangedExternally()
        {
            throw new NotSupportedException();
        }

        bool IDataItem.HasVersioningAncestor
        {
            get { throw new NotSupportedException(); }
        }

        IDataSourceHost IDataItem.Host
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Returns the Guid assigned at construction, which stays the same for the object's whole
        /// life.
        /// </summary>
        Guid IDataItem.Id
        {
            get { return m_Guid; }
        }

        bool IDataItem.Inserted
        {
            get { throw new NotSupportedException(); }
        }

        bool IDataItem.IsCurrentVersion
        {
            get { throw new NotSupportedException(); }
        }

        bool IDataItem.IsTypeVersioned
        {
            get { throw new NotSupportedException(); }
        }

        System.Collections.ObjectModel.ReadOnlyCollection<IItemAuditTrailEntry> IDataItem.ItemAuditTrail
        {
            get { throw new NotSupportedException(); }
        }

        ITransactionLogEntry IDataItem.LastUpdateLogEntry
        {
            get { throw new NotSupportedException(); }
        }

        ILockStatus IDataItem.LockStatus
        {
            get { throw new NotSupportedException(); }
        }

        bool IDataItem.Locked
        {
            get { throw new NotSupportedException(); }
        }

        IDataItem IDataItem.MakeCurrentVersion(PairPredicate<IDataItem> revertChild)
        {
            throw new NotSupportedException();
        }

        IDataItem IDataItem.MakeCurrentVersion()
        {
            throw new NotSupportedException();
        }

        Version IDataItem.MinimumTypeVersion
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// The getter returns the same constant for every instance. Renaming throws.
        /// </summary>
        string IDataItem.Name
        {
            get
            {
                return "PreviewSequence";
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// A null parent, so the preview sits outside any item tree. The setter throws, so it
        /// cannot be attached to one.
        /// </summary>
        IParentItem IDataItem.Parent
        {
            get { return null; }
            set
            {
                throw new NotSupportedException();
            }
        }

        ParentChildRelationType IDataItem.ParentRelation
        {
            get { throw new NotSupportedException(); }
        }

        System.Collections.Generic.IEnumerable<Type> IDataItem.ParentTypes
        {
            get { throw new NotSupportedException(); }
        }

        IRedirectInfo IDataItem.RedirectInfo
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Both Reload overloads report success without reading anything. The options argument is
        /// ignored, and the injection list and report settings are left as they were.
        /// </summary>
        bool IDataItem.Reload(ItemReloadOptions options)
        {
            return true;
        }

        bool IDataItem.Reload()
        {
            return true;
        }

        void IDataItem.Revert(int versionNumber, PairPredicate<IDataItem> revertChild)
        {
            throw new NotSupportedException();
        }

        void IDataItem.Revert(int versionNumber)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Rollback handlers are dropped, like the commit handlers above.
        /// </summary>
        event EventHandler<DataItemRolledBackEventArgs> IDataItem.RolledBack
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Throws rather than returning this object, so code that reaches a sequence through
        /// IDataItem.Sequence fails here.
        /// </summary>
        ISequence IDataItem.Sequence
        {
            get { throw new NotSupportedException(); }
        }

        ILockableItem IDataItem.TopLockingItem
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// No transaction is available; reading this property throws instead of giving null.
        /// </summary>
        Transaction IDataItem.Transaction
        {
            get { throw new NotSupportedException(); }
        }

        ITransactionLockStatus IDataItem.TransactionLockStatus
        {
            get { throw new NotSupportedException(); }
        }

        bool IDataItem.TypeHasUrlLimit
        {
            get { throw new NotSupportedException(); }
        }

        void IDataItem.UpdateFrom(IDataItem item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Returns the Uri parsed once in the field initializer, the same object on each read.
        /// </summary>
        Uri IDataItem.Url
        {
            get { return m_Url; }
        }

        ITransactionLogEntry IDataItem.VersionCreationLogEntry
        {
            get { throw new NotSupportedException(); }
        }

        System.Collections.ObjectModel.ReadOnlyCollection<IDataItemVersionInfo> IDataItem.VersionInfoList
        {
            get { throw new NotSupportedException(); }
        }

        ITransactionLogEntry IDataItem.VersionInvalidationLogEntry
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Version number and transaction number both throw, so version-aware code cannot use the
        /// preview.
        /// </summary>
        int IDataItem.VersionNumber
        {
            get { throw new NotSupportedException(); }
        }

        long IDataItem.VersionTransactionNumber
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Handlers are discarded, so anything bound through INotifyPropertyChanged is not told
        /// when the report setters change a value.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
        {
            add { }
            remove { }
        }

        #endregion

        #region ISignableItem Members

        /// <summary>
        /// Signature information is refused, so signing and checking signatures fail on the
        /// preview.
        /// </summary>
        IElectronicSignature ISignableItem.ElectronicSignature
        {
            get { throw new NotSupportedException(); }
        }

        #endregion

        #region INotificationItem Members

        /// <summary>
        /// Public like Copied, so it can be called without a cast. Calling it throws.
        /// </summary>
        public void NotificationSettingsChanged()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Both accessors throw, so notification settings can be neither read nor assigned.
        /// </summary>
        NotificationSettings INotificationItem.NotificationSettings
        {
            get
            {
                throw new NotSupportedException();
            }
            set
            {
                throw new NotSupportedException();
            }
        }

        #endregion
    }
}
