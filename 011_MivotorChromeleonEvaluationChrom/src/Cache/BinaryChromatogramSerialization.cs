/*
 * Serializes a chromatogram model's evaluation results (delay time, rider baselines, peaks with
 * their component assignments, and baselines) to a compact binary stream, and reads them back in
 * the same fixed order. Write assigns each distinct rider baseline a 1-based id, and peaks refer
 * to it by that id, with 0 meaning none. Read parses everything into a ReadContext first and
 * touches the model only in CommitToModel at the very end. Counts use a 7-bit variable-length
 * integer, and optional values carry a leading bool flag. Component assignments are resolved on
 * read, by GUID against the processing method's components and by reference time against the
 * model's existing manual assignment lists.
 */
namespace Mivotor.Chromeleon.Evaluation.Chromatogram.Cache
{
    internal static class BinaryChromatogramSerialization
    {
        private static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(BinaryChromatogramSerialization));
        /// <summary>
        /// Id written for a peak without a rider baseline. Real ids start at 1, so 0 never
        /// collides, and the reader subtracts 1 from real ids to index its array.
        /// </summary>
        private const int NoRiderBaseline = 0;

        public static void Write(System.IO.BinaryWriter writer, ChromatogramModel model)
        {
            if (model == null)
            {
                throw new System.ArgumentNullException("model");
            }
            // Only a valid model with no error is written, so the stream never holds results of a
            // failed evaluation.
            if (!model.IsValid || model.Error != null)
            {
                throw new System.ArgumentException(Resources.ErrorChromatogramModelMustBeValid);
            }
            if (writer == null)
            {
                throw new System.ArgumentNullException("writer");
            }
            // The delay time goes first as a raw 8-byte double because Read needs it to build the
            // ReadContext before anything else.
            writer.Write(model.DelayTime);
            // Rider baselines must be written before peaks, because WritePeak looks up each peak's
            // rider baseline id in the dictionary returned here.
            System.Collections.Generic.Dictionary<Data.IRiderBaseline, int> riderBaselineToId = WriteRiderBaselines(writer, model);
            WritePeaks(writer, model, riderBaselineToId);
            WriteBaselines(writer, model);
        }

        public static void Read(System.IO.BinaryReader reader, ChromatogramModel model)
        {
            if (model == null)
            {
                throw new System.ArgumentNullException("model");
            }
            if (reader == null)
            {
                throw new System.ArgumentNullException("reader");
            }
            // ReadContext compares the stored delay time with the model's current one, and later
            // lookups of manual assignments rely on that difference.
            ReadContext readContext = new ReadContext(model, reader.ReadDouble());
            ReadRiderBaselines(reader, readContext);
            ReadPeaks(reader, readContext);
            ReadBaselines(reader, readContext);
            // Runs only if every section parsed. An exception thrown earlier leaves the model's
            // peaks and baselines as they were.
            readContext.CommitToModel();
        }

        /// <summary>
        /// Emits 7 bits per byte, lowest group first, and sets the high bit when more bytes follow.
        /// For example, 300 (binary 1_0010_1100) becomes 0xAC (128 | 44), then 0x02. int.MaxValue
        /// takes 5 bytes. Negative values are rejected, so the encoding only covers 0 to
        /// int.MaxValue.
        /// </summary>
        internal static void Write7BitEncodedInt(System.IO.BinaryWriter writer, int value)
        {
            if (value < 0)
            {
                throw new System.ArgumentOutOfRangeException("value");
            }
            do
            {
                if (value > 127)
                {
                    writer.Write((byte)(128 | (value & 127)));
                    value >>= 7;
                }
                else
                {
                    writer.Write((byte)value);
                    return;
                }
            }
            while (value > 0);
        }

