// Stands in for the processing method coclasses of the version 6 type library (CM6SDKLib): the
// quantification file (.qnt) with its general settings, calibration, detection parameters,
// detector settings, library screening, peak groups, suitability tests, table layout and peak
// table, read from this stand-in's own XML store:
//   <QntFile Created CreationOperator Updated UpdateOperator>
//     <General Title AmountDimension DeadTime DelayDetector1 DelayTime1 DelayDetector2 DelayTime2
//              SubtractMatrixBlank="0|1" RefInjVolMode RefInjVol RecentRetTimeMode RecentRetTimeAverage
//              BlankRunSubtraction="CmBlankRunSubtract_None|..." BlankRunSample="raw id"/>
//     <Calibration Method CurveFitting SeparateDualColumn="0|1" AutoRecalibrate="0|1">
//       <Standard Sample="raw id"/> <DisabledStandard Sample/> <DisabledSample Sample/> ...</Calibration>
//     <DetectionParameter Type Value Time Channels="All|ch1 ch2"/> ...
//     <MSParam|UVParam SEPointsTop SEPointsLeft SEPointsRight BkgSubEnabled BkgSubMode Bkg1StartTime
//              Bkg1EndTime Bkg2StartTime Bkg2EndTime/>
//     <SpecLibScreening LibFilePath MatchType DerivativeType Threshold UseRestrictWLRange RestrictWLMin
//              RestrictWLMax CheckNumberOfRelExtrema UseMaxKovatsIndexDeviation MaxKovatsIndexDeviation
//              UseMaxRetIndexDeviation MaxRetIndexDeviation UseMaxRetTimeDeviation MaxRetTimeDeviation
//              CheckGreatestRelMax AllowedDeviation><Restrict>text</Restrict> ...</SpecLibScreening>
//     <UnidentifiedPeakGroup GroupName StartTime EndTime ResponseFactor RelativeResponseFactorPeak="peak name"/> ...
//     <SST><Test (a CmSSTSingle property each, by its name)/> ...</SST>
//     <Layout><Pane Id Title Visible FixedColumns><Column Id Visible Name NumColumns/> ...</Pane> ...</Layout>
//     <PeakTable>
//       <UserDefColumn (as in datasource.xml)/> ... <AmountColumn Name Sample="name of the sample it applies to"/> ...
//       <ChannelSet Id Column="cmPeakTabColType... or user column" Channels="All|ch1 ch2"/> ...
//       <Row PeakName PeakGUID Comment PeakGroup RelMaxDev WavelengthMin WavelengthMax CheckExtrema SpecMatchType
//            CheckDerivative Threshold CheckMSRetTimes MSThreshold MassPeaks1 MassPeaks2 MassPeaks3 MSFilter
//            RetTime RetTimeType RetTimeRefPeak CalType CalWeight CalAveraging CalZeroMode CalCoefficients
//            PeakType IntType UnknownPeakEnd NegativePeaks LeftLimit RightLimit RetIndex KovatsIndex
//            WindowWidth WindowInterp PeakMatch StandardMethod InternalStandard ResponseFactor
//            RelativeResponseFactorPeak="peak name">
//         <Amount Column Value/> ... <UserDefCol Name Value/> ... <RefSpectrum/>
//         <ChannelValues Set="channel set id" (the row's attributes, for that channel set)/> ...
//         <DisabledChannels Sample="raw id" Channels="All|ch1 ch2"/> ...
//       </Row> ...
//     </PeakTable></QntFile>
// Values that are not stored read as the library's "not set" marker (double.MaxValue), as null,
// or leave the caller's reference argument unchanged.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml.Linq;

namespace CM6SDKLib
{
    public interface ICmQntFile
    {
        CmPeakTable PeakTable { get; }
        CmQntGeneral GeneralParam { get; }
        byte[] GetLayoutInBinaryFormat();
    }

    public class CmQntFile : ICmQntFile
    {
        private readonly CmObjLocation m_Directory;
        private readonly XElement m_Root;

        internal CmQntFile(CmObjLocation directory, XElement root)
        {
            m_Directory = directory;
            m_Root = root ?? new XElement("QntFile");
        }

        public CmObjLocation Directory { get { return m_Directory; } }
        public DateTime CreationDate { get { return CmStore.Date(m_Root, "Created"); } }
        public string CreationOperator { get { return CmStore.Attr(m_Root, "CreationOperator"); } }
        public DateTime UpdateDate { get { return CmStore.Date(m_Root, "Updated"); } }
        public string UpdateOperator { get { return CmStore.Attr(m_Root, "UpdateOperator"); } }

