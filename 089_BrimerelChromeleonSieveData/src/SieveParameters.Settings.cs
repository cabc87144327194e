using System.ComponentModel;
using Mivotor.Common.Serialization;

namespace Brimerel.Chromeleon.SieveData
{
    /// <summary>
    /// The settings of the sieve run beside its reference injection: how the reference is chosen, the
    /// experiment, the alignment of the injections to the reference, the frames and the analyzer.
    /// </summary>
    public partial class SieveParameters
    {
        private SieveExperiment m_Experiment = new SieveExperiment();
        private SieveAlignment m_Alignment = new SieveAlignment();
        private SieveFrameParameters m_FrameParameters = new SieveFrameParameters();
        private SieveAnalyzer m_Analyzer = new SieveAnalyzer();

        /// <summary>How the reference injection is chosen (its name).</summary>
        [CmDataMember]
        public string ReferenceMode { get; set; }

        /// <summary>The position of the reference injection among the injections of the run.</summary>
        [CmDataMember]
        public int RelativeReferenceIndex { get; set; }

        [CmDataMember]
        public SieveExperiment Experiment
        {
            get { return m_Experiment; }
            set { m_Experiment = value ?? new SieveExperiment(); }
        }

        [CmDataMember]
        public SieveAlignment Alignment
        {
            get { return m_Alignment; }
            set { m_Alignment = value ?? new SieveAlignment(); }
        }

        [CmDataMember]
        public SieveFrameParameters FrameParameters
        {
            get { return m_FrameParameters; }
            set { m_FrameParameters = value ?? new SieveFrameParameters(); }
        }

        [CmDataMember]
        public SieveAnalyzer Analyzer
        {
            get { return m_Analyzer; }
            set { m_Analyzer = value ?? new SieveAnalyzer(); }
        }

        private void CopySettings(SieveParameters other)
        {
            ReferenceMode = other.ReferenceMode;
            RelativeReferenceIndex = other.RelativeReferenceIndex;
            m_Experiment = (SieveExperiment)other.m_Experiment.MemberwiseCopy();
            m_Alignment = (SieveAlignment)other.m_Alignment.MemberwiseCopy();
            m_FrameParameters = (SieveFrameParameters)other.m_FrameParameters.MemberwiseCopy();
            m_Analyzer = (SieveAnalyzer)other.m_Analyzer.MemberwiseCopy();
        }
    }

    /// <summary>A group of sieve settings that is copied value by value.</summary>
    public abstract class SieveSettingsGroup
    {
        internal object MemberwiseCopy()
        {
            return MemberwiseClone();
        }
    }

    /// <summary>The experiment: its name, type, algorithm, description and how many threads it may use.</summary>
    [CmDataContract]
    public class SieveExperiment : SieveSettingsGroup
    {
        [CmDataMember] public string Name { get; set; }
        [CmDataMember] public string Type { get; set; }
        [CmDataMember] public string Algorithm { get; set; }
        [CmDataMember] public int MaxThreads { get; set; }
        [CmDataMember] public string Description { get; set; }
    }

    /// <summary>The alignment of the injections to the reference: the tiles, the correlation and its limits.</summary>
    [CmDataContract]
    public class SieveAlignment : SieveSettingsGroup
    {
        [CmDataMember] public double TileSize { get; set; }
        [CmDataMember] public double TileMaximum { get; set; }
        [CmDataMember] public double TileIncrement { get; set; }
        [CmDataMember] public double TileThreshold { get; set; }
        [CmDataMember] public bool AlignmentBypass { get; set; }
        [CmDataMember] public double CorrelationBinWidth { get; set; }
        [CmDataMember] public double AlignmentMinIntensity { get; set; }
        [CmDataMember] public bool RTLimitsForAlignment { get; set; }
    }

    /// <summary>The frames: the mass range and width (ppm) and the retention time range and width.</summary>
    [CmDataContract]
    public class SieveFrameParameters : SieveSettingsGroup
    {
        [CmDataMember] public double MZStart { get; set; }
        [CmDataMember] public double MZStop { get; set; }
        [CmDataMember] public double MZWidthPPM { get; set; }
        [CmDataMember] public double RTStart { get; set; }
        [CmDataMember] public double RTStop { get; set; }
        [CmDataMember] public double RTWidth { get; set; }
    }

    /// <summary>The analyzer: how many frames at most, the peak intensity threshold and the scan filter.</summary>
    [CmDataContract]
    public class SieveAnalyzer : SieveSettingsGroup
    {
        [CmDataMember] public int MaximumFrames { get; set; }
        [CmDataMember] public double Threshold { get; set; }
        [CmDataMember] public string ScanFilter { get; set; }
    }

    /// <summary>The state of the sieve results of an injection.</summary>
    public enum SieveResultStatus
    {
        /// <summary>A frame has no MS/MS spectrum.</summary>
        [Description("A frame has no MS/MS spectrum.")]
        FrameNoMsMsError,
        /// <summary>The injection holds no results.</summary>
        [Description("No results.")]
        NoResults,
        /// <summary>The results were made with other parameters than the current ones.</summary>
        [Description("The results were made with other parameters.")]
        ParametersChanged,
        /// <summary>The results hold no frame.</summary>
        [Description("No frames.")]
        NoFrames,
        /// <summary>The results are valid for the current parameters.</summary>
        [Description("OK")]
        Valid
    }
}