        /// <summary>
        /// Inverse of Write7BitEncodedInt. Each byte's low 7 bits are multiplied by a factor that
        /// grows 1, 128, 16384, 2097152, 268435456. For example, 0xAC, 0x02 gives 44*1 + 2*128 =
        /// 300.
        /// </summary>
        internal static int Read7BitEncodedInt(System.IO.BinaryReader reader)
        {
            int result = 0;
            byte current;
            int factor = 1;
            do
            {
                current = reader.ReadByte();
                // At the fifth byte only 3 bits remain below the sign bit, so any value above 7 is
                // rejected. This includes a set continuation bit, which caps the encoding at 5
                // bytes and keeps results non-negative.
                if (factor == 268435456 && current > 7)
                {
                    s_Log.Error("overflow in compressed integer");
                    throw ChromatogramSerializationException.InvalidData();
                }
                result |= (current & 127) * factor;
                factor <<= 7;
            }
            while ((current & 128) != 0);
            return result;
        }

        /// <summary>
        /// Build and revision were stored plus one, so subtracting one restores -1 for undefined
        /// parts. For example, Version(2,5) is stored as 2,5,0,0 and read back with build -1,
        /// giving a two-part Version. When build is -1, the revision is ignored.
        /// </summary>
        internal static System.Version ReadVersion(System.IO.BinaryReader reader)
        {
            int major = Read7BitEncodedInt(reader);
            int minor = Read7BitEncodedInt(reader);
            int build = Read7BitEncodedInt(reader) - 1;
            int revision = Read7BitEncodedInt(reader) - 1;
            if (build == -1)
            {
                return new System.Version(major, minor);
            }
            if (revision == -1)
            {
                return new System.Version(major, minor, build);
            }
            return new System.Version(major, minor, build, revision);
        }

        /// <summary>
        /// Adds one to build and revision because System.Version reports -1 for undefined parts,
        /// which the non-negative 7-bit encoding rejects.
        /// </summary>
        internal static void WriteVersion(System.IO.BinaryWriter writer, System.Version version)
        {
            Write7BitEncodedInt(writer, version.Major);
            Write7BitEncodedInt(writer, version.Minor);
            Write7BitEncodedInt(writer, version.Build + 1);
            Write7BitEncodedInt(writer, version.Revision + 1);
        }

        /// <summary>
        /// Writes the count and then each peak in list order. Every list item must be a concrete
        /// Peak because of the cast.
        /// </summary>
        internal static void WritePeaks(System.IO.BinaryWriter writer, ChromatogramModel model, System.Collections.Generic.Dictionary<Data.IRiderBaseline, int> riderBaselineToId)
        {
            PeakList peaks = model.Peaks;
            int count = peaks.Count;
            Write7BitEncodedInt(writer, count);
            for (int i = 0; i < count; i++)
            {
                WritePeak(writer, (Peak)peaks[i], riderBaselineToId);
            }
        }

        /// <summary>
        /// Must run after ReadRiderBaselines, since ReadPeak indexes readContext.RiderBaselines.
        /// The component map is built only when there are peaks, because only their assignments
        /// look it up.
        /// </summary>
        internal static void ReadPeaks(System.IO.BinaryReader reader, ReadContext readContext)
        {
            int count = Read7BitEncodedInt(reader);
            readContext.Peaks = new Peak[count];
            if (count != 0)
            {
                readContext.Components = CreateIdToComponentsMapping(readContext.ProcessingMethod);
                for (int i = 0; i < count; i++)
                {
                    readContext.Peaks[i] = ReadPeak(reader, readContext);
                }
            }
        }

        /// <summary>
        /// With no processing method the map is empty, so any identified peak with candidates fails
        /// as invalid data. Components are keyed by CopiedId, and ToDictionary throws if two
        /// components share one.
        /// </summary>
        private static System.Collections.Generic.Dictionary<System.Guid, Data.IComponent> CreateIdToComponentsMapping(Data.IProcessingMethod processingMethod)
        {
            if (processingMethod == null)
            {
                return new System.Collections.Generic.Dictionary<System.Guid, Data.IComponent>(0);
            }
            return System.Linq.Enumerable.ToDictionary(
                processingMethod.Components,
                component => component.CopiedId);
        }