        private XElement Part(string name)
        {
            return m_Root.Element(name) ?? new XElement(name);
        }

        public CmPeakTable PeakTable { get { return new CmPeakTable(m_Directory, Part("PeakTable")); } }
        public CmQntGeneral GeneralParam { get { return new CmQntGeneral(m_Directory, Part("General")); } }
        public CmQntCalib Calibration { get { return new CmQntCalib(m_Directory, Part("Calibration")); } }
        public CmQntDetectorParam MSParam { get { return new CmQntDetectorParam(Part("MSParam")); } }
        public CmQntDetectorParam UVParam { get { return new CmQntDetectorParam(Part("UVParam")); } }
        public CmQntSpecLibScreening SpecLibScreening { get { return new CmQntSpecLibScreening(Part("SpecLibScreening")); } }
        public CmSST SST { get { return new CmSST(Part("SST")); } }

        public IEnumerable DetectionParameters
        {
            get { return m_Root.Elements("DetectionParameter").Select(e => new CmDetParam(e)).ToList(); }
        }

        public IEnumerable UnidentifiedPeakGroups
        {
            get { return m_Root.Elements("UnidentifiedPeakGroup").Select(e => new CmUnidentifiedPeakGroup(this, e)).ToList(); }
        }

        /// <summary>
        /// The layout of the method's tables: "CM6 QntLayout V1.0", the pane count and per pane its
        /// id, title, visibility, fixed column count and columns (id, visibility, name, width, header).
        /// </summary>
        public byte[] GetLayoutInBinaryFormat()
        {
            var panes = Part("Layout").Elements("Pane").ToList();
            var writer = new CmBinaryWriter().String("CM6 QntLayout V1.0").Int(panes.Count);
            foreach (var pane in panes)
            {
                var columns = pane.Elements("Column").ToList();
                writer.Int((int)CmStore.Enum(pane, "Id", CmQntPane.PeakTable))
                      .String(CmStore.Attr(pane, "Title"))
                      .Byte((byte)CmStore.Int(pane, "Visible", 1))
                      .Int(CmStore.Int(pane, "FixedColumns"))
                      .Int(columns.Count);
                foreach (var column in columns)
                {
                    var name = CmStore.Attr(column, "Name");
                    writer.Int(ColumnId(CmStore.Attr(column, "Id")))
                          .Byte((byte)CmStore.Int(column, "Visible", 1))
                          .String(name)
                          .Int(CmStore.Int(column, "NumColumns", 1))
                          .String(name);
                }
            }
            return writer.ToArray();
        }

        /// <summary>A column id as a number or as the name of a column of any of the method's tables.</summary>
        private static int ColumnId(string id)
        {
            int number;
            if (int.TryParse(id, NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                return number;
            }
            foreach (var type in new[] { typeof(CmQntPeakTableColumn), typeof(CmQntCalibrationColumn), typeof(CmQntSSTColumn), typeof(CmQntDetectionSettingColumn) })
            {
                if (Enum.IsDefined(type, id))
                {
                    return (int)Enum.Parse(type, id);
                }
            }
            throw new COMException("Unknown column " + id, unchecked((int)0x8007000D));
        }

        /// <summary>The sample with the raw id of the sequence that holds the method, or null.</summary>
        internal static CmSample SampleOf(CmObjLocation method, string rawId)
        {
            if (string.IsNullOrEmpty(rawId))
            {
                return null;
            }
            CmObjLocation sample = new CmObjLocationClass();
            sample.CreateInContainer(CmDirType.cmDirType_SMP, method.Container, rawId, null);
            return sample.ExistFL != 0 ? sample.SampleData() : null;
        }
    }

    public interface ICmQntGeneral
    {
        CmSample GetBlankRunSubtraction(ref CmBlankRunSubtractMode mode);
    }

    public class CmQntGeneral : ICmQntGeneral
    {
        private readonly CmObjLocation m_Directory;
        private readonly XElement m_Element;

        internal CmQntGeneral(CmObjLocation directory, XElement element)
        {
            m_Directory = directory;
            m_Element = element;
        }

        public string Title { get { return CmStore.Attr(m_Element, "Title"); } }
        public string AmountDimension { get { return CmStore.Attr(m_Element, "AmountDimension"); } }
        public double DeadTime { get { return CmStore.Double(m_Element, "DeadTime"); } }
        public string DelayDetector1 { get { return CmStore.Attr(m_Element, "DelayDetector1"); } }
        public double DelayTime1 { get { return CmStore.Double(m_Element, "DelayTime1"); } }
        public string DelayDetector2 { get { return CmStore.Attr(m_Element, "DelayDetector2"); } }
        public double DelayTime2 { get { return CmStore.Double(m_Element, "DelayTime2"); } }
        public int SubtractMatrixBlankFL { get { return CmStore.Int(m_Element, "SubtractMatrixBlank"); } }

