/*
 * Describes parameter sets for fraction report values. NPeaksParameters holds one choice, whether
 * peaks are counted by their maximum or by intersection, starting as Intersection. Its enum
 * members carry ChoiceAttribute entries that pair the class's string constants with resource keys.
 * PositionParameters only publishes string constants for position choices.
 */
using System.ComponentModel;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Common.Globalization;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction
{
    #region Class NPeaksParameters

    /// <summary>
    /// Collects the parameters for Number of peaks in tubes.
    /// </summary>
    [GlobalizedType(BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Fraction.FractionVariableResources")]
    class NPeaksParameters : ParameterContainer
    {
        #region Constants

        /// <summary>
        /// These strings are the first arguments of the ChoiceAttribute entries on CountCriteria,
        /// so editing one changes the text tied to that member.
        /// </summary>
        public const string MaximumValue = "By Maximum";
        public const string IntersectionValue = "By Intersection";
        
        #endregion

        #region properties
        /// <summary>
        /// Maximum or Intersection
        /// 
        /// e.g. only count peaks that intersect a traycell or 
        /// count all peakmaxima that lie inside a traycell
        /// </summary>
        [ParameterAttribute(0, Default = NPeaksParameters.CountCriteria.Intersection, HiddenIfDefault = false)]
        [GlobalizedPropertyAttribute(DisplayNameId = "PEAKCOUNTCRITERIA")] 
        public CountCriteria Selection { get; set; }
        #endregion

        public NPeaksParameters()
        {
            // Matches the Default given in ParameterAttribute, so keep both in step when changing
            // the default.
            this.Selection = CountCriteria.Intersection;
        }

        /// <summary>
        /// TypeConverterAttribute makes ChoiceConverter the converter used for CountCriteria
        /// values.
        /// </summary>
        [TypeConverter(typeof(ChoiceConverter))]
        public enum CountCriteria
        {
            [ChoiceAttribute(MaximumValue, "NUMBEROFPEAKS_PEAKMAXIMUM", typeof(FractionVariableResources))]
            Maximum,
            [ChoiceAttribute(IntersectionValue, "NUMBEROFPEAKS_INTERSECTION", typeof(FractionVariableResources))]
            Intersection
        }
    }
    #endregion
    
    /// <summary>
    /// Declares no properties, only the constants below.
    /// </summary>
    class PositionParameters : ParameterContainer
    {
        #region Constants
        public const string InjectValue = "Inject";
        public const string TrayNameValue = "Tray Name";
        public const string TrayPositionValue = "Tray Position";
        public const string TrayValue = "Tray";
        #endregion
        #region Constructors

        public PositionParameters() { }

        #endregion
    }
}