        /// <summary>
        /// Record layout: start point, end point, peak type as a 4-byte int, primary results,
        /// component assignment tag and payload, then the rider baseline id.
        /// </summary>
        internal static void WritePeak(System.IO.BinaryWriter writer, Peak peak, System.Collections.Generic.Dictionary<Data.IRiderBaseline, int> riderBaselineToId)
        {
            WritePoint(writer, peak.StartPoint);
            WritePoint(writer, peak.EndPoint);
            writer.Write((int)peak.Type);
            WritePrimaryResults(writer, peak.PrimaryResults);
            WriteComponentAssignment(writer, peak.ComponentAssignment);
            Data.IRiderBaseline riderBaseline = peak.RiderBaseline;
            if (riderBaseline != null)
            {
                // The dictionary was built from this same model's peaks by WriteRiderBaselines, so
                // every non-null rider baseline has an entry.
                int id = riderBaselineToId[riderBaseline];
                Write7BitEncodedInt(writer, id);
                return;
            }
            Write7BitEncodedInt(writer, NoRiderBaseline);
        }

        internal static Peak ReadPeak(System.IO.BinaryReader reader, ReadContext readContext)
        {
            Peak peak = new Peak();
            peak.StartPoint = ReadPoint(reader);
            peak.EndPoint = ReadPoint(reader);
            peak.Type = (Data.PeakTypes)reader.ReadInt32();
            peak.PrimaryResults = ReadPrimaryResults(reader);
            peak.ComponentAssignment = ReadComponentAssignment(reader, readContext);
            int riderBaselineId = Read7BitEncodedInt(reader);
            if (riderBaselineId != NoRiderBaseline)
            {
                // Ids are 1-based, so an id equal to Length is the last element. With 3 rider
                // baselines, id 3 maps to index 2 and id 4 is rejected. The 7-bit reader never
                // returns negatives.
                if (riderBaselineId > readContext.RiderBaselines.Length)
                {
                    s_Log.ErrorFormat("missing rider baseline for id {0}", riderBaselineId);
                    throw ChromatogramSerializationException.InvalidData();
                }
                peak.RiderBaseline = readContext.RiderBaselines[riderBaselineId - 1];
            }
            return peak;
        }

        /// <summary>
        /// Field order is positional with no tags. ReadPrimaryResults must read exactly the same
        /// sequence, so any new field needs the same slot in both. The apex point and the last
        /// three doubles are always present; the rest are flag-prefixed.
        /// </summary>
        internal static void WritePrimaryResults(System.IO.BinaryWriter writer, PrimaryResults primaryResults)
        {
            WritePoint(writer, primaryResults.ApexPoint);
            WriteNullablePoint(writer, primaryResults.EndIntegrationPoint);
            WriteNullablePoint(writer, primaryResults.Left10PercentPoint);
            WriteNullablePoint(writer, primaryResults.Left50PercentPoint);
            WriteNullablePoint(writer, primaryResults.Left5PercentPoint);
            WriteNullableDouble(writer, primaryResults.LeftLimitArea);
            WriteNullablePoint(writer, primaryResults.LeftTangentPoint);
            WriteNullableDouble(writer, primaryResults.LeftTangentSlope);
            WriteNullableDouble(writer, primaryResults.MatrixArea);
            WriteNullableDouble(writer, primaryResults.MatrixHeight);
            WriteNullablePoint(writer, primaryResults.Right10PercentPoint);
            WriteNullablePoint(writer, primaryResults.Right50PercentPoint);
            WriteNullablePoint(writer, primaryResults.Right5PercentPoint);
            WriteNullableDouble(writer, primaryResults.RightLimitArea);
            WriteNullablePoint(writer, primaryResults.RightTangentPoint);
            WriteNullableDouble(writer, primaryResults.RightTangentSlope);
            WriteNullablePoint(writer, primaryResults.StartIntegrationPoint);
            writer.Write(primaryResults.TimeOfExtremalSignalValue);
            writer.Write(primaryResults.TotalArea);
            writer.Write(primaryResults.TotalHeight);
        }