        public void GetRefInjVol(ref CmRefInjVolMode mode, ref double volume)
        {
            mode = CmStore.Enum(m_Element, "RefInjVolMode", mode);
            volume = CmStore.Double(m_Element, "RefInjVol", volume);
        }

        public void GetUseRecentRetTimes(ref CmRecentRetTimeMode mode, ref int numberAveraged)
        {
            mode = CmStore.Enum(m_Element, "RecentRetTimeMode", mode);
            numberAveraged = CmStore.Int(m_Element, "RecentRetTimeAverage", numberAveraged);
        }

        /// <summary>The blank run named by the method (a sample of the method's sequence) and the subtraction mode; null without one.</summary>
        public CmSample GetBlankRunSubtraction(ref CmBlankRunSubtractMode mode)
        {
            mode = CmStore.Enum(m_Element, "BlankRunSubtraction", CmBlankRunSubtractMode.CmBlankRunSubtract_None);
            if (mode == CmBlankRunSubtractMode.CmBlankRunSubtract_None)
            {
                return null;
            }
            return CmQntFile.SampleOf(m_Directory, CmStore.Attr(m_Element, "BlankRunSample"));
        }
    }

    public class CmQntCalib
    {
        private readonly CmObjLocation m_Directory;
        private readonly XElement m_Element;

        internal CmQntCalib(CmObjLocation directory, XElement element)
        {
            m_Directory = directory;
            m_Element = element;
        }

        public CmCalMethod CalibrationMethod { get { return CmStore.Enum(m_Element, "Method", CmCalMethod.CmCalMethod_Factor); } }
        public CmCalCurveFitting CurveFittingType { get { return CmStore.Enum(m_Element, "CurveFitting", CmCalCurveFitting.CmCalCurveFitting_Linear); } }
        public int DualColumnSeparateCalibrationFL { get { return CmStore.Int(m_Element, "SeparateDualColumn"); } }
        public int AutoRecalibrateFL { get { return CmStore.Int(m_Element, "AutoRecalibrate"); } }

        /// <summary>The fixed calibration standards; the container is set to the sequence that holds them.</summary>
        public CmSampleCollection get_StandardCollection(CmObjLocation container)
        {
            if (container != null)
            {
                container.CreateFromMoniker(m_Directory.Container.Moniker);
            }
            return new CmSampleCollection(m_Element.Elements("Standard").Select(s => CmQntFile.SampleOf(m_Directory, CmStore.Attr(s, "Sample"))).Where(s => s != null));
        }

        /// <summary>The standards disabled as a whole and those disabled for some peaks, as sample locations.</summary>
        public void GetDisabledStandards(out CmObjLocationCollection standards, out CmObjLocationCollection samples)
        {
            standards = Samples("DisabledStandard");
            samples = Samples("DisabledSample");
        }

        private CmObjLocationCollection Samples(string name)
        {
            return new CmObjLocationCollection(m_Element.Elements(name).Select(e =>
            {
                CmObjLocation location = new CmObjLocationClass();
                location.CreateInContainer(CmDirType.cmDirType_SMP, m_Directory.Container, CmStore.Attr(e, "Sample"), null);
                return location;
            }));
        }
    }

    public class CmSampleCollection : IEnumerable
    {
        private readonly List<CmSample> m_Samples;

        internal CmSampleCollection(IEnumerable<CmSample> samples)
        {
            m_Samples = samples.ToList();
        }

        public int Count { get { return m_Samples.Count; } }

        public IEnumerator GetEnumerator()
        {
            return m_Samples.GetEnumerator();
        }
    }

    public class CmObjLocationCollection : IEnumerable
    {
        private readonly List<CmObjLocation> m_Locations;

        internal CmObjLocationCollection(IEnumerable<CmObjLocation> locations)
        {
            m_Locations = locations.ToList();
        }

        public int Count { get { return m_Locations.Count; } }

        public CmObjLocation this[int index] { get { return m_Locations[index]; } }

        public IEnumerator GetEnumerator()
        {
            return m_Locations.GetEnumerator();
        }
    }

    /// <summary>A detection parameter: its kind, value (a number, or text), time and the channels it applies to.</summary>
    public class CmDetParam
    {
        private readonly XElement m_Element;

        internal CmDetParam(XElement element)
        {
            m_Element = element;
        }

