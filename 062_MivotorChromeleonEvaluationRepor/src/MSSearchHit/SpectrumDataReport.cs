/*
 * Defines a report category with two variables, mass and intensity, over one search hit's mass
 * spectrum, plus the report object that evaluates them. GetValue returns an error when no spectrum
 * is set, otherwise matches the identifier case-insensitively and hands the arguments to
 * ComputeMass or ComputeIntensity. Both expect a choice string parsed into ComputeValueType, then
 * a number. For the MassIndex and Intensity choices, GetDataPoints selects points through the
 * MassSpectrumUtilities ranking helpers; mass averages their X values and intensity sums their Y
 * values. For the Mass choice, intensity instead adds up the tolerance-based intensity at each
 * listed mass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Chromeleon.Evaluation.ReportCategories.MassSpectrum;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Evaluation.Spectrum;
using Mivotor.Chromeleon.RawData;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.MSSearchHit
{
    /// <summary>
    /// Category defining variables for the mass spectrum data of the hit.
    /// </summary>
    public class SpectrumDataReportCategory : ReportCategory
    {
        /// <summary>
        /// The access IDs available in this category.
        /// </summary>
        public const string MassId = "mass";
        public const string IntensityId = "intensity";

        /// <summary>
        /// Created on the first read of NeutralInstance and then reused, so every report object
        /// shares one category.
        /// </summary>
        private static SpectrumDataReportCategory s_NeutralInstance;

        /// <summary>
        /// Neutral instance containing all available variables.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get { return s_NeutralInstance ?? (s_NeutralInstance = new SpectrumDataReportCategory()); }
        }

        /// <summary>
        /// Creates a new instance.
        /// </summary>
        public SpectrumDataReportCategory() : base("NIST Spectrum", default(Chromeleon.Help.HelpTopicId))
        {
            // Fits ComputeMass, which rejects any argument count other than two: the choice string
            // and an ordinal.
            var massParameterDescription = new ReportVariableParameterDescription(2, 2)
            {
                ParameterContainerType = typeof(MassParameters),
                EditorControlType = typeof(MassParameterEditor)
            };
            AddVariableDescription(MassId, MassSpectrumResources.Mass_DisplayName, MassSpectrumResources.Mass_ShortName, ReportValue.ValueType.Numeric, "\"m/z\"", "0", massParameterDescription, Chromeleon.Help.HelpTopicId.RepVar_MassSpectrum_mass);

            // Allows more than two arguments because the Mass choice of ComputeIntensity sums over
            // every argument after the first.
            var intensityParameterDescription = new ReportVariableParameterDescription(2, int.MaxValue)
            {
                ParameterContainerType = typeof(IntensityParameters),
                EditorControlType = typeof(IntensityParameterEditor)
            };
            AddVariableDescription(IntensityId, MassSpectrumResources.Intensity_DisplayName, MassSpectrumResources.Intensity_ShortName, ReportValue.ValueType.Numeric, "\"counts\"", "0", intensityParameterDescription, Chromeleon.Help.HelpTopicId.RepVar_MassSpectrum_intensity);
        }
    }

    /// <summary>
    /// Report object with mass spectrum variables for one spectrum for one hit.
    /// </summary>
    public class SpectrumDataReportObject : ReportObjectBase
    {
        /// <summary>
        /// The description of the hit spectrum data. It equals <see cref="SpectrumDataReportCategory.NeutralInstance"/>.
        /// </summary>
        public override IReportObjectDescription Description { get { return SpectrumDataReportCategory.NeutralInstance; } }

        /// <summary>
        /// The hit spectrum to use for the variable access.
        /// </summary>
        public ISpectrum HitSpectrum { get; private set; }

        /// <summary>
        /// The mass tolerance used during hit spectrum search
        /// </summary>
        public IMassTolerance MassTolerance { get; private set; }

        /// <summary>
        /// A null hitSpectrum is accepted here; GetValue then returns the no-spectrum error for
        /// every variable.
        /// </summary>
        public SpectrumDataReportObject(ISpectrum hitSpectrum, Data.IMassTolerance massTolerance)
        {
            HitSpectrum = hitSpectrum;
            MassTolerance = massTolerance;
        }

        /// <inheritdoc cref="IReportObject.GetValue"/>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // Checked before dispatch so neither compute method or GetDataPoints reads a null
            // spectrum.
            if (HitSpectrum == null)
                return ReportUtilities.Error(MSSearchHitResources.ERR_NO_HIT_SPECTRUM);

            // Description always returns NeutralInstance, which is built as a
            // SpectrumDataReportCategory, so the cast yields a category.
            var category = Description as SpectrumDataReportCategory;
            // Identifiers that match neither ID fall to the default branch and get an
            // unknown-variable error.
            switch (category.GetIdCaseInsensitively(identifier))
            {
            case SpectrumDataReportCategory.MassId:
                return ComputeMass(arguments);
            case SpectrumDataReportCategory.IntensityId:
                return ComputeIntensity(arguments);
            default:
                return UnknownVariableError(category.ObjectName, identifier);
            }
        }

        /// <summary>
        /// Computes the variable with access type <see cref="SpectrumDataReportCategory.MassId"/>.
        /// </summary>
        private ReportValue ComputeMass(IReportVariableArguments arguments)
        {
            int paramCount = arguments.Count;
            // The count is checked before any argument is read, so indexing 0 and 1 below stays in
            // range.
            if (paramCount != 2)
                return new Errorable<SpectrumDataReportObject>(ReportUtilities.InvalidParameterCountException(2));

            if (!arguments[0].IsString)
                return new Errorable<SpectrumDataReportObject>(ReportUtilities.StringExpectedException(0));

            if (!arguments[1].IsNumeric)
                return new Errorable<SpectrumDataReportObject>(ReportUtilities.NumericExpectedException(1));

            ComputeValueType valueType;
            // A choice string that does not parse is reported by its own text as an invalid value.
            if (!ChoiceHelper.TryParse(arguments[0].StringValue, out valueType))
                return new Errorable<SpectrumDataReportObject>(ReportUtilities.InvalidParameterValueException(arguments[0].StringValue));

            // The cast drops the fraction, so an ordinal of 2.9 selects as 2.
            int valueOrdinal = (int)arguments[1].NumericValue;

            switch (valueType)
            {
            case ComputeValueType.MassIndex:
            case ComputeValueType.Intensity:
                // Materialized so the emptiness check and the average walk the same points once.
                var points = GetDataPoints(valueType, valueOrdinal).ToList();
                // Average throws on an empty sequence, so an ordinal that selects nothing is
                // reported as an invalid value first.
                if (points.Count == 0)
                    return new Errorable<SpectrumDataReportObject>(ReportUtilities.InvalidParameterValueException(valueOrdinal));
                // With selected points at X 100.1 and 100.3, the result is 100.2.
                double mass = points.Average(point => point.X);
                return new ReportValue(mass);
            // The Mass choice has no meaning for the mass variable and lands here as an invalid
            // value.
            default:
                return new Errorable<SpectrumDataReportObject>(ReportUtilities.InvalidParameterValueException(arguments[0].StringValue));
            }
        }

        /// <summary>
        /// Computes the variable with access type <see cref="SpectrumDataReportCategory.IntensityId"/>.
        /// </summary>
        private ReportValue ComputeIntensity(IReportVariableArguments arguments)
        {
            int paramCount = arguments.Count;
            // Two or more are accepted; for MassIndex and Intensity only the first two are used.
            if (paramCount < 2)
                return new Errorable<SpectrumDataReportObject>(ReportUtilities.InvalidParameterCountException(2));

            if (!arguments[0].IsString)
                return new Errorable<SpectrumDataReportObject>(ReportUtilities.StringExpectedException(0));

            if (!arguments[1].IsNumeric)
                return new Errorable<SpectrumDataReportObject>(ReportUtilities.NumericExpectedException(1));

            ComputeValueType valueType;
            if (!ChoiceHelper.TryParse(arguments[0].StringValue, out valueType))
                return new Errorable<SpectrumDataReportObject>(ReportUtilities.InvalidParameterValueException(arguments[0].StringValue));

            switch (valueType)
            {
            case ComputeValueType.MassIndex:
            case ComputeValueType.Intensity:
                // Unlike ComputeMass, an empty selection gives 0 here, since Sum of no points is
                // 0.
                return new ReportValue(GetDataPoints(valueType, (int)arguments[1].NumericValue).Sum(point => point.Y));

            case ComputeValueType.Mass:
                var masses = new List<double>();
                // Starts at 1 to skip the choice string; for arguments ("mass", 91, 105) the
                // intensities at 91 and at 105 within MassTolerance are added.
                for (int i = 1; i < paramCount; ++i)
                {
                    masses.Add(arguments[i].NumericValue);
                }

                return new ReportValue(masses.Sum(mass => MassSpectrumUtilities.Intensity(HitSpectrum, mass, MassTolerance)));

            default:
                return new Errorable<SpectrumDataReportObject>(ReportUtilities.InvalidParameterValueException(arguments[0].StringValue));
            }
        }

        /// <summary>
        /// Gets the data points according to the specified values.
        /// </summary>
        private IEnumerable<DataPoint> GetDataPoints(ComputeValueType valueType, int valueOrdinal)
        {
            // The spectrum is read as a plain data point list, which is what the ranking helpers
            // take.
            IDataPointList dataSeries = HitSpectrum;
            switch (valueType)
            {
            case ComputeValueType.Intensity:
                return MassSpectrumUtilities.HighestIntensityDataPoints(dataSeries, valueOrdinal);
            case ComputeValueType.MassIndex:
                return MassSpectrumUtilities.HighestMassDataPoints(dataSeries, valueOrdinal);
            default:
                // The callers shown pass only MassIndex or Intensity; any other choice yields no
                // points.
                return Enumerable.Empty<DataPoint>();
            }
        }
    }
}