        internal static PrimaryResults ReadPrimaryResults(System.IO.BinaryReader reader)
        {
            PrimaryResults primaryResults = new PrimaryResults();
            primaryResults.ApexPoint = ReadPoint(reader);
            primaryResults.EndIntegrationPoint = ReadNullablePoint(reader);
            primaryResults.Left10PercentPoint = ReadNullablePoint(reader);
            primaryResults.Left50PercentPoint = ReadNullablePoint(reader);
            primaryResults.Left5PercentPoint = ReadNullablePoint(reader);
            primaryResults.LeftLimitArea = ReadNullableDouble(reader);
            primaryResults.LeftTangentPoint = ReadNullablePoint(reader);
            primaryResults.LeftTangentSlope = ReadNullableDouble(reader);
            primaryResults.MatrixArea = ReadNullableDouble(reader);
            primaryResults.MatrixHeight = ReadNullableDouble(reader);
            primaryResults.Right10PercentPoint = ReadNullablePoint(reader);
            primaryResults.Right50PercentPoint = ReadNullablePoint(reader);
            primaryResults.Right5PercentPoint = ReadNullablePoint(reader);
            primaryResults.RightLimitArea = ReadNullableDouble(reader);
            primaryResults.RightTangentPoint = ReadNullablePoint(reader);
            primaryResults.RightTangentSlope = ReadNullableDouble(reader);
            primaryResults.StartIntegrationPoint = ReadNullablePoint(reader);
            primaryResults.TimeOfExtremalSignalValue = reader.ReadDouble();
            primaryResults.TotalArea = reader.ReadDouble();
            primaryResults.TotalHeight = reader.ReadDouble();
            return primaryResults;
        }

        /// <summary>
        /// Chooses one of six tags by three tests: is there a manual assignment, is it frozen, and
        /// is a component assigned. For example, a manual, non-frozen assignment with no component
        /// writes ManuallyAssignedArbitraryName, the reference time and the name. Without a manual
        /// assignment, a component writes Component with candidates; otherwise only the
        /// UnidentifiedPeak tag is written.
        /// </summary>
        internal static void WriteComponentAssignment(System.IO.BinaryWriter writer, ComponentAssignment assignment)
        {
            if (assignment.ManualComponentAssignment != null)
            {
                if (assignment.Frozen)
                {
                    if (assignment.AssignedComponent != null)
                    {
                        writer.Write((byte)ComponentMatchType.FrozenAssignedComponent);
                        WriteManuallyAssignedComponent(writer, assignment);
                        return;
                    }
                    writer.Write((byte)ComponentMatchType.FrozenAssignedArbitraryName);
                    WriteManuallyAssignedArbitraryName(writer, assignment);
                    return;
                }
                if (assignment.AssignedComponent != null)
                {
                    writer.Write((byte)ComponentMatchType.ManuallyAssignedComponent);
                    WriteManuallyAssignedComponent(writer, assignment);
                    return;
                }
                writer.Write((byte)ComponentMatchType.ManuallyAssignedArbitraryName);
                WriteManuallyAssignedArbitraryName(writer, assignment);
                return;
            }
            if (assignment.AssignedComponent != null)
            {
                writer.Write((byte)ComponentMatchType.Component);
                WriteIdentifiedPeakComponentAssignment(writer, assignment);
                return;
            }
            writer.Write((byte)ComponentMatchType.UnidentifiedPeak);
        }

        internal static ComponentAssignment ReadComponentAssignment(System.IO.BinaryReader reader, ReadContext readContext)
        {
            // The one-byte tag selects the payload reader. For the Frozen tags, frozen is passed
            // as true so the lookup uses the model's frozen assignment list. Any other byte is
            // invalid data.
            ComponentMatchType matchType = (ComponentMatchType)reader.ReadByte();
            switch (matchType)
            {
                case ComponentMatchType.UnidentifiedPeak:
                    return new ComponentAssignment(false);
                case ComponentMatchType.Component:
                    return ReadIdentifiedPeakComponentAssignment(reader, readContext);
                case ComponentMatchType.ManuallyAssignedComponent:
                    return ReadManuallyAssignedComponent(reader, readContext, false);
                case ComponentMatchType.ManuallyAssignedArbitraryName:
                    return ReadManuallyAssignedArbitraryName(reader, readContext, false);
                case ComponentMatchType.FrozenAssignedComponent:
                    return ReadManuallyAssignedComponent(reader, readContext, true);
                case ComponentMatchType.FrozenAssignedArbitraryName:
                    return ReadManuallyAssignedArbitraryName(reader, readContext, true);
                default:
                    s_Log.ErrorFormat("unknown component match type {0}", matchType);
                    throw ChromatogramSerializationException.InvalidData();
            }
        }