        public CmDetectionParamType Type { get { return CmStore.Enum(m_Element, "Type", CmDetectionParamType.CmUnknownParamType); } }
        public double Time { get { return CmStore.Double(m_Element, "Time"); } }
        public CmChannelSet ChannelSet { get { return new CmChannelSet(CmStore.Attr(m_Element, "Channels", "All")); } }

        public object Value
        {
            get
            {
                var text = CmStore.Attr(m_Element, "Value", null);
                double number;
                if (text == null)
                {
                    return null;
                }
                return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? number : text;
            }
        }
    }

    /// <summary>The channels a duplicated peak table column or a detection parameter applies to.</summary>
    public class CmChannelSet
    {
        internal CmChannelSet(string channels, string id = null)
        {
            Id = id;
            var all = string.Equals(channels, "All", StringComparison.OrdinalIgnoreCase);
            IsAll = all ? 1 : 0;
            ChannelCollection = new CmStringCollectionClass();
            if (!all)
            {
                foreach (var channel in (channels ?? string.Empty).Split((char[])null, StringSplitOptions.RemoveEmptyEntries))
                {
                    ChannelCollection.AddItem(channel, -1);
                }
            }
        }

        internal string Id { get; private set; }

        public int IsAll { get; private set; }

        public CmStringCollection ChannelCollection { get; private set; }
    }

    public class CmChannelSetCollection : IEnumerable
    {
        private readonly List<CmChannelSet> m_Sets;

        internal CmChannelSetCollection(IEnumerable<CmChannelSet> sets)
        {
            m_Sets = sets.ToList();
        }

        public int Count { get { return m_Sets.Count; } }

        public IEnumerator GetEnumerator()
        {
            return m_Sets.GetEnumerator();
        }
    }

    /// <summary>The spectra settings of the mass spectrometer or of the UV detector.</summary>
    public class CmQntDetectorParam
    {
        private readonly XElement m_Element;

        internal CmQntDetectorParam(XElement element)
        {
            m_Element = element;
        }

        public double SEPointsTop { get { return CmStore.Double(m_Element, "SEPointsTop"); } }
        public double SEPointsLeft { get { return CmStore.Double(m_Element, "SEPointsLeft"); } }
        public double SEPointsRight { get { return CmStore.Double(m_Element, "SEPointsRight"); } }
        public int BkgSubEnabled { get { return CmStore.Int(m_Element, "BkgSubEnabled"); } }
        public CmBkgSubtractionMode BkgSubMode { get { return CmStore.Enum(m_Element, "BkgSubMode", CmBkgSubtractionMode.CmBkgSubtractionMode_Automatic); } }
        public double Bkg1StartTime { get { return CmStore.Double(m_Element, "Bkg1StartTime"); } }
        public double Bkg1EndTime { get { return CmStore.Double(m_Element, "Bkg1EndTime"); } }
        public double Bkg2StartTime { get { return CmStore.Double(m_Element, "Bkg2StartTime"); } }
        public double Bkg2EndTime { get { return CmStore.Double(m_Element, "Bkg2EndTime"); } }
    }

    public class CmQntSpecLibScreening
    {
        private readonly XElement m_Element;

        internal CmQntSpecLibScreening(XElement element)
        {
            m_Element = element;
        }

        private double? Optional(string name)
        {
            return m_Element.Attribute(name) == null ? null : CmStore.Double(m_Element, name);
        }

        public string LibFilePath { get { return CmStore.Attr(m_Element, "LibFilePath"); } }
        public CmSpcMatchType MatchType { get { return CmStore.Enum(m_Element, "MatchType", CmSpcMatchType.CmSpcMatchType_Absolute); } }
        public CmSpcDerivType DerivativeType { get { return CmStore.Enum(m_Element, "DerivativeType", CmSpcDerivType.CmSpcDerivType_None); } }
        public int Threshold { get { return CmStore.Int(m_Element, "Threshold"); } }
        public int UseRestrictWLRange { get { return CmStore.Int(m_Element, "UseRestrictWLRange"); } }
        public double? RestrictWLMin { get { return Optional("RestrictWLMin"); } }
        public double? RestrictWLMax { get { return Optional("RestrictWLMax"); } }
        public int CheckNumberOfRelExtrema { get { return CmStore.Int(m_Element, "CheckNumberOfRelExtrema"); } }
        public int UseMaxKovatsIndexDeviation { get { return CmStore.Int(m_Element, "UseMaxKovatsIndexDeviation"); } }
        public double MaxKovatsIndexDeviation { get { return CmStore.Double(m_Element, "MaxKovatsIndexDeviation"); } }
        public int UseMaxRetIndexDeviation { get { return CmStore.Int(m_Element, "UseMaxRetIndexDeviation"); } }
        public double MaxRetIndexDeviation { get { return CmStore.Double(m_Element, "MaxRetIndexDeviation"); } }
        public int UseMaxRetTimeDeviation { get { return CmStore.Int(m_Element, "UseMaxRetTimeDeviation"); } }
        public double MaxRetTimeDeviation { get { return CmStore.Double(m_Element, "MaxRetTimeDeviation"); } }
        public int CheckGreatestRelMax { get { return CmStore.Int(m_Element, "CheckGreatestRelMax"); } }
        public double AllowedDeviation { get { return CmStore.Double(m_Element, "AllowedDeviation"); } }

