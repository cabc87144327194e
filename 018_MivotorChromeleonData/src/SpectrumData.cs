/*
 * Holds one spectrum: its point list, retention time and unit, scan and signal axes, step range,
 * detector, comment, optional integration and reference values, and extra metadata keyed by short
 * name. Fields marked CmDataMember are serialized, and GetKnownTypes gives the serializer the
 * types they contain. The copy constructor builds new axes, point list and metadata items.
 * AddToHash feeds every value to a hash writer in a fixed order.
 */
using System;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// KnownTypes names GetKnownTypes, which returns the static type list below.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    public class SpectrumData : ItemData, IHashable
    {
        /// <summary>
        /// Shared by all instances; GetKnownTypes returns this list itself, not a copy.
        /// </summary>
        static System.Collections.Generic.List<Type> m_KnownTypeList = new System.Collections.Generic.List<Type> {
            typeof(SpectrumPointList),
            typeof(Axis),
            typeof(MetadataItem)
        };

        /// <summary>
        /// The public constructor leaves this null until Points is set.
        /// </summary>
        [CmDataMember] private SpectrumPointList m_Points;
        [CmDataMember] private double m_RetentionTime;
        [CmDataMember] private String m_TimeUnit;
        [CmDataMember] private Axis m_ScanAxis;
        [CmDataMember] private double m_StepMin;
        [CmDataMember] private double m_StepMax;
        [CmDataMember] private Axis m_SignalAxis;
        [CmDataMember] private String m_DetectorDevice;
        [CmDataMember] private String m_Comment = string.Empty;
        /// <summary>
        /// The three nullable values use null to mean that no value is recorded.
        /// </summary>
        [CmDataMember] private double? m_IntegrationTime;
        [CmDataMember] private double? m_ReferenceScanAxisValue;
        [CmDataMember] private double? m_ReferenceBandwidth;
        /// <summary>
        /// Keyed by each item's ShortName when copied.
        /// </summary>
        [CmDataMember] private System.Collections.Generic.Dictionary<string,IMetadataItem> m_AdditionalMetadata;
        
        /// <summary>
        /// Creates empty axes and an empty metadata dictionary so these are never null; the points,
        /// time unit and detector stay unset.
        /// </summary>
        public SpectrumData(DataItem item)
            : base(item)
        {
            m_ScanAxis = new Axis();
            m_SignalAxis = new Axis();
            m_AdditionalMetadata = new System.Collections.Generic.Dictionary<string, IMetadataItem>();
        }

        /// <summary>
        /// Copies the scalar values and builds new axis, point list and metadata objects, so
        /// editing the copy's axes or metadata leaves the source unchanged.
        /// </summary>
        internal SpectrumData(SpectrumData data,
                              DataItem item)
            : base(data,
                   item)
        {
            m_RetentionTime = data.m_RetentionTime;
            m_TimeUnit = data.m_TimeUnit;
            m_StepMin = data.m_StepMin;
            m_StepMax = data.m_StepMax;
            m_DetectorDevice = data.m_DetectorDevice;
            m_Comment = data.m_Comment;
            m_IntegrationTime = data.m_IntegrationTime;
            m_ReferenceScanAxisValue = data.m_ReferenceScanAxisValue;
            m_ReferenceBandwidth = data.m_ReferenceBandwidth;
            m_ScanAxis = new Axis(data.m_ScanAxis);
            m_SignalAxis = new Axis(data.m_SignalAxis);
            m_AdditionalMetadata = new System.Collections.Generic.Dictionary<string, IMetadataItem>();
            // Each item is copied into a new MetadataItem and keyed by its ShortName, whatever key
            // it had in the source. Dictionary.Add throws ArgumentException if two items share a
            // ShortName.
            if (data.AdditionalMetadata != null)
            {
                MetadataItem itemNew;
                foreach (IMetadataItem metadataItem in data.AdditionalMetadata.Values)
                {
                    itemNew = new MetadataItem(metadataItem);
                    m_AdditionalMetadata.Add(itemNew.ShortName, itemNew);
                }
            }
            m_Points = new SpectrumPointList(data.m_Points);
        }

        internal SpectrumPointList Points
        {
            get
            {
                return m_Points;
            }
            // Stores the given list itself, not a copy.
            set
            {
                m_Points = value;
            }
        }

        internal double RetentionTime
        {
            get
            {
                return m_RetentionTime;
            }

            set
            {
                m_RetentionTime = value;
            }
        }

        internal String TimeUnit
        {
            get
            {
                return m_TimeUnit;
            }
            set
            {
                m_TimeUnit = value;
            }
        }

        internal Axis ScanAxis
        {
            get
            {
                return m_ScanAxis;
            }
            set
            {
                m_ScanAxis = value;
            }
        }

        internal double StepMin
        {
            get
            {
                return m_StepMin;
            }
            set
            {
                m_StepMin = value;
            }
        }

        internal double StepMax
        {
            get
            {
                return m_StepMax;
            }
            set
            {
                m_StepMax = value;
            }
        }

        internal Axis SignalAxis
        {
            get
            {
                return m_SignalAxis;
            }
            set
            {
                m_SignalAxis = value;
            }
        }

        internal String DetectorDevice
        {
            get
            {
                return m_DetectorDevice;
            }
            set
            {
                m_DetectorDevice = value;
            }
        }

        internal String Comment
        {
            get { return m_Comment; }
            set { m_Comment = value; }
        }

        internal double? IntegrationTime
        {
            get { return m_IntegrationTime; }
            set { m_IntegrationTime = value; }
        }

        internal double? ReferenceScanAxisValue
        {
            get { return m_ReferenceScanAxisValue; }
            set { m_ReferenceScanAxisValue = value; }
        }

        internal double? ReferenceBandwidth
        {
            get { return m_ReferenceBandwidth; }
            set { m_ReferenceBandwidth = value; }
        }

        /// <summary>
        /// Has no setter but returns the live dictionary, so callers add and remove entries
        /// directly.
        /// </summary>
        internal System.Collections.Generic.IDictionary<String, IMetadataItem> AdditionalMetadata
        {
            get { return m_AdditionalMetadata; }
        }

        /// <summary>
        /// The copy constructor builds new axis, point and metadata objects rather than sharing
        /// them.
        /// </summary>
        internal override ItemData Copy(DataItem newItem)
        {
            // return the deep copy
            return new SpectrumData(this, newItem);
        }

        internal static System.Collections.Generic.IEnumerable<Type> GetKnownTypes()
        {
            return m_KnownTypeList;
        }

        #region IHashable Members

        /// <summary>
        /// Writes every value in a fixed order, so reordering these calls changes the hash. Being
        /// virtual, it can be extended by derived types.
        /// </summary>
        public virtual void AddToHash(IHashWriter writer)
        {
            writer.WriteObject(Points);
            writer.WriteDouble(RetentionTime);
            writer.WriteString(TimeUnit);
            writer.WriteObject(ScanAxis);
            writer.WriteDouble(StepMin);
            writer.WriteDouble(StepMax);
            writer.WriteObject(SignalAxis);
            writer.WriteString(DetectorDevice);
            writer.WriteString(Comment);
            writer.WriteDouble(IntegrationTime);
            writer.WriteDouble(ReferenceScanAxisValue);
            writer.WriteDouble(ReferenceBandwidth);
            writer.WriteElements(AdditionalMetadata);
        }

        #endregion
    }
}