        /// <summary>
        /// Writes the candidate component GUID count, the GUIDs in order, then the optional
        /// expected window.
        /// </summary>
        private static void WriteIdentifiedPeakComponentAssignment(System.IO.BinaryWriter writer, ComponentAssignment assignment)
        {
            System.Collections.Generic.IList<System.Guid> candidateIds = assignment.CandidateComponentCopiedIds;
            int count = candidateIds.Count;
            Write7BitEncodedInt(writer, count);
            for (int i = 0; i < count; i++)
            {
                WriteGuid(writer, candidateIds[i]);
            }
            WriteExpectedWindow(writer, assignment);
        }

        private static ComponentAssignment ReadIdentifiedPeakComponentAssignment(System.IO.BinaryReader reader, ReadContext readContext)
        {
            int count = Read7BitEncodedInt(reader);
            System.Guid[] candidateIds = new System.Guid[count];
            for (int i = 0; i < count; i++)
            {
                candidateIds[i] = ReadGuid(reader);
            }
            PeakMatching.RetentionWindow expectedWindow = ReadExpectedWindow(reader);
            Data.IComponent component = null;
            // Only the first candidate is resolved to the assigned component, and an empty
            // candidate list leaves the component null. An unknown first GUID is treated as
            // invalid data here, unlike ReadManuallyAssignedComponent, which keeps a null
            // component.
            if (candidateIds.Length > 0)
            {
                readContext.Components.TryGetValue(candidateIds[0], out component);
                if (component == null)
                {
                    s_Log.Error("can't find component for GUID stored in chromatogram cache");
                    throw ChromatogramSerializationException.InvalidData();
                }
            }
            return new ComponentAssignment(component, expectedWindow, candidateIds);
        }

        private static void WriteManuallyAssignedArbitraryName(System.IO.BinaryWriter writer, ComponentAssignment assignment)
        {
            // The reference time is written as it stands. The reader shifts it by the delay-time
            // change before looking it up.
            writer.Write(assignment.ManualComponentAssignment.ReferenceTime);
            writer.Write(assignment.ArbitraryName);
        }

        private static ComponentAssignment ReadManuallyAssignedArbitraryName(System.IO.BinaryReader reader, ReadContext readContext, bool frozen)
        {
            double referenceTime = reader.ReadDouble();
            string arbitraryName = reader.ReadString();
            // Reuses the model's existing assignment object rather than creating one, and throws
            // invalid data if none matches the shifted time.
            ManualComponentAssignment manualAssignment = readContext.FindExistingAssignmentForTime(referenceTime, frozen);
            return new ComponentAssignment(manualAssignment, arbitraryName, frozen);
        }

        private static void WriteManuallyAssignedComponent(System.IO.BinaryWriter writer, ComponentAssignment assignment)
        {
            writer.Write(assignment.ManualComponentAssignment.ReferenceTime);
            WriteGuid(writer, assignment.AssignedComponent.CopiedId);
            WriteExpectedWindow(writer, assignment);
        }

        private static ComponentAssignment ReadManuallyAssignedComponent(System.IO.BinaryReader reader, ReadContext readContext, bool frozen)
        {
            double referenceTime = reader.ReadDouble();
            System.Guid componentId = ReadGuid(reader);
            Data.IComponent component;
            // TryGetValue leaves the component null when the GUID is not in the map, and reading
            // continues.
            readContext.Components.TryGetValue(componentId, out component);
            PeakMatching.RetentionWindow expectedWindow = ReadExpectedWindow(reader);
            ManualComponentAssignment manualAssignment = readContext.FindExistingAssignmentForTime(referenceTime, frozen);
            return new ComponentAssignment(manualAssignment, component, expectedWindow, frozen);
        }

