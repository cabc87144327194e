using System.Xml;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.RawData;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Interface for a data processing procedure item
    /// </summary>
    public interface IProcessingMethod : IParentItem
    {
        /// <summary>
        /// SynchronizingFixedInjectionList is raised before the fixed injection list is
        /// synchronized, for example by SynchronizeFixedInjections. FixedInjectionListSynchronized
        /// is raised after.
        /// </summary>
        event System.EventHandler SynchronizingFixedInjectionList;
        event System.EventHandler FixedInjectionListSynchronized;

        /// <summary>
        /// Versions of the algorithms recorded with this method.
        /// </summary>
        IAlgorithmVersions AlgorithmVersions { get; }

        /// <summary>
        /// the title
        /// </summary>
        StringValue Title { get; }
        bool MatrixBlankSubtractionEnabled{ get; set; }
        IAmountInterpretation AmountInterpretation { get; }
        ICalibration Calibration { get; }
        IComponentList Components { get; }
        IDetectionSettingList DetectionSettings { get; }
        ISmartDetection SmartDetection { get; }
        IUnidentifiedPeakGroupList UnidentifiedPeakGroups { get; }
        /// <summary>
        /// Appearance is stored as an XML node and DisplaySettings as a plain string. Both can be
        /// replaced as a whole.
        /// </summary>
        XmlNode Appearance { get; set; }
        string DisplaySettings { get; set; }
        RetentionTimeDetermination RetentionTimeDetermination { get; set; }
        PeakWidthDetermination PeakWidthDetermination { get; set; }
        IGlobalCalibrationSettings GlobalCalibrationSettings { get; }

        /// <summary>
        /// the delay time settings
        /// </summary>
        IDelayTimeSettings DelayTimeSettings { get; }

        /// <summary>
        /// the spectra library screening settings.
        /// </summary>
        ISpectraLibraryScreening SpectraLibraryScreening { get ; }

        /// <summary>
        /// the uv settings.
        /// </summary>
        IUVSettings UVSettings { get ; }

        /// <summary>
        /// the blank run subtraction settings.
        /// </summary>
        IBlankRunSubtraction BlankRunSubtraction { get;  }

        /// <summary>
        /// all global fields in this processing method.
        /// </summary>
        IFieldCollection GlobalFields { get; }

        /// <summary>
        /// the detection algorithm
        /// </summary>
        DetectionAlgorithmMode DetectionAlgorithm { get; set; }

        /// <summary>
        /// list of smart system suitaibility test.
        /// </summary>
        ISystemSuitabilityTestList SystemSuitabilityTests { get; }

        /// <summary>
        /// the ms detection setting.
        /// </summary>
        IMsDetection MsDetection { get; }
        /// <summary>
        /// the ms settings.
        /// </summary>
        IMsSettings MsSettings { get; }
        /// <summary>
        /// the library screening setting for mass spec raw file
        /// </summary>
        IMSLibraryScreening MsLibraryScreening { get; }
        /// <summary>
        /// composite scoring
        /// </summary>
        ICompositeScoring CompositeScoring { get; }

        /// <summary>
        /// Synchronizes the fixed injections and returns the outcome. ClearFixedCalibrationData
        /// removes fixed calibration data from the method.
        /// </summary>
        ISynchronizeResult SynchronizeFixedInjections();
        void ClearFixedCalibrationData();
    }

    /// <summary>
    /// A named accessor. GetValue reads the property named Name from the given object.
    /// </summary>
    public interface IPropertyAccessor
    {
        string Name { get; }

        object GetValue( object value );
    }
}
