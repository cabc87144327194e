/*
 * Serves the signal metadata of a ghost signal by combining three sources: a permanent part given
 * to the constructor, a database part loaded from the owning GhostSignal on first use, and a file
 * part supplied from outside through the FilePart setter. Each ISignalMetadata member forwards to
 * one of these parts, so the member a caller reads decides whether a database load happens. Reset
 * and ResetFilePart drop the cached parts. IsDatabasePartLoaded and IsFilePartLoaded let callers
 * test the cache without starting a load.
 */
using System;
using System.Collections.ObjectModel;
using Mivotor.Chromeleon.RawData;
using Mivotor.Chromeleon.RawData.MS;
using JetBrains.Annotations;

namespace Mivotor.Chromeleon.Data
{
    internal class GhostSignalMetadata : ISignalMetadata, ICloneable
    {
        [NotNull]
        private readonly GhostSignal m_Owner;
        /// <summary>
        /// Both caches start null. The file part is set only through the FilePart setter, while the
        /// database part fills itself on first read.
        /// </summary>
        private SignalMetadataFilePart m_FilePart;
        private SignalMetadataDatabasePart m_DatabasePart;
        [NotNull]
        private readonly PermanentSignalMetadata m_PermanentPart;
        
        public GhostSignalMetadata([NotNull] GhostSignal owner, PermanentSignalMetadata permanentPart)
        {
            m_Owner = owner;
            m_PermanentPart = permanentPart;
        }

        /// <summary>
        /// The setter rejects null, so only Reset or ResetFilePart can clear the file part again.
        /// Members that read it, such as DataPointCount, the step bounds and the axes, need a file
        /// part to have been set first.
        /// </summary>
        internal SignalMetadataFilePart FilePart
        {
            get
            {
                if (m_FilePart == null)
                {
                    var signalReader = m_Owner.SignalReader;
                }
                return m_FilePart;
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException("value");
                m_FilePart = value;
            }
        }

        [NotNull]
        internal SignalMetadataDatabasePart DatabasePart
        {
            get
            {
                // Loaded once through the owner and kept until Reset, so repeated reads of
                // IsFinished, DetectorDevice or DriverId cost a single load.
                if (m_DatabasePart == null)
                    m_DatabasePart = m_Owner.LoadDatabaseMetadataOfSignal();
                return m_DatabasePart;
            }
        }

        /// <summary>
        /// Clears both caches. The next DatabasePart read reloads from the owner, while the file
        /// part stays empty until it is set again.
        /// </summary>
        public void Reset()
        {
            m_DatabasePart = null;
            m_FilePart = null;
        }

        /// <summary>
        /// Keeps the database part, so only the file-derived values need to be supplied again.
        /// </summary>
        public void ResetFilePart()
        {
            m_FilePart = null;
        }

        /// <summary>
        /// These flags read the fields directly and never start a load.
        /// </summary>
        public bool IsDatabasePartLoaded { get { return m_DatabasePart != null; } }
        public bool IsFilePartLoaded { get { return m_FilePart != null; } }

        /// <summary>
        /// Builds a new read-only view over the permanent part's items on each call.
        /// </summary>
        public ReadOnlyCollection<IMetadataItem> MetadataItems
        {
            get
            {
                return m_PermanentPart.MetadataItems.AsReadOnly();
            }
        }

        /// <summary>
        /// Copying is not supported: Clone throws NotSupportedException on every call.
        /// </summary>
        public object Clone()
        {
            throw new NotSupportedException();
        }

        #region ISignalMetadata Members

        public int DataPointCount
        {
            get
            {
                return FilePart.DataPointCount;
            }
        }

        public IAxis TimeAxis
        {
            get
            {
                return FilePart.TimeAxis;
            }
        }

        public double StepMin
        {
            get
            {
                return FilePart.StepMin;
            }
        }

        public double StepMax
        {
            get
            {
                return FilePart.StepMax;
            }
        }

        public IAxis SignalAxis
        {
            get
            {
                return FilePart.SignalAxis;
            }
        }

        public double LegacyDetectorRangeMax
        {
            get
            {
                return m_PermanentPart.LegacyDetectorRangeMax;
            }
        }

        public double LegacyFactor
        {
            get
            {
                return m_PermanentPart.LegacyFactor;
            }
        }

        public string ChannelName
        {
            get
            {
                return m_PermanentPart.ChannelName;
            }
        }

        public string Label
        {
            get
            {
                return m_PermanentPart.Label;
            }
        }

        /// <summary>
        /// Unlike most flags here, IsFinished comes from the database part, so the first read loads
        /// database metadata from the owner.
        /// </summary>
        public bool IsFinished
        {
            get
            {
                return DatabasePart.IsFinished;
            }
        }

        public bool IsEvaluated
        {
            get
            {
                return m_PermanentPart.IsEvaluated;
            }
        }

        public bool IsContinuous
        {
            get
            {
                return m_PermanentPart.IsContinuous;
            }
        }

        public bool IsVirtualChannel
        {
            get
            {
                return m_PermanentPart.IsVirtualChannel;
            }
        }

        public bool IsOnlineExtract
        {
            get
            {
                return m_PermanentPart.IsOnlineExtract;
            }
        }

        public string DetectorDevice
        {
            get
            {
                return DatabasePart.DetectorDevice;
            }
        }

        public string DriverId
        {
            get
            {
                return DatabasePart.DriverId;
            }
        }

        public string User
        {
            get
            {
                return m_PermanentPart.User;
            }
        }

        /// <summary>
        /// Always returns null.
        /// </summary>
        public Version CreationVersion
        {
            get
            {
                return null;
            }
        }

        public ReadOnlyCollection<HoldPeriod> HoldPeriods
        {
            get
            {
                return m_PermanentPart.HoldPeriods;
            }
        }

        public IMSSignalExtractionParameters MSSignalExtractionParameters
        {
            get
            {
                return m_PermanentPart.MSSignalExtractionParameters;
            }
        }

        public ISmoothingParameters SmoothingParameters
        {
            get
            {
                return m_PermanentPart.SmoothingParameters;
            }
        }

        public Guid? ComponentCopiedId
        {
            get
            {
                return m_PermanentPart.ComponentCopiedId;
            }
        }

        public Guid? TraceId
        {
            get
            {
                return m_PermanentPart.TraceId;
            }
        }

        /// <summary>
        /// Implemented explicitly, so SignalEvents is reachable only through an ISignalMetadata
        /// reference.
        /// </summary>
        ReadOnlyCollection<ISignalEvent> ISignalMetadata.SignalEvents
        {
            get
            {
                return m_PermanentPart.SignalEvents;
            }
        }

        #endregion
    }
}