        /// <summary>
        /// The window is written only when both the expected time and the window width are present.
        /// Otherwise a single false flag makes the reader return a null window.
        /// </summary>
        private static void WriteExpectedWindow(System.IO.BinaryWriter writer, ComponentAssignment assignment)
        {
            if (assignment.ExpectedTime.HasValue && assignment.ExpectedWindow.HasValue)
            {
                writer.Write(true);
                writer.Write(assignment.ExpectedTime.Value);
                writer.Write(assignment.ExpectedWindow.Value);
                return;
            }
            writer.Write(false);
        }

        private static PeakMatching.RetentionWindow ReadExpectedWindow(System.IO.BinaryReader reader)
        {
            bool hasWindow = reader.ReadBoolean();
            if (hasWindow)
            {
                double expectedTime = reader.ReadDouble();
                double window = reader.ReadDouble();
                return new PeakMatching.RetentionWindow(expectedTime, window);
            }
            return null;
        }

        /// <summary>
        /// Collects distinct rider baselines (by the dictionary's key equality) in first-seen peak
        /// order and numbers them from 1, so list position i holds id i+1. For example, peaks with
        /// baselines X, none, X, Y give X=1 and Y=2, and a count of 2 is written.
        /// </summary>
        internal static System.Collections.Generic.Dictionary<Data.IRiderBaseline, int> WriteRiderBaselines(System.IO.BinaryWriter writer, ChromatogramModel model)
        {
            int nextId = 1;
            System.Collections.Generic.Dictionary<Data.IRiderBaseline, int> riderBaselineToId = new System.Collections.Generic.Dictionary<Data.IRiderBaseline, int>();
            System.Collections.Generic.List<Data.IRiderBaseline> riderBaselines = new System.Collections.Generic.List<Data.IRiderBaseline>();
            foreach (Data.IPeak peak in model.Peaks)
            {
                Data.IRiderBaseline riderBaseline = peak.RiderBaseline;
                if (riderBaseline != null && !riderBaselineToId.ContainsKey(riderBaseline))
                {
                    riderBaselineToId.Add(riderBaseline, nextId);
                    riderBaselines.Add(riderBaseline);
                    nextId++;
                }
            }
            Write7BitEncodedInt(writer, riderBaselines.Count);
            foreach (Data.IRiderBaseline riderBaseline in riderBaselines)
            {
                WriteRiderBaseline(writer, riderBaseline);
            }
            return riderBaselineToId;
        }

        internal static void ReadRiderBaselines(System.IO.BinaryReader reader, ReadContext readContext)
        {
            int count = Read7BitEncodedInt(reader);
            // Array index i receives the baseline written with id i+1, matching the order
            // WriteRiderBaselines used.
            readContext.RiderBaselines = new RiderBaseline[count];
            for (int i = 0; i < count; i++)
            {
                readContext.RiderBaselines[i] = ReadRiderBaseline(reader);
            }
        }

        /// <summary>
        /// Record layout: mode byte, start point, start slope, end point, end slope. The stored
        /// mode values come from the private RiderBaselineMode enum, not from the numeric values of
        /// Data.RiderBaselineType. Any other baseline type throws.
        /// </summary>
        internal static void WriteRiderBaseline(System.IO.BinaryWriter writer, Data.IRiderBaseline rb)
        {
            if (rb.BaselineType == Data.RiderBaselineType.Exponential)
            {
                writer.Write((byte)RiderBaselineMode.Exponential);
            }
            else if (rb.BaselineType == Data.RiderBaselineType.Tangential)
            {
                writer.Write((byte)RiderBaselineMode.Tangential);
            }
            else
            {
                throw new System.ArgumentException(string.Format(Resources.ErrorUnknownRiderBaselineType_1, rb.BaselineType));
            }
            WritePoint(writer, rb.StartPoint);
            writer.Write(rb.StartSlope);
            WritePoint(writer, rb.EndPoint);
            writer.Write(rb.EndSlope);
        }

