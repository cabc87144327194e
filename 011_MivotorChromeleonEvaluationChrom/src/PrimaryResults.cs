/*
 * Holds the measured values of one chromatogram peak: the apex, the left and right points at 5, 10
 * and 50 percent, the tangent points and their slopes, total and matrix height and area, left and
 * right limit areas, and the integration start and end points. Each value sits in a private field
 * behind a plain get/set property marked with CmDataMember. The nullable members stay null until a
 * caller sets them. Clone copies every property into a new instance. AddTimeOffset moves all
 * stored points along the time axis by one offset. ReadFrom fills TotalHeight from a "Height"
 * entry.
 */
#region Using Directives

using System;

using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;

#endregion

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    /// <summary>
    /// Implements ICloneable through Clone and ICmSerializable through the explicit ReadFrom and
    /// WriteTo members below.
    /// </summary>
    [CmDataContract]
    public class PrimaryResults : ICloneable, ICmSerializable
    {
        /// <summary>
        /// The apex is the only point that is not nullable, so a new instance starts with a default
        /// DataPoint. It is also the shared storage for both ApexPoint and
        /// TimeOfExtremalSignalValue.
        /// </summary>
        private DataPoint m_ApexPoint;
        /// <summary>
        /// The nullable points and values below are null until assigned. DataPoint can be used with
        /// "?", so it is a value type and each field holds its own copy.
        /// </summary>
        private DataPoint? m_Left5PercentPoint;
        private DataPoint? m_Right5PercentPoint;
        private DataPoint? m_Left10PercentPoint;
        private DataPoint? m_Right10PercentPoint;
        private DataPoint? m_Left50PercentPoint;
        private DataPoint? m_Right50PercentPoint;
        /// <summary>
        /// Backing field for LeftTangentPoint. Its slope is kept apart in m_LeftTangentSlope, so
        /// the point and the slope can be set independently.
        /// </summary>
        private DataPoint? m_LeftTangent;
        private double? m_LeftTangentSlope;
        /// <summary>
        /// Backing field for RightTangentPoint. Its slope is kept apart in m_RightTangentSlope.
        /// </summary>
        private DataPoint? m_RightTangent;
        private double? m_RightTangentSlope;
        /// <summary>
        /// TotalHeight and TotalArea are plain doubles and read 0 until set, unlike the nullable
        /// matrix and limit values.
        /// </summary>
        private double m_TotalHeight;
        private double? m_MatrixHeight;
        private double m_TotalArea;
        private double? m_MatrixArea;
        private double? m_LeftLimitArea;
        private double? m_RightLimitArea;
        private DataPoint? m_StartIntegrationPoint;
        private DataPoint? m_EndIntegrationPoint;
        /// <summary>
        /// Reads and writes only the X of the apex. Setting ApexPoint replaces this time too. For
        /// example, after ApexPoint is set to a point with X = 4.2, this property returns 4.2.
        /// </summary>
        [CmDataMember]
        public double TimeOfExtremalSignalValue
        {
            get
            {
                return m_ApexPoint.X;
            }
            set
            {
                // The write has to go through the field. DataPoint is a value type, so assigning X
                // through the ApexPoint property would act on a returned copy, which C# rejects.
                m_ApexPoint.X = value;
            }
        }
        [CmDataMember]
        public DataPoint ApexPoint
        {
            get
            {
                return m_ApexPoint;
            }
            set
            {
                m_ApexPoint = value;
            }
        }
        [CmDataMember]
        public DataPoint? Left5PercentPoint
        {
            get
            {
                return m_Left5PercentPoint;
            }
            set
            {
                m_Left5PercentPoint = value;
            }
        }
        [CmDataMember]
        public DataPoint? Right5PercentPoint
        {
            get
            {
                return m_Right5PercentPoint;
            }
            set
            {
                m_Right5PercentPoint = value;
            }
        }
        [CmDataMember]
        public DataPoint? Left10PercentPoint
        {
            get
            {
                return m_Left10PercentPoint;
            }
            set
            {
                m_Left10PercentPoint = value;
            }
        }
        [CmDataMember]
        public DataPoint? Right10PercentPoint
        {
            get
            {
                return m_Right10PercentPoint;
            }
            set
            {
                m_Right10PercentPoint = value;
            }
        }
        [CmDataMember]
        public DataPoint? Left50PercentPoint
        {
            get
            {
                return m_Left50PercentPoint;
            }
            set
            {
                m_Left50PercentPoint = value;
            }
        }
        [CmDataMember]
        public DataPoint? Right50PercentPoint
        {
            get
            {
                return m_Right50PercentPoint;
            }
            set
            {
                m_Right50PercentPoint = value;
            }
        }
        /// <summary>
        /// Exposes m_LeftTangent under a different name. Renaming the property changes the
        /// serialized member name, while renaming the field does not.
        /// </summary>
        [CmDataMember]
        public DataPoint? LeftTangentPoint
        {
            get
            {
                return this.m_LeftTangent;
            }
            set
            {
                this.m_LeftTangent = value;
            }
        }
        [CmDataMember]
        public DataPoint? RightTangentPoint
        {
            get
            {
                return this.m_RightTangent;
            }
            set
            {
                this.m_RightTangent = value;
            }
        }
        [CmDataMember]
        public double? LeftTangentSlope
        {
            get
            {
                return this.m_LeftTangentSlope;
            }
            set
            {
                this.m_LeftTangentSlope = value;
            }
        }
        [CmDataMember]
        public double? RightTangentSlope
        {
            get
            {
                return this.m_RightTangentSlope;
            }
            set
            {
                this.m_RightTangentSlope = value;
            }
        }
        /// <summary>
        /// Also filled by ReadFrom when the serialization source supplies a "Height" value.
        /// </summary>
        [CmDataMember]
        public double TotalHeight
        {
            get
            {
                return m_TotalHeight;
            }
            set
            {
                m_TotalHeight = value;
            }
        }
        [CmDataMember]
        public double? MatrixHeight
        {
            get
            {
                return m_MatrixHeight;
            }
            set
            {
                m_MatrixHeight = value;
            }
        }
        [CmDataMember]
        public double TotalArea
        {
            get
            {
                return m_TotalArea;
            }
            set
            {
                m_TotalArea = value;
            }
        }
        [CmDataMember]
        public double? MatrixArea
        {
            get
            {
                return m_MatrixArea;
            }
            set
            {
                m_MatrixArea = value;
            }
        }
        [CmDataMember]
        public double? LeftLimitArea
        {
            get
            {
                return m_LeftLimitArea;
            }
            set
            {
                m_LeftLimitArea = value;
            }
        }
        [CmDataMember]
        public double? RightLimitArea
        {
            get
            {
                return m_RightLimitArea;
            }
            set
            {
                m_RightLimitArea = value;
            }
        }
        [CmDataMember]
        public DataPoint? StartIntegrationPoint
        {
            get
            {
                return m_StartIntegrationPoint;
            }
            set
            {
                m_StartIntegrationPoint = value;
            }
        }
        [CmDataMember]
         public DataPoint? EndIntegrationPoint
        {
            get
            {
                return m_EndIntegrationPoint;
            }
            set
            {
                m_EndIntegrationPoint = value;
            }
        }

        /// <summary>
        /// Copies all public values except TimeOfExtremalSignalValue, which comes along inside
        /// ApexPoint. Every copied member is a value type or a nullable value type, so the clone
        /// and the original can be changed without affecting each other.
        /// </summary>
        public object Clone()
        {
            return new PrimaryResults()
            {
                ApexPoint = this.ApexPoint,
                MatrixHeight  = this.MatrixHeight,
                TotalHeight = this.TotalHeight,
                Left5PercentPoint = this.Left5PercentPoint,
                Left10PercentPoint = this.Left10PercentPoint,
                Left50PercentPoint = this.Left50PercentPoint,
                LeftTangentPoint = this.LeftTangentPoint,
                LeftTangentSlope = this.LeftTangentSlope,
                Right5PercentPoint = this.Right5PercentPoint,
                Right10PercentPoint = this.Right10PercentPoint,
                Right50PercentPoint = this.Right50PercentPoint,
                RightTangentPoint = this.RightTangentPoint,
                RightTangentSlope = this.RightTangentSlope,
                TotalArea = this.TotalArea,
                MatrixArea = this.MatrixArea,
                LeftLimitArea = this.LeftLimitArea,
                RightLimitArea = this.RightLimitArea,
                StartIntegrationPoint = this.StartIntegrationPoint,
                EndIntegrationPoint = this.EndIntegrationPoint
            };
        }
        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            double num;
            // TotalHeight changes only when ReadDouble returns true. Otherwise it keeps its
            // current value, which is 0 on a fresh instance. No other property is read from the
            // source.
            if (source.ReadDouble("Height", out num, false))
            {
                this.TotalHeight = num;
            }
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
        }
        /// <summary>
        /// Adds the given time offset to all primary result points.
        /// </summary>
        public void AddTimeOffset(double offset)
        {
            // Shifting ApexPoint also shifts TimeOfExtremalSignalValue, because both use the same
            // field. The nullable points use the same helper, and how it treats null is decided
            // inside ChromatogramHelper.
            ApexPoint = ChromatogramHelper.AddTimeOffset(ApexPoint, offset);
            Left10PercentPoint = ChromatogramHelper.AddTimeOffset(Left10PercentPoint, offset);
            Left50PercentPoint = ChromatogramHelper.AddTimeOffset(Left50PercentPoint, offset);
            Left5PercentPoint = ChromatogramHelper.AddTimeOffset(Left5PercentPoint, offset);
            LeftTangentPoint = ChromatogramHelper.AddTimeOffset(LeftTangentPoint, offset);

            // The right-side points get the same offset as the left-side points above, so the peak
            // keeps its width and shape on the time axis.
            Right10PercentPoint = ChromatogramHelper.AddTimeOffset(Right10PercentPoint, offset);
            Right50PercentPoint = ChromatogramHelper.AddTimeOffset(Right50PercentPoint, offset);
            Right5PercentPoint = ChromatogramHelper.AddTimeOffset(Right5PercentPoint, offset);
            RightTangentPoint = ChromatogramHelper.AddTimeOffset(RightTangentPoint, offset);
            
            // The integration bounds are shifted as well. Slopes, heights and areas are not
            // touched by this method.
            EndIntegrationPoint = ChromatogramHelper.AddTimeOffset(EndIntegrationPoint, offset);
            StartIntegrationPoint = ChromatogramHelper.AddTimeOffset(StartIntegrationPoint, offset);
        }
    }
}
