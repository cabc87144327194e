/*
 * Presents an instrument-side signal through the data layer's signal and data-item interfaces, so
 * code that reads Mivotor.Chromeleon.Data.ISignal can read it. The constructor builds a nested
 * reader that copies every point of the source signal's Data into a DataPoint array once, and
 * SignalReader hands out that same reader for the adapter's lifetime. Count and the indexer are
 * served from that snapshot. The two axes and the index lookups query the source Data on every
 * call, so they follow its current state rather than the snapshot.
 */
namespace Mivotor.Chromeleon.Instruments.Client
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Transactions;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Data.Common;
    using Mivotor.Chromeleon.RawData;
    using Mivotor.Common.Plotting.Geometry;

    /// <summary>
    /// Wraps one instrument signal. Its point data comes from a reader created once in the
    /// constructor, which cannot be replaced because the field is readonly.
    /// </summary>
    public class DataSignalAdapter : Mivotor.Chromeleon.Data.ISignal, IParentItem, IDataItem, INotifyPropertyChanged, ISerializableBinaryData
    {
        /// <summary>
        /// Created in the constructor and returned unchanged by SignalReader, so every caller
        /// shares the same cached points.
        /// </summary>
        private readonly DataSignalReaderAdapter m_SignalReader;

        /// <summary>
        /// Reads all of the source Data at once through the reader's constructor, so the cost grows
        /// with the number of points. A null signal fails here with a NullReferenceException rather
        /// than on the first read.
        /// </summary>
        public DataSignalAdapter(ISignal instrumentSignal)
        {
            m_SignalReader = new DataSignalReaderAdapter(instrumentSignal);
        }

        /// <summary>
        /// Serves point reads from an array filled at construction, and serves axis and index
        /// queries from the wrapped signal's live Data.
        /// </summary>
        class DataSignalReaderAdapter : ISignalReader
        {
            /// <summary>
            /// Kept so that the axis bounds and GetIndexBelow are taken from the source on each
            /// call rather than from the cache.
            /// </summary>
            private readonly ISignal m_InstrumentSignal;
            /// <summary>
            /// Point count read once at construction and equal to the cache length. It bounds the
            /// indexer and caps both index lookups, and it does not change if the source Data later
            /// holds more points.
            /// </summary>
            private readonly int m_Count;
            /// <summary>
            /// Holds one DataPoint per source point in the same order: entry i is built from
            /// Data[i].X and Data[i].Y.
            /// </summary>
            private readonly DataPoint[] m_DataPointsCache;

            public DataSignalReaderAdapter(ISignal instrumentSignal)
            {
                this.m_InstrumentSignal = instrumentSignal;
                this.m_Count = this.m_InstrumentSignal.Data.Count;

                this.m_DataPointsCache = new DataPoint[this.m_Count];
                // Copies the X and Y values point by point. For a signal with 3 points the array
                // gets indices 0, 1 and 2, and Count is 3. With 0 points the loop does not run and
                // the array stays empty.
                for (int i = 0; i < this.m_Count; i++)
                {
                    this.m_DataPointsCache[i] = new DataPoint(this.m_InstrumentSignal.Data[i].X, this.m_InstrumentSignal.Data[i].Y);
                }
            }

            /// <summary>
            /// Value range taken from the bounding box's Top and Bottom, passed to Axis in that
            /// order. A new Axis is built on each get from the live source data.
            /// </summary>
            public IAxis SignalAxis
            {
                get
                {
                    var boundingBox = this.m_InstrumentSignal.Data.BoundingBox;

                    return new Axis(boundingBox.Top, this.m_InstrumentSignal.Data.BoundingBox.Bottom);
                }
            }

            /// <summary>
            /// Time range taken from the bounding box's Left and Right. It is built fresh on each
            /// get, so it follows the source data rather than the snapshot.
            /// </summary>
            public IAxis TimeAxis
            {
                get
                {
                    var boundingBox = this.m_InstrumentSignal.Data.BoundingBox;

                    return new Axis(boundingBox.Left, this.m_InstrumentSignal.Data.BoundingBox.Right);
                }
            }

            /// <summary>
            /// Gets the total number of data points in the signal.
            /// </summary>
            /// <value>The count.</value>
            public int Count
            {
                // Returns the snapshot size fixed in the constructor, not the source's current
                // count.
                get
                {
                    return this.m_Count;
                }
            }

            /// <summary>
            /// Gets the index of the point with an x-coordinate that
            /// is greater than or equal to the specified value.
            /// If no such index exists, the method return value <see cref="Count"/>.
            /// </summary>
            /// <param name="x">The x-coordinate.</param>
            /// <returns>
            /// The index of the point with an x-coordinate that is
            /// greater than or equal to the specified value.
            /// </returns>
            public int IndexAtOrAfter(double x)
            {
                // The value from GetIndexBelow is passed on, capped at the cached Count, and
                // IndexAtOrBefore below returns one less. So the two results always differ by one:
                // if this returns 5, IndexAtOrBefore returns 4.
                var indexBelow = m_InstrumentSignal.Data.GetIndexBelow(x);

                // Example with Count 10: a GetIndexBelow result of 10 or 12 becomes 10, the "no
                // such index" value named in the summary, while a result of 7 passes through as 7.
                return Math.Min(indexBelow, this.m_Count);
            }

            /// <summary>
            /// Gets the index of the point with an x-coordinate that
            /// is less than or equal to the specified value.
            /// If no such index exists, the method returns <c>-1</c>.
            /// </summary>
            /// <param name="x">The x-coordinate.</param>
            /// <returns>
            /// The index of the point with an x-coordinate that is
            /// less then or equal to the specified value.
            /// </returns>
            public int IndexAtOrBefore(double x)
            {
                // Applies the same cap as IndexAtOrAfter, but inline. With Count 0 the cap keeps
                // this value at most 0, so the method returns at most -1.
                var indexBelow = Math.Min(m_InstrumentSignal.Data.GetIndexBelow(x), this.m_Count);

                // One less than the capped GetIndexBelow value, so a value of 0 gives -1.
                return indexBelow - 1;
            }

            /// <summary>
            /// Gets the <see cref="DataPoint"/> with the specified index.
            /// The point must be within the range between <c>0</c> and <see cref="Count"/>.
            /// </summary>
            public DataPoint this[int index]
            {
                get
                {
                    // The bound is checked against the cached Count. With 10 points, indexes 0 to
                    // 9 are valid and -1 or 10 throws ArgumentOutOfRangeException. With an empty
                    // signal, every index throws.
                    if (index < 0 || index >= Count)
                    {
                        throw new ArgumentOutOfRangeException("index");
                    }

                    // Returns the point copied at construction, not a fresh read from the source.
                    return this.m_DataPointsCache[index];
                }
            }

            public string ChannelName
            {
                get { throw new NotImplementedException(); }
            }

            public Version CreationVersion
            {
                get { throw new NotImplementedException(); }
            }

            public string DetectorDevice
            {
                get { throw new NotImplementedException(); }
            }

            public string DriverId
            {
                get { throw new NotImplementedException(); }
            }

            public ReadOnlyCollection<HoldPeriod> HoldPeriods
            {
                get { throw new NotImplementedException(); }
            }

            public bool IsContinuous
            {
                get { throw new NotImplementedException(); }
            }

            public bool IsEvaluated
            {
                get { throw new NotImplementedException(); }
            }

            public bool IsFinished
            {
                get { throw new NotImplementedException(); }
            }

            public bool IsVirtualChannel
            {
                get { throw new NotImplementedException(); }
            }

            public bool IsOnlineExtract
            {
                get { throw new NotImplementedException(); }
            }

            public string Label
            {
                get { throw new NotImplementedException(); }
            }

            public double LegacyDetectorRangeMax
            {
                get { throw new NotImplementedException(); }
            }

            public double LegacyFactor
            {
                get { throw new NotImplementedException(); }
            }

            public ISignalMetadata Metadata
            {
                get { throw new NotImplementedException(); }
            }

            public ReadOnlyCollection<ISignalEvent> SignalEvents
            {
                get { throw new NotImplementedException(); }
            }

            public double StepMax
            {
                get { throw new NotImplementedException(); }
            }

            public double StepMin
            {
                get { throw new NotImplementedException(); }
            }

            public string User
            {
                get { throw new NotImplementedException(); }
            }

            public IEnumerator<DataPoint> GetEnumerator()
            {
                throw new NotImplementedException();
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                throw new NotImplementedException();
            }
        }

        #region IDataItem

        /// <summary>
        /// Always returns the same instance created in the constructor, so repeated calls do not
        /// rebuild the cache.
        /// </summary>
        public ISignalReader SignalReader
        {
            get 
            {
                return this.m_SignalReader;
            }
        }

        public IChromatogram Chromatogram
        {
            get { throw new NotImplementedException(); }
        }

        public Mivotor.Chromeleon.Data.ISignal MakePersistent()
        {
            throw new NotImplementedException();
        }

        public ISignalMetadata Metadata
        {
            get { throw new NotImplementedException(); }
        }

        public IEnumerable<Type> ChildTypes
        {
            get { throw new NotImplementedException(); }
        }

        public IChildCollection Children
        {
            get { throw new NotImplementedException(); }
        }

        public bool ChildrenLoaded
        {
            get { throw new NotImplementedException(); }
        }

        public event EventHandler<DisposeEventArgs> ChildrenDisposed
        {
            add { throw new NotImplementedException(); }
            remove { throw new NotImplementedException(); }
        }

        public event EventHandler<DisposeEventArgs> ChildrenDisposing
        {
            add { throw new NotImplementedException(); }
            remove { throw new NotImplementedException(); }
        }

        public IDataItem ResurrectChildItem(IDataItem oldChildVersion, PairPredicate<IDataItem> revertChild)
        {
            throw new NotImplementedException();
        }

        public IDataItem ResurrectChildItem(IDataItem oldChildVersion)
        {
            throw new NotImplementedException();
        }

        public IRawDataStatistic GetRawDataStatistic()
        {
            throw new NotImplementedException();
        }

        public void AddAuditTrailEntry(ItemOperation operation, string description)
        {
            throw new NotImplementedException();
        }

        public IEnumerable<ICm6HistoryEntry> Cm6History
        {
            get { throw new NotSupportedException(); }
        }

        public event EventHandler<DataItemCommittedEventArgs> Committed
        {
            add { throw new NotImplementedException(); }
            remove { throw new NotImplementedException(); }
        }

        public event EventHandler<DataItemCommittingEventArgs> Committing
        {
            add { throw new NotImplementedException(); }
            remove { throw new NotImplementedException(); }
        }

        public IItemList ContainingList
        {
            get { throw new NotImplementedException(); }
        }

        public Guid CopiedId
        {
            get { throw new NotImplementedException(); }
        }

        public IDataItem CopyTo(IParentItem parent, string name, System.Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
        {
            throw new NotImplementedException();
        }

        public IDataItem CopyTo(IParentItem parent, string name, System.Predicate<IDataItem> copyChild, CopyOptions options)
        {
            throw new NotImplementedException();
        }

        public IDataItem CopyTo(IParentItem parent, string name, System.Predicate<IDataItem> copyChild)
        {
            throw new NotImplementedException();
        }

        public IDataItem CopyTo(IParentItem parent, System.Predicate<IDataItem> copyChild, CopyOptions options, CopyProgressCallback progressCallback)
        {
            throw new NotImplementedException();
        }

        public IDataItem CopyTo(IParentItem parent, System.Predicate<IDataItem> copyChild, CopyOptions options)
        {
            throw new NotImplementedException();
        }

        public IDataItem CopyTo(IParentItem parent, System.Predicate<IDataItem> copyChild)
        {
            throw new NotImplementedException();
        }

        public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options, CopyProgressCallback progressCallback)
        {
            throw new NotImplementedException();
        }

        public IDataItem CopyTo(IParentItem parent, string name, CopyOptions options)
        {
            throw new NotImplementedException();
        }

        public IDataItem CopyTo(IParentItem parent, string name)
        {
            throw new NotImplementedException();
        }

        public IDataItem CopyTo(IParentItem parent, CopyOptions options, CopyProgressCallback progressCallback)
        {
            throw new NotImplementedException();
        }

        public IDataItem CopyTo(IParentItem parent, CopyOptions options)
        {
            throw new NotImplementedException();
        }

        public IDataItem CopyTo(IParentItem parent)
        {
            throw new NotImplementedException();
        }

        public ITransactionLogEntry CreationLogEntry
        {
            get { throw new NotImplementedException(); }
        }

        public Version CurrentTypeVersion
        {
            get { throw new NotImplementedException(); }
        }

        public event EventHandler<DisposeEventArgs> DataDisposed
        {
            add { throw new NotImplementedException(); }
            remove { throw new NotImplementedException(); }
        }

        public event EventHandler<DisposeEventArgs> DataDisposing
        {
            add { throw new NotImplementedException(); }
            remove { throw new NotImplementedException(); }
        }

        public IDataSource DataSource
        {
            get { throw new NotImplementedException(); }
        }

        public void Delete()
        {
            throw new NotImplementedException();
        }

        public bool Inserted
        {
            get { throw new NotImplementedException(); }
        }

        public bool Copied
        {
            get { throw new NotImplementedException(); }
        }

        public bool Deleted
        {
            get { throw new NotImplementedException(); }
        }

        public string Extension
        {
            get { throw new NotImplementedException(); }
        }

        public void ForceChanged()
        {
            throw new NotImplementedException();
        }

        public IEnumerable<ParentChildRelationType> GetChildRelations(Type childType)
        {
            throw new NotImplementedException();
        }

        public IDataItem GetCurrentVersion()
        {
            throw new NotImplementedException();
        }

        public IDataItem GetVersion(int versionNumber)
        {
            throw new NotImplementedException();
        }

        public bool HasChangedExternally()
        {
            throw new NotImplementedException();
        }

        public bool HasVersioningAncestor
        {
            get { throw new NotImplementedException(); }
        }

        public IDataSourceHost Host
        {
            get { throw new NotImplementedException(); }
        }

        public Guid Id
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsCurrentVersion
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsTypeVersioned
        {
            get { throw new NotImplementedException(); }
        }

        public ReadOnlyCollection<IItemAuditTrailEntry> ItemAuditTrail
        {
            get { throw new NotImplementedException(); }
        }

        public ITransactionLogEntry LastUpdateLogEntry
        {
            get { throw new NotImplementedException(); }
        }

        public ILockStatus LockStatus
        {
            get { throw new NotImplementedException(); }
        }

        public bool Locked
        {
            get { throw new NotImplementedException(); }
        }

        public IDataItem MakeCurrentVersion(PairPredicate<IDataItem> revertChild)
        {
            throw new NotImplementedException();
        }

        public IDataItem MakeCurrentVersion()
        {
            throw new NotImplementedException();
        }

        public Version MinimumTypeVersion
        {
            get { throw new NotImplementedException(); }
        }

        public string Name
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public IParentItem Parent
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public ParentChildRelationType ParentRelation
        {
            get { throw new NotImplementedException(); }
        }

        public IEnumerable<Type> ParentTypes
        {
            get { throw new NotImplementedException(); }
        }

        public IRedirectInfo RedirectInfo
        {
            get { throw new NotImplementedException(); }
        }

        public bool Reload(ItemReloadOptions options)
        {
            throw new NotImplementedException();
        }

        public bool Reload()
        {
            throw new NotImplementedException();
        }

        public void Revert(int versionNumber, PairPredicate<IDataItem> revertChild)
        {
            throw new NotImplementedException();
        }

        public void Revert(int versionNumber)
        {
            throw new NotImplementedException();
        }

        public event EventHandler<DataItemRolledBackEventArgs> RolledBack
        {
            add { throw new NotImplementedException(); }
            remove { throw new NotImplementedException(); }
        }

        public ISequence Sequence
        {
            get { throw new NotImplementedException(); }
        }

        public ILockableItem TopLockingItem
        {
            get { throw new NotImplementedException(); }
        }

        public Transaction Transaction
        {
            get { throw new NotImplementedException(); }
        }

        public ITransactionLockStatus TransactionLockStatus
        {
            get { throw new NotImplementedException(); }
        }

        public void UpdateFrom(IDataItem item)
        {
            throw new NotImplementedException();
        }

        public Uri Url
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Returns the constant false for every instance and reads no state.
        /// </summary>
        public bool TypeHasUrlLimit
        {
            get { return false; }
        }

        public ITransactionLogEntry VersionCreationLogEntry
        {
            get { throw new NotImplementedException(); }
        }

        public ReadOnlyCollection<IDataItemVersionInfo> VersionInfoList
        {
            get { throw new NotImplementedException(); }
        }

        public ITransactionLogEntry VersionInvalidationLogEntry
        {
            get { throw new NotImplementedException(); }
        }

        public int VersionNumber
        {
            get { throw new NotImplementedException(); }
        }

        public long VersionTransactionNumber
        {
            get { throw new NotImplementedException(); }
        }

        #endregion IDataItem

        #region IPropertySetBase

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { throw new NotImplementedException(); }
            remove { throw new NotImplementedException(); }
        }

        #endregion IPropertySetBase

        #region ISerializableBinaryData

        public void ReadBinaryDataFrom(BinaryReader reader)
        {
            throw new NotImplementedException();
        }

        public void WriteBinaryDataTo(BinaryWriter writer)
        {
            throw new NotImplementedException();
        }

        #endregion ISerializableBinaryData
    }
}