        internal static RiderBaseline ReadRiderBaseline(System.IO.BinaryReader reader)
        {
            // Validates the mode byte before mapping it back to Data.RiderBaselineType, so an
            // unknown byte fails as invalid data instead of producing a baseline.
            RiderBaselineMode mode = (RiderBaselineMode)reader.ReadByte();
            if (mode != RiderBaselineMode.Exponential && mode != RiderBaselineMode.Tangential)
            {
                s_Log.ErrorFormat("unknown rider baseline type: {0}", mode);
                throw ChromatogramSerializationException.InvalidData();
            }
            Data.RiderBaselineType baselineType = mode == RiderBaselineMode.Exponential ? Data.RiderBaselineType.Exponential : Data.RiderBaselineType.Tangential;
            RawData.DataPoint startPoint = ReadPoint(reader);
            double startSlope = reader.ReadDouble();
            RawData.DataPoint endPoint = ReadPoint(reader);
            double endSlope = reader.ReadDouble();
            return new RiderBaseline(baselineType, startPoint, startSlope, endPoint, endSlope);
        }

        internal static void WriteBaselines(System.IO.BinaryWriter writer, ChromatogramModel model)
        {
            BaselineList baselines = model.Baselines;
            int count = baselines.Count;
            Write7BitEncodedInt(writer, count);
            for (int i = 0; i < count; i++)
            {
                WriteBaseline(writer, baselines[i]);
            }
        }

        internal static void ReadBaselines(System.IO.BinaryReader reader, ReadContext readContext)
        {
            int count = Read7BitEncodedInt(reader);
            readContext.Baselines = new Baseline[count];
            for (int i = 0; i < count; i++)
            {
                readContext.Baselines[i] = ReadBaseline(reader);
            }
        }

        /// <summary>
        /// A baseline is written as its data point list: the count, then each point as an X,Y
        /// double pair.
        /// </summary>
        internal static void WriteBaseline(System.IO.BinaryWriter writer, Data.IBaseline baseline)
        {
            RawData.IDataPointList points = baseline;
            int count = points.Count;
            Write7BitEncodedInt(writer, count);
            for (int i = 0; i < count; i++)
            {
                WritePoint(writer, points[i]);
            }
        }

        internal static Baseline ReadBaseline(System.IO.BinaryReader reader)
        {
            int count = Read7BitEncodedInt(reader);
            Baseline baseline = new Baseline(count);
            for (int i = 0; i < count; i++)
            {
                baseline.Add(ReadPoint(reader));
            }
            return baseline;
        }

        /// <summary>
        /// One bool byte, then an 8-byte double only when a value is present. ReadNullableDouble
        /// mirrors this exactly.
        /// </summary>
        internal static void WriteNullableDouble(System.IO.BinaryWriter writer, System.Nullable<double> value)
        {
            writer.Write(value.HasValue);
            if (value.HasValue)
            {
                writer.Write(value.Value);
            }
        }

        internal static System.Nullable<double> ReadNullableDouble(System.IO.BinaryReader reader)
        {
            bool hasValue = reader.ReadBoolean();
            if (hasValue)
            {
                return reader.ReadDouble();
            }
            return null;
        }

        /// <summary>
        /// Same flag-then-payload scheme as WriteNullableDouble, with a 16-byte point as the
        /// payload.
        /// </summary>
        internal static void WriteNullablePoint(System.IO.BinaryWriter writer, System.Nullable<RawData.DataPoint> pt)
        {
            writer.Write(pt.HasValue);
            if (pt.HasValue)
            {
                WritePoint(writer, pt.Value);
            }
        }

        internal static System.Nullable<RawData.DataPoint> ReadNullablePoint(System.IO.BinaryReader reader)
        {
            bool hasValue = reader.ReadBoolean();
            if (hasValue)
            {
                return ReadPoint(reader);
            }
            return null;
        }

        /// <summary>
        /// Always 16 bytes: X then Y as 8-byte doubles.
        /// </summary>
        internal static void WritePoint(System.IO.BinaryWriter writer, RawData.DataPoint pt)
        {
            writer.Write(pt.X);
            writer.Write(pt.Y);
        }

