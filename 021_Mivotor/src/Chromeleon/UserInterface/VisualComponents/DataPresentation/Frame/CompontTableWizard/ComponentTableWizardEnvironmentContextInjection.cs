/*
 * Presents an existing injection under a different processing method while otherwise behaving as
 * that injection. Almost every member forwards to the wrapped injection, so reads, writes,
 * versioning, copying, reloading and event subscriptions all act on it. Only a few members behave
 * differently. Parent and ProcessingMethod come from the processing method given to the
 * constructor. Their setters and Delete ignore the call, so the substituted relationship cannot be
 * changed or removed through the wrapper. Both references are fixed at construction, and the class
 * keeps no other state.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CompontTableWizard
{
    /// <summary>
    /// Implementation of the IInjection interface that wraps an injection
    /// and assigns it to the processing method of the component table context.
    /// </summary>
    public class ComponentTableWizardEnvironmentContextInjection : IInjection
    {
        #region Private Fields

        /// <summary>
        /// Receives every forwarded call; readonly and checked for null in the constructor, so it
        /// is never null after construction. Because the class lists only IInjection yet explicitly
        /// implements IDataItem, IOrderedItem, IParentItem and INotifyPropertyChanged, IInjection
        /// must inherit those interfaces, so each cast of this field below always succeeds.
        /// </summary>
        private readonly IInjection m_Injection;
        /// <summary>
        /// Replaces the injection's own processing method and parent. It is exposed by
        /// ProcessingMethod and used as Parent, and nothing can reassign it after construction.
        /// </summary>
        private readonly IProcessingMethod m_ProcessingMethod;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="injection">The injection</param>
        /// <param name="processingMethod">The processing method the injection is wrapped to</param>
        public ComponentTableWizardEnvironmentContextInjection(IInjection injection, IProcessingMethod processingMethod)
        {
            // Both arguments are checked before either field is assigned, so a failing call never
            // leaves a half-initialised wrapper. With both arguments null, the injection argument
            // is reported first.
            if (injection == null)
            {
                throw new ArgumentNullException("injection");
            }
            // A null processing method would make ProcessingMethod return null and Parent return
            // null, which would silently lose the substitution, so it is rejected here.
            if (processingMethod == null)
            {
                throw new ArgumentNullException("processingMethod");
            }

            // The wrapper keeps references only, so later changes to the injection are seen
            // through the wrapper without any refresh.
            m_Injection = injection;
            m_ProcessingMethod = processingMethod;
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Subscriptions are registered on the wrapped injection; the wrapper never raises the
        /// event itself. Any sender a handler receives is whatever the wrapped injection passes, so
        /// handlers should not compare the sender against the wrapper.
        /// </summary>
        event System.ComponentModel.PropertyChangedEventHandler System.ComponentModel.INotifyPropertyChanged.PropertyChanged
        {
            add
            {
                ((System.ComponentModel.INotifyPropertyChanged)m_Injection).PropertyChanged += value;
            }
            remove
            {
                ((System.ComponentModel.INotifyPropertyChanged)m_Injection).PropertyChanged -= value;
            }
        }

        #endregion

        #region IDataItem Members

        /// <summary>
        /// Id and CopiedId are forwarded, so the wrapper and the wrapped injection report the same
        /// identifier even though they are distinct objects. The class does not override Equals, so
        /// reference comparison still tells them apart.
        /// </summary>
        Guid IDataItem.Id
        {
            get { return ((IDataItem)m_Injection).Id; }
        }

        Guid IDataItem.CopiedId
        {
            get { return ((IDataItem)m_Injection).CopiedId; }
        }

        /// <summary>
        /// Setting the name through the wrapper renames the wrapped injection itself, not a local
        /// copy.
        /// </summary>
        string IDataItem.Name
        {
            get { return ((IDataItem)m_Injection).Name; }
            set { ((IDataItem)m_Injection).Name = value; }
        }

        string IDataItem.Extension
        {
            get { return ((IDataItem)m_Injection).Extension; }
        }

        Uri IDataItem.Url
        {
            get { return ((IDataItem)m_Injection).Url; }
        }

        /// <summary>
        /// A public constant rather than a forwarded value. It reports true whatever the wrapped
        /// injection would answer, and it is reachable without casting to IDataItem.
        /// </summary>
        public bool TypeHasUrlLimit
        {
            get { return true; }
        }

        /// <summary>
        /// This is one of the few members not forwarded, so the item tree seen through the wrapper
        /// differs from the wrapped injection's own. Parent reports the substituted processing
        /// method, while ContainingList, Sequence and DataSource below still come from the wrapped
        /// injection.
        /// </summary>
        IParentItem IDataItem.Parent
        {
            get
            {
                // The `as` cast yields null instead of throwing when the processing method does
                // not implement IParentItem. For example, a method object that implements
                // IParentItem is returned unchanged, while one that does not gives Parent == null,
                // so callers must allow for a null parent.
                return m_ProcessingMethod as IParentItem;
            }
            // The assigned value is discarded without an exception, so callers cannot detect that
            // the parent did not change; Parent keeps returning the constructor's processing
            // method.
            set
            {
                // is not supported
            }
        }

        /// <summary>
        /// From here on, members forward straight to the wrapped injection, so their results
        /// describe it rather than the substituted processing-method context.
        /// </summary>
        ISequence IDataItem.Sequence
        {
            get { return ((IDataItem)m_Injection).Sequence; }
        }

        IItemList IDataItem.ContainingList
        {
            get { return ((IDataItem)m_Injection).ContainingList; }
        }

        IDataSource IDataItem.DataSource
        {
            get { return ((IDataItem)m_Injection).DataSource; }
        }

        IDataSourceHost IDataItem.Host
        {
            get { return ((IDataItem)m_Injection).Host; }
        }

        /// <summary>
        /// Does nothing and throws nothing, so the wrapped injection is not deleted through the
        /// wrapper, and a caller's delete request through the wrapper goes unreported.
        /// </summary>
        void IDataItem.Delete()
        {
            // is not supported
        }

        bool IDataItem.Inserted
        {
            get { return ((IDataItem)m_Injection).Inserted; }
        }

        bool IDataItem.Copied
        {
            get { return ((IDataItem)m_Injection).Copied; }
        }

        bool IDataItem.Deleted
        {
            get { return ((IDataItem)m_Injection).Deleted; }
        }

        bool IDataItem.Locked
        {
            get { return ((IDataItem)m_Injection).Locked; }
        }

        ILockableItem IDataItem.TopLockingItem
        {
            get { return ((IDataItem)m_Injection).TopLockingItem; }
        }

        /// <summary>
        /// The version data, current-version flags and version info list below all come from the
        /// wrapped injection, so they match what a direct read of it returns.
        /// </summary>
        int IDataItem.VersionNumber
        {
            get { return ((IDataItem)m_Injection).VersionNumber; }
        }

        long IDataItem.VersionTransactionNumber
        {
            get { return ((IDataItem)m_Injection).VersionTransactionNumber; }
        }

        bool IDataItem.IsCurrentVersion
        {
            get { return ((IDataItem)m_Injection).IsCurrentVersion; }
        }

        bool IDataItem.IsTypeVersioned
        {
            get { return ((IDataItem)m_Injection).IsTypeVersioned; }
        }

        System.Collections.ObjectModel.ReadOnlyCollection<IDataItemVersionInfo> IDataItem.VersionInfoList
        {
            get { return ((IDataItem)m_Injection).VersionInfoList; }
        }

        /// <summary>
        /// Returns the wrapped injection's version object as is; the result is not wrapped again,
        /// so it carries its own processing method and parent rather than the substituted ones.
        /// </summary>
        IDataItem IDataItem.GetVersion(int versionNumber)
        {
            return ((IDataItem)m_Injection).GetVersion(versionNumber);
        }

        IDataItem IDataItem.GetCurrentVersion()
        {
            return ((IDataItem)m_Injection).GetCurrentVersion();
        }

        /// <summary>
        /// Both overloads act on the wrapped injection and return its result unwrapped; the
        /// optional predicate is passed through unchanged.
        /// </summary>
        IDataItem IDataItem.MakeCurrentVersion()
        {
            return ((IDataItem)m_Injection).MakeCurrentVersion();
        }

        IDataItem IDataItem.MakeCurrentVersion(PairPredicate<IDataItem> revertChild)
        {
            return ((IDataItem)m_Injection).MakeCurrentVersion(revertChild);
        }

        /// <summary>
        /// Reverting changes the wrapped injection's stored state. Because the wrapper only holds a
        /// reference, the reverted values are visible through the wrapper afterwards.
        /// </summary>
        void IDataItem.Revert(int versionNumber)
        {
            ((IDataItem)m_Injection).Revert(versionNumber);
        }

        void IDataItem.Revert(int versionNumber, PairPredicate<IDataItem> revertChild)
        {
            ((IDataItem)m_Injection).Revert(versionNumber, revertChild);
        }

        bool IDataItem.HasVersioningAncestor
        {
            get { return ((IDataItem)m_Injection).HasVersioningAncestor; }
        }

        /// <summary>
        /// Log entries are read from the wrapped injection, so they describe its own creation,
        /// updates and version changes, not anything done to the wrapper.
        /// </summary>
        ITransactionLogEntry IDataItem.CreationLogEntry
        {
            get { return ((IDataItem)m_Injection).CreationLogEntry; }
        }

        ITransactionLogEntry IDataItem.LastUpdateLogEntry
        {
            get { return ((IDataItem)m_Injection).LastUpdateLogEntry; }
        }

        ITransactionLogEntry IDataItem.VersionCreationLogEntry
        {
            get { return ((IDataItem)m_Injection).VersionCreationLogEntry; }
        }

        ITransactionLogEntry IDataItem.VersionInvalidationLogEntry
        {
            get { return ((IDataItem)m_Injection).VersionInvalidationLogEntry; }
        }

        System.Collections.ObjectModel.ReadOnlyCollection<IItemAuditTrailEntry> IDataItem.ItemAuditTrail
        {
            get { return ((IDataItem)m_Injection).ItemAuditTrail; }
        }

        /// <summary>
        /// The entry is written to the wrapped injection's audit trail, since the wrapper keeps no
        /// trail of its own.
        /// </summary>
        void IDataItem.AddAuditTrailEntry(ItemOperation operation, string description)
        {
            ((IDataItem)m_Injection).AddAuditTrailEntry(operation, description);
        }

        IEnumerable<ICm6HistoryEntry> IDataItem.Cm6History
        {
            get { return ((IDataItem)m_Injection).Cm6History; }
        }

        IRedirectInfo IDataItem.RedirectInfo
        {
            get { return ((IDataItem)m_Injection).RedirectInfo; }
        }

        /// <summary>
        /// Every CopyTo overload forwards its arguments unchanged to the wrapped injection, which
        /// has no reference to this wrapper's processing method. The substitution is therefore not
        /// passed into the copy, and the returned item is not wrapped.
        /// </summary>
        IDataItem IDataItem.CopyTo(IParentItem parent)
        {
            return ((IDataItem)m_Injection).CopyTo(parent);
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, CopyOptions options)
        {
            return ((IDataItem)m_Injection).CopyTo(parent, options);
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, CopyOptions options, CopyProgressCallback progressCallback)
        {
            return ((IDataItem)m_Injection).CopyTo(parent, options, progressCallback);
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, string name)
        {
            return ((IDataItem)m_Injection).CopyTo(parent, name);
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, string name, CopyOptions options)
        {
            return ((IDataItem)m_Injection).CopyTo(parent, name, options);
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, string name, CopyOptions options, CopyProgressCallback progressCallback)
        {
            return ((IDataItem)m_Injection).CopyTo(parent, name, options, progressCallback);
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, Predicate<IDataItem> copyChild)
        {
            return ((IDataItem)m_Injection).CopyTo(parent, copyChild);
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options)
        {
            return ((IDataItem)m_Injection).CopyTo(parent, copyChild, options);
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
        {
            return ((IDataItem)m_Injection).CopyTo(parent, copyChild, options, progressCallback);
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild)
        {
            return ((IDataItem)m_Injection).CopyTo(parent, name, copyChild);
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options)
        {
            return ((IDataItem)m_Injection).CopyTo(parent, name, copyChild, options);
        }

        IDataItem IDataItem.CopyTo(IParentItem parent, string name, Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
        {
            return ((IDataItem)m_Injection).CopyTo(parent, name, copyChild, options, progressCallback);
        }

        /// <summary>
        /// Copies state from the given item into the wrapped injection, so an update through the
        /// wrapper changes the injection that other callers share.
        /// </summary>
        void IDataItem.UpdateFrom(IDataItem item)
        {
            ((IDataItem)m_Injection).UpdateFrom(item);
        }

        IEnumerable<Type> IDataItem.ParentTypes
        {
            get { return ((IDataItem)m_Injection).ParentTypes; }
        }

        /// <summary>
        /// Parent types, child relations and the parent relation below are those of the wrapped
        /// injection. They need not match the substituted processing method that Parent reports.
        /// </summary>
        IEnumerable<ParentChildRelationType> IDataItem.GetChildRelations(Type childType)
        {
            return ((IDataItem)m_Injection).GetChildRelations(childType);
        }

        ParentChildRelationType IDataItem.ParentRelation
        {
            get { return ((IDataItem)m_Injection).ParentRelation; }
        }

        /// <summary>
        /// Both Reload overloads reload the wrapped injection and return its result. The wrapper's
        /// processing method is a fixed reference and is not reloaded or replaced.
        /// </summary>
        bool IDataItem.Reload()
        {
            return ((IDataItem)m_Injection).Reload();
        }

        bool IDataItem.Reload(ItemReloadOptions options)
        {
            return ((IDataItem)m_Injection).Reload(options);
        }

        /// <summary>
        /// Forwarded, so the answer concerns only the wrapped injection; a change to the
        /// substituted processing method is not reflected here.
        /// </summary>
        bool IDataItem.HasChangedExternally()
        {
            return ((IDataItem)m_Injection).HasChangedExternally();
        }

        System.Transactions.Transaction IDataItem.Transaction
        {
            get { return ((IDataItem)m_Injection).Transaction; }
        }

        /// <summary>
        /// As with PropertyChanged, the transaction and dispose events below are subscribed on the
        /// wrapped injection. Removing a handler through the wrapper removes it from that injection
        /// too.
        /// </summary>
        event EventHandler<DataItemCommittingEventArgs> IDataItem.Committing
        {
            add
            {
                ((IDataItem)m_Injection).Committing += value;
            }
            remove
            {
                ((IDataItem)m_Injection).Committing -= value;
            }
        }

        event EventHandler<DataItemCommittedEventArgs> IDataItem.Committed
        {
            add
            {
                ((IDataItem)m_Injection).Committed += value;
            }
            remove
            {
                ((IDataItem)m_Injection).Committed -= value;
            }
        }

        event EventHandler<DataItemRolledBackEventArgs> IDataItem.RolledBack
        {
            add
            {
                ((IDataItem)m_Injection).RolledBack += value;
            }
            remove
            {
                ((IDataItem)m_Injection).RolledBack -= value;
            }
        }

        /// <summary>
        /// DataDisposing and DataDisposed reach handlers only when the wrapped injection raises
        /// them; the wrapper holds nothing disposable of its own.
        /// </summary>
        event EventHandler<DisposeEventArgs> IDataItem.DataDisposing
        {
            add
            {
                ((IDataItem)m_Injection).DataDisposing += value;
            }
            remove
            {
                ((IDataItem)m_Injection).DataDisposing -= value;
            }
        }

        event EventHandler<DisposeEventArgs> IDataItem.DataDisposed
        {
            add
            {
                ((IDataItem)m_Injection).DataDisposed += value;
            }
            remove
            {
                ((IDataItem)m_Injection).DataDisposed -= value;
            }
        }

        /// <summary>
        /// The type versions, lock status and transaction lock status are read from the wrapped
        /// injection.
        /// </summary>
        Version IDataItem.MinimumTypeVersion
        {
            get { return ((IDataItem)m_Injection).MinimumTypeVersion; }
        }

        Version IDataItem.CurrentTypeVersion
        {
            get { return ((IDataItem)m_Injection).CurrentTypeVersion; }
        }


        ILockStatus IDataItem.LockStatus
        {
            get { return ((IDataItem)m_Injection).LockStatus; }
        }

        ITransactionLockStatus IDataItem.TransactionLockStatus
        {
            get { return ((IDataItem)m_Injection).TransactionLockStatus; }
        }

        /// <summary>
        /// Marks the wrapped injection as changed, which affects anyone else holding it.
        /// </summary>
        void IDataItem.ForceChanged()
        {
            ((IDataItem)m_Injection).ForceChanged();
        }
        IRawDataStatistic IDataItem.GetRawDataStatistic()
        {
            return ((IDataItem)m_Injection).GetRawDataStatistic();
        }


        #endregion

        #region IOrderedItem Members

        /// <summary>
        /// Ordering within a parent is forwarded to the wrapped injection, so its relative id and
        /// moves refer to the wrapped injection's real parent, not to the processing method
        /// reported by Parent.
        /// </summary>
        int IOrderedItem.RelativeId
        {
            get { return ((IOrderedItem)m_Injection).RelativeId; }
        }

        /// <summary>
        /// Moves the wrapped injection itself; the wrapper's Parent is unaffected and keeps
        /// returning the processing method.
        /// </summary>
        void IOrderedItem.MoveTo(int index, IParentItem parent, bool skipTypeChecks)
        {
            ((IOrderedItem)m_Injection).MoveTo(index, parent, skipTypeChecks);
        }

        #endregion

        #region IParentItem Members

        /// <summary>
        /// The children, child types and child events below are those of the wrapped injection.
        /// </summary>
        IChildCollection IParentItem.Children
        {
            get { return ((IParentItem)m_Injection).Children; }
        }

        IEnumerable<Type> IParentItem.ChildTypes
        {
            get { return ((IParentItem)m_Injection).ChildTypes; }
        }

        /// <summary>
        /// Public as well as part of IParentItem, so callers can query it on the concrete type
        /// without casting.
        /// </summary>
        public bool ChildrenLoaded
        {
            get { return ((IParentItem)m_Injection).ChildrenLoaded; }
        }

        /// <summary>
        /// Both overloads resurrect into the wrapped injection and return its result unwrapped.
        /// </summary>
        IDataItem IParentItem.ResurrectChildItem(IDataItem oldChildVersion)
        {
            return ((IParentItem)m_Injection).ResurrectChildItem(oldChildVersion);
        }

        IDataItem IParentItem.ResurrectChildItem(IDataItem oldChildVersion, PairPredicate<IDataItem> revertChild)
        {
            return ((IParentItem)m_Injection).ResurrectChildItem(oldChildVersion, revertChild);
        }

        event EventHandler<DisposeEventArgs> IParentItem.ChildrenDisposing
        {
            add
            {
                ((IParentItem)m_Injection).ChildrenDisposing += value;
            }
            remove
            {
                ((IParentItem)m_Injection).ChildrenDisposing -= value;
            }
        }

        event EventHandler<DisposeEventArgs> IParentItem.ChildrenDisposed
        {
            add
            {
                ((IParentItem)m_Injection).ChildrenDisposed += value;
            }
            remove
            {
                ((IParentItem)m_Injection).ChildrenDisposed -= value;
            }
        }

        #endregion

        #region IInjection Members

        /// <summary>
        /// The IInjection data properties below read and write the wrapped injection directly. A
        /// value set through the wrapper is immediately visible on the wrapped injection and to
        /// every other holder of it.
        /// </summary>
        Common.DataTypes.StringValue IInjection.Category
        {
            get
            {
                return m_Injection.Category;
            }
            set
            {
                m_Injection.Category = value;
            }
        }

        Common.DataTypes.NumericValue IInjection.Type
        {
            get
            {
                return m_Injection.Type;
            }
            set
            {
                m_Injection.Type = value;
            }
        }

        Common.DataTypes.NumericValue IInjection.Status
        {
            get
            {
                return m_Injection.Status;
            }
            set
            {
                m_Injection.Status = value;
            }
        }

        Common.DataTypes.StringValue IInjection.Comment
        {
            get
            {
                return m_Injection.Comment;
            }
            set
            {
                m_Injection.Comment = value;
            }
        }

        Common.DataTypes.StringValue IInjection.ConcentrationLevel
        {
            get
            {
                return m_Injection.ConcentrationLevel;
            }
            set
            {
                m_Injection.ConcentrationLevel = value;
            }
        }

        Common.DataTypes.StringValue IInjection.Position
        {
            get
            {
                return m_Injection.Position;
            }
            set
            {
                m_Injection.Position = value;
            }
        }

        Common.DataTypes.NumericValue IInjection.InjectVolume
        {
            get
            {
                return m_Injection.InjectVolume;
            }
            set
            {
                m_Injection.InjectVolume = value;
            }
        }

        Common.DataTypes.DateTimeOffsetValue IInjection.InjectTime
        {
            get
            {
                return m_Injection.InjectTime;
            }
            set
            {
                m_Injection.InjectTime = value;
            }
        }

        Common.DataTypes.StringValue IInjection.SpikeGroup
        {
            get
            {
                return m_Injection.SpikeGroup;
            }
            set
            {
                m_Injection.SpikeGroup = value;
            }
        }

        /// <summary>
        /// Still the wrapped injection's own stored name. It is read and written independently of
        /// ProcessingMethod below, which returns the substituted object, so the name and the object
        /// need not correspond.
        /// </summary>
        Common.DataTypes.StringValue IInjection.ProcessingMethodName
        {
            get
            {
                return m_Injection.ProcessingMethodName;
            }
            set
            {
                m_Injection.ProcessingMethodName = value;
            }
        }

        /// <summary>
        /// Returns the processing method given to the constructor instead of the wrapped
        /// injection's own. This substitution is what code reading the processing method through
        /// the wrapper receives.
        /// </summary>
        IProcessingMethod IInjection.ProcessingMethod
        {
            get
            {
                return m_ProcessingMethod;
            }
            // The assigned value is dropped without an exception, so both the wrapper's processing
            // method and the wrapped injection's own stay unchanged.
            set
            {
                // not available
            }
        }

        Common.DataTypes.StringValue IInjection.InstrumentMethodName
        {
            get
            {
                return m_Injection.InstrumentMethodName;
            }
            set
            {
                m_Injection.InstrumentMethodName = value;
            }
        }

        /// <summary>
        /// Unlike ProcessingMethod, the instrument method is not substituted; reads and writes go
        /// to the wrapped injection.
        /// </summary>
        IInstrumentMethod IInjection.InstrumentMethod
        {
            get
            {
                return m_Injection.InstrumentMethod;
            }
            set
            {
                m_Injection.InstrumentMethod = value;
            }
        }

        Common.DataTypes.NumericValue IInjection.Weight
        {
            get
            {
                return m_Injection.Weight;
            }
            set
            {
                m_Injection.Weight = value;
            }
        }

        Common.DataTypes.NumericValue IInjection.DilutionFactor
        {
            get
            {
                return m_Injection.DilutionFactor;
            }
            set
            {
                m_Injection.DilutionFactor = value;
            }
        }

        Common.DataTypes.NumericValue IInjection.IstdAmount
        {
            get
            {
                return m_Injection.IstdAmount;
            }
            set
            {
                m_Injection.IstdAmount = value;
            }
        }

        Common.DataTypes.StringValue IInjection.Identification
        {
            get
            {
                return m_Injection.Identification;
            }
            set
            {
                m_Injection.Identification = value;
            }
        }

        Common.DataTypes.StringValue IInjection.ReplicateId
        {
            get
            {
                return m_Injection.ReplicateId;
            }
            set
            {
                m_Injection.ReplicateId = value;
            }
        }

        /// <summary>
        /// Signals, audit trail, spectral fields, MS raw items and custom field values are
        /// read-only here and come straight from the wrapped injection.
        /// </summary>
        ISignalList IInjection.Signals
        {
            get
            {
                return m_Injection.Signals;
            }
        }

        IAuditTrail IInjection.AuditTrail
        {
            get
            {
                return m_Injection.AuditTrail;
            }
        }

        ISpectralFieldList IInjection.SpectralFields
        {
            get
            {
                return m_Injection.SpectralFields;
            }
        }

        IMSRawItemList IInjection.MSRawItems
        {
            get
            {
                return m_Injection.MSRawItems;
            }
        }

        ICustomFieldValueCollection IInjection.CustomFieldValues
        {
            get
            {
                return m_Injection.CustomFieldValues;
            }
        }

        /// <summary>
        /// Lock state is forwarded in both directions, so locking through the wrapper locks the
        /// wrapped injection itself.
        /// </summary>
        bool IInjection.SingleInjectionLocked
        {
            get
            {
                return m_Injection.SingleInjectionLocked;
            }
            set
            {
                m_Injection.SingleInjectionLocked = value;
            }
        }

        ITransactionLogEntry IInjection.SingleInjectionLockLogEntry
        {
            get
            {
                return m_Injection.SingleInjectionLockLogEntry;
            }
        }

        /// <summary>
        /// This string-valued property is separate from the Guid returned by IDataItem.Id; both are
        /// forwarded, and nothing here keeps them in step.
        /// </summary>
        Common.DataTypes.StringValue IInjection.Guid
        {
            get
            {
                return m_Injection.Guid;
            }
            set
            {
                m_Injection.Guid = value;
            }
        }

        Common.DataTypes.NumericValue IInjection.NumberOfReinjections
        {
            get
            {
                return m_Injection.NumberOfReinjections;
            }
            set
            {
                m_Injection.NumberOfReinjections = value;
            }
        }

        Common.DataTypes.NumericValue IInjection.AutoDilutionRatio
        {
            get
            {
                return m_Injection.AutoDilutionRatio;
            }
            set
            {
                m_Injection.AutoDilutionRatio = value;
            }
        }

        /// <summary>
        /// Resets the acquisition state of the wrapped injection; the flag is passed through
        /// unchanged.
        /// </summary>
        void IInjection.ResetAcquisitionState(bool implicitUpdate)
        {
            m_Injection.ResetAcquisitionState(implicitUpdate);
        }

        /// <summary>
        /// Answers for the wrapped injection's raw data only.
        /// </summary>
        bool IInjection.HasRawData()
        {
            return m_Injection.HasRawData();
        }

        /// <summary>
        /// Setting this flag through the wrapper changes the wrapped injection's flag as well.
        /// </summary>
        bool IInjection.IsRetentionTimeStandard
        {
            get
            {
                return m_Injection.IsRetentionTimeStandard;
            }
            set
            {
                m_Injection.IsRetentionTimeStandard = value;
            }
        }

        #endregion

        #region IInjection Custom Members

        /// <summary>
        /// Loads the data of the wrapped injection.
        /// </summary>
        /// <param name="bulkLoad">Activate loading for all injection of the list</param>
        public void LoadData(bool bulkLoad)
        {
            // Public rather than an explicit interface member, and callers use it without casting;
            // the flag is passed through unchanged.
            m_Injection.LoadData(bulkLoad);
        }
        #endregion
    }
}
