using System.Globalization;
using System.Resources;

namespace Mivotor.Chromeleon.Evaluation.Calibration.Properties
{
    /// <summary>
    /// The texts of the calibration engine (point states and the reasons a calibration fails).
    /// </summary>
    internal class CalibrationResources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("Mivotor.Chromeleon.Evaluation.Calibration.Properties.CalibrationResources", typeof(CalibrationResources).Assembly);
                return resourceMan;
            }
        }

        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string PointStateEnabled
        {
            get { return ResourceManager.GetString("PointStateEnabled", resourceCulture); }
        }

        internal static string PointStateDisabled
        {
            get { return ResourceManager.GetString("PointStateDisabled", resourceCulture); }
        }

        internal static string PointStateUseAlways
        {
            get { return ResourceManager.GetString("PointStateUseAlways", resourceCulture); }
        }

        internal static string CurveStandardAddition
        {
            get { return ResourceManager.GetString("CurveStandardAddition", resourceCulture); }
        }

        internal static string ErrNotAComponent
        {
            get { return ResourceManager.GetString("ErrNotAComponent", resourceCulture); }
        }

        internal static string ErrNotCalibrated
        {
            get { return ResourceManager.GetString("ErrNotCalibrated", resourceCulture); }
        }

        internal static string ErrNoCalibrationComponent
        {
            get { return ResourceManager.GetString("ErrNoCalibrationComponent", resourceCulture); }
        }

        internal static string ErrCalibrationComponentLoop
        {
            get { return ResourceManager.GetString("ErrCalibrationComponentLoop", resourceCulture); }
        }

        internal static string ErrMissingIstdComponent
        {
            get { return ResourceManager.GetString("ErrMissingIstdComponent", resourceCulture); }
        }

        internal static string ErrMissingIstdPeak
        {
            get { return ResourceManager.GetString("ErrMissingIstdPeak", resourceCulture); }
        }

        internal static string ErrMissingIstdAmount
        {
            get { return ResourceManager.GetString("ErrMissingIstdAmount", resourceCulture); }
        }

        internal static string ErrNoManualCoefficients
        {
            get { return ResourceManager.GetString("ErrNoManualCoefficients", resourceCulture); }
        }

        internal static string ErrTooFewStandards
        {
            get { return ResourceManager.GetString("ErrTooFewStandards", resourceCulture); }
        }

        internal static string ErrUnsupportedCurve
        {
            get { return ResourceManager.GetString("ErrUnsupportedCurve", resourceCulture); }
        }

        internal static string ErrUnsupportedWeight
        {
            get { return ResourceManager.GetString("ErrUnsupportedWeight", resourceCulture); }
        }

        internal static string ErrUnsupportedIntegration
        {
            get { return ResourceManager.GetString("ErrUnsupportedIntegration", resourceCulture); }
        }

        internal static string ErrBaseFunctionDomain
        {
            get { return ResourceManager.GetString("ErrBaseFunctionDomain", resourceCulture); }
        }

        internal static string ErrFitFailed
        {
            get { return ResourceManager.GetString("ErrFitFailed", resourceCulture); }
        }

        internal static string ErrResponseOutsideCurve
        {
            get { return ResourceManager.GetString("ErrResponseOutsideCurve", resourceCulture); }
        }

        internal static string ErrNoPeak
        {
            get { return ResourceManager.GetString("ErrNoPeak", resourceCulture); }
        }
    }
}
