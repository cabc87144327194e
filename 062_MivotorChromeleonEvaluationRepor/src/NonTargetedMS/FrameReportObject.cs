/*
 * Exposes one Frame to the report formula engine. Description points at the shared
 * FrameReportCategory, and GetValue maps each identifier registered there to the matching Frame
 * property, wrapped in a ReportValue. The frame is supplied at construction, and this class never
 * reassigns it.
 */
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.Chromeleon.SieveData;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS {
    public class FrameReportObject : ReportObjectBase {
        private Frame Frame { get; set; }

        public FrameReportObject( Frame frame ) {
            Frame = frame;
        }

        /// <summary>
        /// Every instance returns the same shared category, so FrameReportCategory's constructor
        /// fixes which variables a frame offers.
        /// </summary>
        public override IReportObjectDescription Description {
            get {
                return FrameReportCategory.NeutralInstance;
            }
        }

        /// <summary>
        /// The null frame is checked before the identifier. With no frame, every identifier, known
        /// or not, yields the NoFrameError value instead of a property read.
        /// </summary>
        public override ReportValue GetValue( string identifier, IReportVariableArguments arguments ) {
            if ( Frame == null ) {
                return ReportUtilities.Error( NonTargetedMSResources.NoFrameError );
            }
            switch ( identifier ) {
                case FrameReportCategory.FrameId:
                    return new ReportValue( Frame.FrameId );

                case FrameReportCategory.ComponentId:
                    return new ReportValue( Frame.ComponentId );

                case FrameReportCategory.MassId:
                    return new ReportValue( Frame.Mass );

                case FrameReportCategory.RetentionTimeId:
                    return new ReportValue( Frame.RetentionTime );

                case FrameReportCategory.WeightedMassId:
                    return new ReportValue( Frame.WeightedMass );

                case FrameReportCategory.RatioId:
                    return new ReportValue( Frame.Ratio );

                case FrameReportCategory.ComponentScoreId:
                    return new ReportValue( Frame.ComponentScore );

                case FrameReportCategory.BaseComponentId:
                    return new ReportValue( Frame.BaseComponent );

                case FrameReportCategory.PatternRecognitionElementId:
                    return new ReportValue( Frame.PatternRecognitionElement );

                case FrameReportCategory.PatternRecognitionRootId:
                    return new ReportValue( Frame.PatternRecognitionRoot );

                case FrameReportCategory.PatternRecognitionSizeId:
                    return new ReportValue( Frame.PatternRecognitionSize );

                case FrameReportCategory.ChargeId:
                    return new ReportValue( Frame.Charge );

                case FrameReportCategory.MolecularWeightId:
                    return new ReportValue( Frame.MolecularWeight );

                // An identifier outside the thirteen constants is returned as a ReportValue
                // carrying an UnknownReportVariableException rather than thrown, so the caller
                // receives an error value.
                default:
                    return new ReportValue( new UnknownReportVariableException( identifier ) );
            }
        }
    }
}