        /// <summary>The restrictions of the screening, each as its text.</summary>
        public object RestrictList
        {
            get { return m_Element.Elements("Restrict").Select(e => e.Value).ToList(); }
        }
    }

    public class CmUnidentifiedPeakGroup
    {
        private readonly CmQntFile m_File;
        private readonly XElement m_Element;

        internal CmUnidentifiedPeakGroup(CmQntFile file, XElement element)
        {
            m_File = file;
            m_Element = element;
        }

        public string GroupName { get { return CmStore.Attr(m_Element, "GroupName"); } }
        public double StartTime { get { return CmStore.Double(m_Element, "StartTime"); } }
        public double EndTime { get { return CmStore.Double(m_Element, "EndTime"); } }
        public double ResponseFactor { get { return CmStore.Double(m_Element, "ResponseFactor", double.MaxValue); } }

        /// <summary>The peak the group's response factor is relative to, or null.</summary>
        public CmPeakTabRow RelativeResponseFactorPeak
        {
            get { return m_File.PeakTable.RowNamed(CmStore.Attr(m_Element, "RelativeResponseFactorPeak")); }
        }
    }

    /// <summary>The system suitability tests of the method.</summary>
    public class CmSST
    {
        private readonly List<XElement> m_Tests;

        internal CmSST(XElement element)
        {
            m_Tests = element.Elements("Test").ToList();
        }

        public int SSTSize { get { return m_Tests.Count; } }

        public CmSSTSingle GetSingleSST(int index)
        {
            return new CmSSTSingle(m_Tests[index]);
        }
    }

    public class CmSSTSingle
    {
        private readonly XElement m_Element;

        internal CmSSTSingle(XElement element)
        {
            m_Element = element;
        }

        private string Text(string name) { return CmStore.Attr(m_Element, name); }

        public string Name { get { return Text("Name"); } }
        public CmSSTFailAction FailAction { get { return CmStore.Enum(m_Element, "FailAction", CmSSTFailAction.fo_Continue); } }
        public string TestCondition { get { return Text("TestCondition"); } }
        public CmSSTPredicateOp TestConditionOperation { get { return CmStore.Enum(m_Element, "TestConditionOperation", CmSSTPredicateOp.tc_EQUAL); } }
        public string TestConditionValue { get { return Text("TestConditionValue"); } }
        public int TestConditionRndDigits { get { return CmStore.Int(m_Element, "TestConditionRndDigits", -1); } }
        public CmSSTAggregateFunction AggregateFunction { get { return CmStore.Enum(m_Element, "AggregateFunction", CmSSTAggregateFunction.AF_AVERAGE); } }
        public double AggregateMinSamples { get { return CmStore.Double(m_Element, "AggregateMinSamples"); } }
        public double AggregateMaxSamples { get { return CmStore.Double(m_Element, "AggregateMaxSamples"); } }
        public string AggregateCondition { get { return Text("AggregateCondition"); } }
        public CmSSTPredicateOp AggregateOperation { get { return CmStore.Enum(m_Element, "AggregateOperation", CmSSTPredicateOp.tc_EQUAL); } }
        public string AggregateValue { get { return Text("AggregateValue"); } }
        public CmSSTSampleConditionType SampleConditionType { get { return CmStore.Enum(m_Element, "SampleConditionType", CmSSTSampleConditionType.tc_ALLSAMPLES); } }
        public string SampleConditionSmpNumber { get { return Text("SampleConditionSmpNumber"); } }
        public string SampleConditionSmpPosition { get { return Text("SampleConditionSmpPosition"); } }
        public string SampleConditionSmpType { get { return Text("SampleConditionSmpType"); } }
        public string SampleCondition { get { return Text("SampleCondition"); } }
        public CmSSTPredicateOp SampleConditionOperation { get { return CmStore.Enum(m_Element, "SampleConditionOperation", CmSSTPredicateOp.tc_EQUAL); } }
        public string SampleConditionValue { get { return Text("SampleConditionValue"); } }
        public string SampleConditionUserDefined { get { return Text("SampleConditionUserDefined"); } }
        public CmSSTPeakConditionType PeakConditionType { get { return CmStore.Enum(m_Element, "PeakConditionType", CmSSTPeakConditionType.pc_NAME); } }
        public string PeakCondition { get { return Text("PeakCondition"); } }
        public int PeakHighest { get { return CmStore.Int(m_Element, "PeakHighest"); } }
        public string PeakID { get { return Text("PeakID"); } }
        public int PeakNumber { get { return CmStore.Int(m_Element, "PeakNumber"); } }
        public string PeakConditionChannel { get { return Text("PeakConditionChannel"); } }
        public int NAPassed { get { return CmStore.Int(m_Element, "NAPassed"); } }
    }

