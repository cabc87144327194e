/*
 * Records each baseline point and each rider start and end point of a chromatogram model as a
 * vertical offset from the signal, and later rebuilds those points' Y values on top of the current
 * signal. The model constructor walks the baselines and then the rider peaks, turning every point
 * into an offset through CreateOffsetPoint. The offsets are kept in two separate lists. ApplyTo
 * walks the same structures and lets CreateCorrectedPoint match each point to an offset by its
 * delay-shifted X. The two lists are persisted through ICmSerializable under fixed element names.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.DataPointTransformations;
using Mivotor.Chromeleon.Evaluation.Chromatogram;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.Serialization;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    /// <summary>
    /// Each stored point has X equal to the original X plus the signal delay time, and Y equal to
    /// the original Y minus the Y of the nearest signal point.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal class BaselineOffsets : ICmSerializable
    {
        /// <summary>
        /// ReadFrom and WriteTo share these element names, so renaming one means data written
        /// earlier is no longer found under it.
        /// </summary>
        private const string BaselineOffsetsId = "BaselineOffsets";
        private const string RiderOffsetsId = "RiderOffsets";

        /// <summary>
        /// GetKnownTypes, which the CmDataContract attribute names, builds this list the first time
        /// it is needed.
        /// </summary>
        private static List<Type> m_KnownTypeList;

        /// <summary>
        /// Rider offsets are kept apart from baseline offsets, so a rider point is only matched
        /// against rider offsets and never against a baseline point at the same X.
        /// </summary>
        private DataPointList m_RiderOffsets = new DataPointList();
        private DataPointList m_BaselineOffsets = new DataPointList();

        public BaselineOffsets()
        {
        }

        /// <summary>
        /// Throws on a null model. Baselines and peaks feed separate lists, so the order in which
        /// they are processed does not affect later matching.
        /// </summary>
        public BaselineOffsets(ChromatogramModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }

            // Append all offsets of baselines and riders
            ChromatogramSignalReader sr = model.ChromatogramSignalReader;
            this.AddOffsetsFrom(model.Baselines, sr);
            this.AddOffsetsFrom(model.Peaks, sr);
        }

        /// <summary>
        /// The source is dereferenced directly, so it must not be null.
        /// </summary>
        public BaselineOffsets(BaselineOffsets source)
        {
            m_RiderOffsets = new DataPointList(source.m_RiderOffsets);
            m_BaselineOffsets = new DataPointList(source.m_BaselineOffsets);
        }

        #region Creation and store all point offsets

        private void AddOffsetsFrom(BaselineList baselines, ChromatogramSignalReader signal)
        {
            foreach (IBaseline baseline in baselines)
            {
                this.AddOffsetsFrom(baseline, signal);
            }
        }

        private void AddOffsetsFrom(IBaseline baseline, ChromatogramSignalReader signal)
        {
            foreach (DataPoint point in baseline)
            {
                m_BaselineOffsets.Add(CreateOffsetPoint(point, signal));
            }
        }

        /// <summary>
        /// Only rider peaks that have a rider baseline contribute, adding two entries each, start
        /// point first and end point second; all other peaks add nothing.
        /// </summary>
        private void AddOffsetsFrom(PeakList peakList, ChromatogramSignalReader signal)
        {
            foreach (IPeak peak in peakList)
            {
                if (peak.IsRider)
                {
                    IRiderBaseline rider = peak.RiderBaseline;

                    if (rider != null)
                    {
                        m_RiderOffsets.Add(CreateOffsetPoint(rider.StartPoint, signal));
                        m_RiderOffsets.Add(CreateOffsetPoint(rider.EndPoint, signal));
                    }
                }
            }
        }

        /// <summary>
        /// Example: the point (2.0, 5.0) with a nearest signal Y of 3.0 and a delay time of 0.1
        /// gives the offset (2.1, 2.0).
        /// </summary>
        private static DataPoint CreateOffsetPoint(DataPoint point, ChromatogramSignalReader signal)
        {
            double original_x = point.X;
            // Uses the signal point nearest to x, the same one that restoration reads back against.
            int index = signal.IndexOfNearestPointAlongX(original_x);
            DataPoint signalPoint = signal[index];

            double original_y = point.Y;
            double signal_y = signalPoint.Y;
            double delta_y = original_y - signal_y;

            // Shifting X by the delay time matches the shift that CreateCorrectedPoint applies to
            // its lookup X, so both sides compare the same coordinate.
            return new DataPoint(original_x + signal.DelayTime, delta_y);
        }

        #endregion

        #region Offsetting and restoration of point offsets

        /// <summary>
        /// Rewrites the model's baseline and rider points in place; a point with no matching offset
        /// keeps its current value.
        /// </summary>
        public void ApplyTo(ChromatogramModel model)
        {
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            
            ChromatogramSignalReader sr = model.ChromatogramSignalReader;
            this.ApplyTo(model.Baselines, sr);
            this.ApplyTo(model.Peaks, sr);
        }

        /// <summary>
        /// The foreach casts every entry to the concrete Baseline type, so an entry of any other
        /// type throws an InvalidCastException.
        /// </summary>
        private void ApplyTo(BaselineList baselines, ChromatogramSignalReader signal)
        {
            foreach (Baseline baseline in baselines)
            {
                this.ApplyTo(baseline, signal);
            } 
        }

        private void ApplyTo(PeakList peaks, ChromatogramSignalReader signal)
        {
            foreach (IPeak peak in peaks)
            {
                if (peak.IsRider)
                {
                    // For a rider peak without a rider baseline, the cast passes null through, and
                    // the overload below ignores null.
                    this.ApplyTo((RiderBaseline)peak.RiderBaseline, signal);
                }
            }
        }

        private void ApplyTo(RiderBaseline riderBaseline, ChromatogramSignalReader signal)
        {
            if (riderBaseline != null)
            {
                riderBaseline.StartPoint = this.GetCorrectedRiderPoint(riderBaseline.StartPoint, signal);
                riderBaseline.EndPoint = this.GetCorrectedRiderPoint(riderBaseline.EndPoint, signal);
            }
        }

        public DataPoint GetCorrectedRiderPoint(DataPoint point, ChromatogramSignalReader signal)
        {
            return BaselineOffsets.CreateCorrectedPoint(m_RiderOffsets, point, signal);
        }

        private void ApplyTo(Baseline baseline, ChromatogramSignalReader signal)
        {
            for (int i = 0; i < baseline.Count; i++)
            {
                baseline[i] = this.GetCorrectedBaselinePoint(baseline[i], signal);
            }
        }

        public DataPoint GetCorrectedBaselinePoint(DataPoint point, ChromatogramSignalReader signal)
        {
            return CreateCorrectedPoint(m_BaselineOffsets, point, signal);
        }

        /// <summary>
        /// Returns dataPoint unchanged when source is empty, or when the nearest offset's X is not
        /// within epsilon of the delay-shifted X. Otherwise the new Y is the offset plus the
        /// current signal Y at the original X, which keeps the point's height relative to the
        /// signal.
        /// </summary>
        private static DataPoint CreateCorrectedPoint(DataPointList source, DataPoint dataPoint, ChromatogramSignalReader signal)
        {
            DataPoint result = dataPoint;

            if (source.Count > 0)
            {
                double oldX = dataPoint.X;
                double newX = oldX + signal.DelayTime;

                int iproc = source.IndexOfNearestPointAlongX(newX);
                int idata = signal.IndexOfNearestPointAlongX(oldX);

                DataPoint proc = source[iproc];
                DataPoint data = signal[idata];

                // Continuing the earlier example, restoring a point at X 2.0 with a delay time of
                // 0.1 finds the offset at X 2.1. If the signal there now reads 4.0, the result is
                // (2.0, 6.0). If the delay time has changed since capture, the shifted X usually
                // misses and the point stays as it was.
                bool equalsX = Accuracy.EpsilonEquals(proc.X, newX);

                if (equalsX)
                {
                    result = new DataPoint(oldX, proc.Y + data.Y);
                }
            }

            return result;
        }

        #endregion

        #region ICmSerializable Members
        /// <summary>
        /// Creates the list on the first call and returns the same list on every later call.
        /// </summary>
        private static IEnumerable<Type> GetKnownTypes()
        {
            if (m_KnownTypeList == null)
            {
                m_KnownTypeList = new List<Type>();
                m_KnownTypeList.Add(typeof(DataPoint));
            }

            return m_KnownTypeList;
        }

        /// <summary>
        /// Replaces both lists entirely, reading baseline offsets before rider offsets in the same
        /// order WriteTo uses.
        /// </summary>
        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            m_BaselineOffsets = ReadPointList(source, BaselineOffsetsId);
            m_RiderOffsets = ReadPointList(source, RiderOffsetsId);
        }

        private static DataPointList ReadPointList(ICmSerializationSource source, string elementName)
        {
            return new DataPointList(source.ReadKnownObject<List<DataPoint>>(elementName, true));
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            WritePointList(target, BaselineOffsetsId, m_BaselineOffsets);
            WritePointList(target, RiderOffsetsId, m_RiderOffsets);
        }

        /// <summary>
        /// The points are copied into a plain List&lt;DataPoint&gt;, which is the type
        /// ReadPointList asks for when reading back.
        /// </summary>
        private static void WritePointList(ICmSerializationTarget target, string elementName, IDataPointList points)
        {
            List<DataPoint> list = new List<DataPoint>(points);
            target.WriteObject(elementName, list);
        }
        #endregion
    }
}
