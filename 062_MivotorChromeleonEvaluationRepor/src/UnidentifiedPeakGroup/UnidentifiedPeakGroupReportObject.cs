/*
 * Exposes one unidentified peak group to the report formula engine. GetValue resolves a variable
 * identifier against the category's neutral instance and maps it to a property of the wrapped
 * group, returned as a ReportValue. The custom variable is resolved before the argument check, so
 * it alone can take arguments; every other variable requires none. The number variable is the
 * group's 1-based position in its parent list when that list is sorted with
 * PeakIdentificationComparer. A missing group, missing parent list or unknown identifier produces
 * an error ReportValue rather than a thrown exception.
 */
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.UnidentifiedPeakGroup
{
    /// <summary>
    /// A <see cref="IReportObject"/> representing a ProcessingMethod's unidentified peak group.
    /// </summary>
    public class UnidentifiedPeakGroupReportObject : ReportObjectBase
    {
        /// <summary>
        /// Constructs a new instance of <see cref="UnidentifiedPeakGroupReportObject"/> with the given
        /// attributes.
        /// </summary>
        /// <param name="uiGroup">The unidentified peak group.</param>
        public UnidentifiedPeakGroupReportObject( IUnidentifiedPeakGroup uiGroup )
        {
            UnidentifiedPeakGroup = uiGroup;
        }

        /// <summary>Gets the underlying unidentified peak group.</summary>
        public IUnidentifiedPeakGroup UnidentifiedPeakGroup { get; private set; }

        /// <summary>
        /// Gets the list that contains this unidentified peak group.
        /// </summary>
        private IUnidentifiedPeakGroupList UnidentifiedPeakGroupList 
        {
            get
            { 
                // The group is cast to IPeakIdentification to reach Parent; a null group gives
                // null through ?., and a parent that is not an IUnidentifiedPeakGroupList gives
                // null through as, which ComputeNumber treats as not found.
                return ( (IPeakIdentification)UnidentifiedPeakGroup )?.Parent as IUnidentifiedPeakGroupList;
            }
        }

        /// <summary>
        /// Returns the <see cref="IReportObjectDescription"/> describing the report object 
        /// variables available for this object.
        /// </summary>
        public override IReportObjectDescription Description => UnidentifiedPeakGroupReportCategory.NeutralInstance;

        /// <summary>
        /// Gets the default <see cref="ReportValue"/> of this object.
        /// </summary>
        /// <returns>The default value as a <see cref="ReportValue"/></returns>
        public override ReportValue GetDefaultValue()
        {
            return base.GetDefaultValue();
        }

        /// <summary> 
        /// Gets the value of a specific report variable as <see cref="ReportValue"/>
        /// </summary>
        /// <param name="identifier">The identifier of the value to retrieve</param>
        /// <param name="arguments">The arguments to use when evaluating the report variable</param>
        /// <returns>The <see cref="ReportValue"/> of the variable</returns>
        public override ReportValue GetValue( string identifier, IReportVariableArguments arguments )
        {

            // Checked first because every branch below dereferences the group.
            if (UnidentifiedPeakGroup == null)
            {
                return new ReportValue( new FormulaEvaluationException( UnidentifiedPeakGroupVariableResources.ERR_NO_UI_PEAK_GROUP ) );
            }

            // The cast holds because NeutralInstance only ever creates an
            // UnidentifiedPeakGroupReportCategory; the case-insensitive lookup lets differently
            // cased identifiers match the category constants in the switch.
            var uiCategory = (UnidentifiedPeakGroupReportCategory)UnidentifiedPeakGroupReportCategory.NeutralInstance;
            var id = uiCategory.GetIdCaseInsensitively( identifier );

            // Handled before the argument count check because the custom variable is evaluated
            // from the caller's arguments, which are passed through unchanged.
            if ( id == UnidentifiedPeakGroupReportCategory.CustomVarId ) return ComputeCustomVar( UnidentifiedPeakGroup.CustomFieldValues, arguments );

            // All remaining variables are parameterless, so a call with, for example, one argument
            // returns an error stating that 0 parameters are expected.
            if ( arguments.Count != 0 )
                return InvalidParameterCountError( 0 );

            switch ( id )
            {
                // C0 to C3 come from the manual coefficients of the group's calibration type, not
                // from the group itself.
                case UnidentifiedPeakGroupReportCategory.C0ValueId:
                    return UnidentifiedPeakGroup.CalibrationType.ManualC0.ToReportValue();

                case UnidentifiedPeakGroupReportCategory.C1ValueId:
                    return UnidentifiedPeakGroup.CalibrationType.ManualC1.ToReportValue();

                case UnidentifiedPeakGroupReportCategory.C2ValueId:
                    return UnidentifiedPeakGroup.CalibrationType.ManualC2.ToReportValue();

                case UnidentifiedPeakGroupReportCategory.C3ValueId:
                    return UnidentifiedPeakGroup.CalibrationType.ManualC3.ToReportValue();

                case UnidentifiedPeakGroupReportCategory.CalibrationTypeId:
                    return new ReportValue( UnidentifiedPeakGroup.CalibrationType.ToString() );

                case UnidentifiedPeakGroupReportCategory.ChannelId:
                    // Channel and Comment are formatted with FormatInfo.DefaultFormat rather than
                    // the current culture.
                    return new ReportValue( UnidentifiedPeakGroup.Channel.ToString( FormatInfo.DefaultFormat ) );

                case UnidentifiedPeakGroupReportCategory.CommentId:
                    return new ReportValue( UnidentifiedPeakGroup.Comment.ToString( FormatInfo.DefaultFormat ) );

                case UnidentifiedPeakGroupReportCategory.GroupId:
                    return new ReportValue( (string)UnidentifiedPeakGroup.Group );

                case UnidentifiedPeakGroupReportCategory.EvaluationTypeId:
                    return new ReportValue( UnidentifiedPeakGroup.Integration.ToString() );
    
                case UnidentifiedPeakGroupReportCategory.NameId:
                    return new ReportValue( (string)UnidentifiedPeakGroup.Name );

                // Computed separately because the number depends on the group's sibling list, not
                // on a property of the group.
                case UnidentifiedPeakGroupReportCategory.NumberId:
                    return ComputeNumber();

                case UnidentifiedPeakGroupReportCategory.ResponseFactorId:
                    return UnidentifiedPeakGroup.Factor.ToReportValue();

                case UnidentifiedPeakGroupReportCategory.StartTimeId:
                    return UnidentifiedPeakGroup.StartTime.ToReportValue();

                case UnidentifiedPeakGroupReportCategory.EndTimeId:
                    return UnidentifiedPeakGroup.EndTime.ToReportValue();

                // The error quotes the identifier as the caller wrote it, not the case-normalized
                // id.
                default:
                    return UnknownVariableError( UnidentifiedPeakGroupVariableResources.NAME_UI_PEAK_GROUP_CATEGORY, identifier );

            }
        }

        private ReportValue ComputeNumber()
        {
            // -1 marks "position unknown" and survives when the group is null or has no peak group
            // list as parent.
            int id = -1;

            if ( UnidentifiedPeakGroup != null )
            {
                var iPeakGroupList = UnidentifiedPeakGroupList;

                if ( iPeakGroupList != null )
                {
                    // The list is enumerated as IUnidentifiedPeakGroup items and the group's index
                    // is taken in the order defined by PeakIdentificationComparer, so the number
                    // follows that sort order rather than the list's storage order.
                    id = ReportUtilities.IndexWhenSortedOf( System.Linq.Enumerable.Cast<IUnidentifiedPeakGroup>( iPeakGroupList ), UnidentifiedPeakGroup,
                        PeakIdentificationComparer.Instance );
                }
            }
   
            // Reached with -1 when no parent list was found, or when the search returned -1
            // itself.
            if ( id == -1 )
            {
                return ReportUtilities.Error( UnidentifiedPeakGroupVariableResources.ERR_UI_PEAK_GROUP_NOT_PART_OF_PROCESSINGMETHOD );
            }

            // Converts the 0-based sorted index to a 1-based number, e.g. index 2 becomes number
            // 3.
            return new ReportValue( ( id + 1 ) );
        }
    }
}