    /// <summary>An amount column (concentration level) of the peak table.</summary>
    public class CmSampleSet
    {
        internal CmSampleSet(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }

    public class CmSampleSetCollection
    {
        private readonly List<CmSampleSet> m_Sets;

        internal CmSampleSetCollection(IEnumerable<CmSampleSet> sets)
        {
            m_Sets = sets.ToList();
        }

        public int Count { get { return m_Sets.Count; } }

        public CmSampleSet this[int index] { get { return m_Sets[index]; } }
    }

    public class CmPeakTable
    {
        private readonly CmObjLocation m_Directory;
        private readonly XElement m_Element;
        private readonly List<XElement> m_AmountColumns;
        private readonly List<XElement> m_Rows;

        internal CmPeakTable(CmObjLocation directory, XElement element)
        {
            m_Directory = directory;
            m_Element = element;
            m_AmountColumns = element.Elements("AmountColumn").ToList();
            m_Rows = element.Elements("Row").ToList();
        }

        public int NRows
        {
            get { return m_Rows.Count; }
        }

        /// <summary>The rows (peaks) of the table, by index.</summary>
        public CmPeakTabRow[] Row
        {
            get { return m_Rows.Select(r => new CmPeakTabRow(this, r)).ToArray(); }
        }

        public CmPeakTabRow get_Row(int index)
        {
            return new CmPeakTabRow(this, m_Rows[index]);
        }

        internal CmPeakTabRow RowNamed(string peakName)
        {
            var row = string.IsNullOrEmpty(peakName) ? null : m_Rows.FirstOrDefault(r => CmStore.Attr(r, "PeakName") == peakName);
            return row == null ? null : new CmPeakTabRow(this, row);
        }

        /// <summary>The index of the first amount column that applies to the sample, or -1.</summary>
        public int FindMatchingAmountColumnIndex(CmObjLocation sampleDirectory)
        {
            var name = sampleDirectory.SampleData().Name;
            return m_AmountColumns.FindIndex(c => string.Equals(CmStore.Attr(c, "Sample"), name, StringComparison.OrdinalIgnoreCase));
        }

        public CmSampleSetCollection AmountColumns
        {
            get { return new CmSampleSetCollection(m_AmountColumns.Select(c => new CmSampleSet(CmStore.Attr(c, "Name")))); }
        }

        public IEnumerable UserDefColNames
        {
            get { return m_Element.Elements("UserDefColumn").Select(c => CmStore.Attr(c, "Name")).ToList(); }
        }

        public CmUserDefColProp get_UserDefColProperties(string name)
        {
            var column = m_Element.Elements("UserDefColumn").FirstOrDefault(c => string.Equals(CmStore.Attr(c, "Name"), name, StringComparison.OrdinalIgnoreCase));
            return new CmUserDefColProp(column ?? new XElement("UserDefColumn", new XAttribute("Name", name)));
        }

        /// <summary>The channel sets for which the column holds values of their own.</summary>
        public CmChannelSetCollection get_DuplicatedColumns(CmPeakTabColType column)
        {
            return get_DuplicatedColumnsUserDef(column.ToString());
        }

        public CmChannelSetCollection get_DuplicatedColumnsUserDef(string column)
        {
            return new CmChannelSetCollection(m_Element.Elements("ChannelSet")
                .Where(s => CmStore.Attr(s, "Column") == column)
                .Select(s => new CmChannelSet(CmStore.Attr(s, "Channels", "All"), CmStore.Attr(s, "Id"))));
        }
    }

    public interface ICmPeakTabRow
    {
        int CheckMSRetTimes { get; }
        object MSThreshold { get; }
        string GetFormattedMSData(CmFormattedMSData kind);
    }