        internal static RawData.DataPoint ReadPoint(System.IO.BinaryReader reader)
        {
            double x = reader.ReadDouble();
            double y = reader.ReadDouble();
            return new RawData.DataPoint(x, y);
        }

        internal static void WriteGuid(System.IO.BinaryWriter writer, System.Guid guid)
        {
            writer.Write(guid.ToByteArray());
        }

        /// <summary>
        /// Reads the 16 bytes written by Guid.ToByteArray. At end of stream ReadBytes returns fewer
        /// bytes, and the Guid constructor then throws.
        /// </summary>
        internal static System.Guid ReadGuid(System.IO.BinaryReader reader)
        {
            byte[] bytes = reader.ReadBytes(16);
            return new System.Guid(bytes);
        }

        /// <summary>
        /// Holds the parsed parts until CommitToModel. It also carries the delay-time change, which
        /// is the model's current delay time minus the stored one. For example, a current value of
        /// 0.5 and a stored value of 0.2 give a change of 0.3.
        /// </summary>
        internal class ReadContext
        {
            private readonly ChromatogramModel m_Model;
            private readonly double m_DelayTimeChange;
            private readonly double m_DelayTime;

            public RiderBaseline[] RiderBaselines { get; set; }

            public Peak[] Peaks { get; set; }

            public Baseline[] Baselines { get; set; }

            public System.Collections.Generic.Dictionary<System.Guid, Data.IComponent> Components { get; set; }

            public Data.IProcessingMethod ProcessingMethod { get { return m_Model.ProcessingMethod; } }

            /// <summary>
            /// The default of 0 means the change equals the model's current delay time.
            /// </summary>
            public ReadContext(ChromatogramModel model, double delayTime = 0)
            {
                m_Model = model;
                m_DelayTime = delayTime;
                m_DelayTimeChange = m_Model.DelayTime - delayTime;
            }

            /// <summary>
            /// Replaces the model's peaks and baselines, sets the stored delay time, and passes the
            /// change to the non-frozen manual assignments' reference times. Peaks and Baselines
            /// must already be filled by ReadPeaks and ReadBaselines.
            /// </summary>
            public void CommitToModel()
            {
                m_Model.ClearPeaksAndBaselines();
                Mivotor.Common.Utilities.CollectionExtensions.AddMany<Data.IPeak>(m_Model.Peaks, Peaks);
                Mivotor.Common.Utilities.CollectionExtensions.AddMany<Data.IBaseline>(m_Model.Baselines, Baselines);
                m_Model.DelayTime = m_DelayTime;
                m_Model.ManualComponentAssignments.AddTimeOffsetToAllReferenceTimes(m_DelayTimeChange);
            }

            internal ManualComponentAssignment FindExistingAssignmentForTime(double referenceTime, bool frozen)
            {
                ManualComponentAssignmentList assignments = frozen ? m_Model.FrozenComponentAssignments : m_Model.ManualComponentAssignments;
                // Subtracts the change before searching. With a change of 0.3, a stored reference
                // time of 1.0 is looked up as 0.7 in the model's current list.
                ManualComponentAssignment assignment = (ManualComponentAssignment)assignments.FindAssignmentForTime(referenceTime - m_DelayTimeChange);
                if (assignment == null)
                {
                    s_Log.Error("can't find manual component assignment for reference time");
                    throw ChromatogramSerializationException.InvalidData();
                }
                return assignment;
            }
        }

        /// <summary>
        /// Values are the tag bytes in the stream, so reordering or inserting members changes the
        /// meaning of previously written data.
        /// </summary>
        private enum ComponentMatchType
        {
            UnidentifiedPeak,
            Component,
            ManuallyAssignedComponent,
            ManuallyAssignedArbitraryName,
            FrozenAssignedComponent,
            FrozenAssignedArbitraryName,
        }

        /// <summary>
        /// Stored as a byte: Tangential is 0 and Exponential is 1. Reordering breaks previously
        /// written data.
        /// </summary>
        private enum RiderBaselineMode
        {
            Tangential,
            Exponential,
        }
    }
}