    /// <summary>
    /// One peak (component) of the peak table. A value asked for a channel set is the row's own
    /// value for that set (ChannelValues); without a set it is the row's value for all channels.
    /// </summary>
    public class CmPeakTabRow : ICmPeakTabRow
    {
        private readonly CmPeakTable m_Table;
        private readonly XElement m_Element;

        internal CmPeakTabRow(CmPeakTable table, XElement element)
        {
            m_Table = table;
            m_Element = element;
        }

        private XElement Values(CmChannelSet channelSet)
        {
            if (channelSet == null || channelSet.Id == null)
            {
                return m_Element;
            }
            return m_Element.Elements("ChannelValues").FirstOrDefault(v => CmStore.Attr(v, "Set") == channelSet.Id) ?? new XElement("ChannelValues");
        }

        private static object Number(XElement element, string name)
        {
            return element.Attribute(name) == null ? null : CmStore.Double(element, name);
        }

        public string PeakName { get { return CmStore.Attr(m_Element, "PeakName"); } }
        public string PeakGUID { get { return CmStore.Attr(m_Element, "PeakGUID"); } }
        public string Comment { get { return CmStore.Attr(m_Element, "Comment"); } }
        public string PeakGroup { get { return CmStore.Attr(m_Element, "PeakGroup"); } }
        public object RelMaxDev { get { return Number(m_Element, "RelMaxDev"); } }
        public object WavelengthMin { get { return Number(m_Element, "WavelengthMin"); } }
        public object WavelengthMax { get { return Number(m_Element, "WavelengthMax"); } }
        public int CheckExtrema { get { return CmStore.Int(m_Element, "CheckExtrema"); } }
        public CmSpcMatchType SpecMatchType { get { return CmStore.Enum(m_Element, "SpecMatchType", CmSpcMatchType.cmSpcMatchTypeIdentical); } }
        public CmSpcDerivType CheckDerivative { get { return CmStore.Enum(m_Element, "CheckDerivative", CmSpcDerivType.cmSpcDerivTypeOriginal); } }
        public double? Threshold { get { return (double?)Number(m_Element, "Threshold"); } }
        public int CheckMSRetTimes { get { return CmStore.Int(m_Element, "CheckMSRetTimes"); } }
        public object MSThreshold { get { return Number(m_Element, "MSThreshold"); } }

        /// <summary>The peak's reference spectrum, or null when it has none.</summary>
        public CmSpectrum RefSpectrum
        {
            // The returned CmSpectrum has no members in this stub, so this only tells whether a
            // RefSpectrum element is present and ignores whatever that element holds; the
            // library's reference spectrum object gives access to the stored spectrum's data.
            get { return m_Element.Element("RefSpectrum") == null ? null : new CmSpectrum(); }
        }

        public string GetFormattedMSData(CmFormattedMSData kind)
        {
            switch (kind)
            {
                case CmFormattedMSData.CmFMS_1_MASSPEAKS: return CmStore.Attr(m_Element, "MassPeaks1");
                case CmFormattedMSData.CmFMS_2_MASSPEAKS: return CmStore.Attr(m_Element, "MassPeaks2");
                case CmFormattedMSData.CmFMS_3_MASSPEAKS: return CmStore.Attr(m_Element, "MassPeaks3");
                default: return CmStore.Attr(m_Element, "MSFilter");
            }
        }

        /// <summary>The retention time (null when the peak has none for the channels), its kind and reference peak.</summary>
        public void GetRetTime(ref object retentionTime, ref CmRetTimeType type, ref string referencePeak, CmChannelSet channelSet)
        {
            var values = Values(channelSet);
            retentionTime = Number(values, "RetTime");
            type = CmStore.Enum(values, "RetTimeType", type);
            referencePeak = CmStore.Attr(values, "RetTimeRefPeak", referencePeak);
        }

        public void GetCalibrationType(ref CmCalType type, ref CmCalWeight weighting, ref int averaging, ref int zeroMode, CmChannelSet channelSet)
        {
            var values = Values(channelSet);
            type = CmStore.Enum(values, "CalType", type);
            weighting = CmStore.Enum(values, "CalWeight", weighting);
            averaging = CmStore.Int(values, "CalAveraging", averaging);
            zeroMode = CmStore.Int(values, "CalZeroMode", zeroMode);
        }

        public double[] GetCalibrationCoefficients(CmChannelSet channelSet)
        {
            return CmStore.Numbers(CmStore.Attr(Values(channelSet), "CalCoefficients"));
        }

        public void GetPeakType(ref CmPeakType peakType, CmChannelSet channelSet)
        {
            peakType = CmStore.Enum(Values(channelSet), "PeakType", peakType);
        }

        public void GetUserDefColValue(string name, ref object value, CmChannelSet channelSet)
        {
            var column = Values(channelSet).Elements("UserDefCol").FirstOrDefault(c => string.Equals(CmStore.Attr(c, "Name"), name, StringComparison.OrdinalIgnoreCase));
            if (column == null)
            {
                value = null;
                return;
            }
            var text = CmStore.Attr(column, "Value");
            switch (m_Table.get_UserDefColProperties(name).Type)
            {
                case CmUserDefColType.cmUserDefColTypeInt:
                case CmUserDefColType.cmUserDefColTypeFloat:
                    value = double.Parse(text, CultureInfo.InvariantCulture);
                    break;
                case CmUserDefColType.cmUserDefColTypeDate:
                case CmUserDefColType.cmUserDefColTypeTime:
                case CmUserDefColType.cmUserDefColTypeDateAndTime:
                    value = DateTime.Parse(text, CultureInfo.InvariantCulture);
                    break;
                default:
                    value = text;
                    break;
            }
        }

        public void GetIntegrationType(ref CmIntType type, ref int unknownPeakEnd, ref int negativePeaks, CmChannelSet channelSet)
        {
            var values = Values(channelSet);
            type = CmStore.Enum(values, "IntType", type);
            unknownPeakEnd = CmStore.Int(values, "UnknownPeakEnd", unknownPeakEnd);
            negativePeaks = CmStore.Int(values, "NegativePeaks", negativePeaks);
        }

        public void GetLeftLimit(ref double limit, CmChannelSet channelSet)
        {
            limit = CmStore.Double(Values(channelSet), "LeftLimit", limit);
        }

        public void GetRightLimit(ref double limit, CmChannelSet channelSet)
        {
            limit = CmStore.Double(Values(channelSet), "RightLimit", limit);
        }

        public void GetRetIndex(ref object retentionIndex, CmChannelSet channelSet)
        {
            retentionIndex = Number(Values(channelSet), "RetIndex");
        }

        public void GetKovatsIndex(ref object kovatsIndex, CmChannelSet channelSet)
        {
            kovatsIndex = Number(Values(channelSet), "KovatsIndex");
        }

        public void GetWindow(ref double width, ref CmWindowInterp interpretation, ref CmPeakMatch match, CmChannelSet channelSet)
        {
            var values = Values(channelSet);
            width = CmStore.Double(values, "WindowWidth", width);
            interpretation = CmStore.Enum(values, "WindowInterp", interpretation);
            match = CmStore.Enum(values, "PeakMatch", match);
        }

        /// <summary>The peak's amount in the amount column (not set: double.MaxValue).</summary>
        public double GetAmount(CmSampleSet amountColumn)
        {
            var amount = m_Element.Elements("Amount").FirstOrDefault(a => CmStore.Attr(a, "Column") == amountColumn.Name);
            return amount == null ? double.MaxValue : CmStore.Double(amount, "Value", double.MaxValue);
        }

        public void GetStandard(ref CmStandardMethod method, ref string internalStandard)
        {
            method = CmStore.Enum(m_Element, "StandardMethod", method);
            internalStandard = CmStore.Attr(m_Element, "InternalStandard", internalStandard);
        }

        /// <summary>The response factor for the channels (not set: double.MaxValue).</summary>
        public void GetResponseFactor(ref double factor, CmChannelSet channelSet)
        {
            factor = CmStore.Double(Values(channelSet), "ResponseFactor", double.MaxValue);
        }

        public void GetRelativeResponseFactorPeak(ref CmPeakTabRow referencePeak, CmChannelSet channelSet)
        {
            referencePeak = m_Table.RowNamed(CmStore.Attr(Values(channelSet), "RelativeResponseFactorPeak"));
        }

        /// <summary>
        /// The channels on which the calibration sample is disabled for this peak: none (count 0),
        /// all (count 1, no channel names) or the named ones.
        /// </summary>
        public void GetDisabledChannels(CmObjLocation sample, ref int count, ref CmStringCollection channels)
        {
            var rawId = sample.Name;
            var disabled = m_Element.Elements("DisabledChannels").FirstOrDefault(d => CmStore.Attr(d, "Sample") == rawId);
            channels = new CmStringCollectionClass();
            if (disabled == null)
            {
                count = 0;
                return;
            }
            var set = new CmChannelSet(CmStore.Attr(disabled, "Channels", "All"));
            channels = set.ChannelCollection;
            count = set.IsAll != 0 ? 1 : channels.Count;
        }
    }

    /// <summary>A reference spectrum of a peak.</summary>
    public class CmSpectrum
    {
    }
}
