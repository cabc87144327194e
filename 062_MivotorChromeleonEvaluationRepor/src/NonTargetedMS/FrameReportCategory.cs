/*
 * Describes the report variables available for a non-targeted MS frame through one shared category
 * instance. It registers thirteen variables, each with a name and header from resources, a decimal
 * value type, a quoted unit text, a number format pattern, no parameters and a help topic.
 * FrameReportObject returns this instance as its description. The string constants at the end are
 * the identifiers used both by the registration here and by the switch in
 * FrameReportObject.GetValue, so a variable resolves only when both sides name the same constant.
 */
using System;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Chromeleon.Help;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Brimerel.Chromeleon.SieveData;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.NonTargetedMS {
    public class FrameReportCategory : ReportCategory {
        /// <summary>
        /// Holds the single category built by NeutralInstance and stays null until that property is
        /// first read.
        /// </summary>
        private static IReportObjectDescription s_NeutralInstance;

        /// <summary>
        /// Private, so outside code reaches the category only through NeutralInstance. Every
        /// variable is registered as Decimal, even whole-number ones such as frame id, charge and
        /// pattern recognition size, which use the pattern "0" to show no decimals.
        /// </summary>
        private FrameReportCategory()
            : base( NonTargetedMSResources.Frame_CategoryName, HelpTopicId.RepVar_NonTargetedMS_Frame ) {
            AddVariableDescription( FrameId, NonTargetedMSResources.FrameId_Name, NonTargetedMSResources.FrameId_Header,
                ReportValue.ValueType.Decimal, "\"\"", "0", NoParameters, HelpTopicId.RepVar_NonTargetedMS_Frame_FrameId );
            AddVariableDescription( ComponentId, NonTargetedMSResources.ComponentId_Name, NonTargetedMSResources.ComponentId_Header,
                ReportValue.ValueType.Decimal, "\"\"", "0", NoParameters, HelpTopicId.RepVar_NonTargetedMS_Frame_ComponentId );
            // Mass, weighted mass and molecular weight all carry the unit text m/z. The mass
            // pattern has four decimals, while weighted mass and molecular weight have five.
            AddVariableDescription( MassId, NonTargetedMSResources.Mass_Name, NonTargetedMSResources.Mass_Header,
                ReportValue.ValueType.Decimal, "\"m/z\"", "0.0000", NoParameters, HelpTopicId.RepVar_NonTargetedMS_Frame_Mass );
            // Retention time is the only variable with the min unit and a two-decimal pattern.
            AddVariableDescription( RetentionTimeId, NonTargetedMSResources.RetentionTime_Name, NonTargetedMSResources.RetentionTime_Header,
                ReportValue.ValueType.Decimal, "\"min\"", "0.00", NoParameters, HelpTopicId.RepVar_NonTargetedMS_Frame_RetentionTime );
            AddVariableDescription( WeightedMassId, NonTargetedMSResources.WeightedMass_Name, NonTargetedMSResources.WeightedMass_Header,
                ReportValue.ValueType.Decimal, "\"m/z\"", "0.00000", NoParameters, HelpTopicId.RepVar_NonTargetedMS_Frame_WeightedMass );
            // Ratio and component score have no unit text and share a four-decimal pattern.
            AddVariableDescription( RatioId, NonTargetedMSResources.Ratio_Name, NonTargetedMSResources.Ratio_Header,
                ReportValue.ValueType.Decimal, "\"\"", "0.0000", NoParameters, HelpTopicId.RepVar_NonTargetedMS_Frame_Ratio );
            AddVariableDescription( ComponentScoreId, NonTargetedMSResources.ComponentScore_Name, NonTargetedMSResources.ComponentScore_Header,
                ReportValue.ValueType.Decimal, "\"\"", "0.0000", NoParameters, HelpTopicId.RepVar_NonTargetedMS_Frame_ComponentScore );
            AddVariableDescription( BaseComponentId, NonTargetedMSResources.BaseComponent_Name, NonTargetedMSResources.BaseComponent_Header,
                ReportValue.ValueType.Decimal, "\"\"", "0", NoParameters, HelpTopicId.RepVar_NonTargetedMS_Frame_BaseComponent );
            AddVariableDescription( PatternRecognitionElementId, NonTargetedMSResources.PRElement_Name, NonTargetedMSResources.PRElement_Header,
                ReportValue.ValueType.Decimal, "\"\"", "0", NoParameters, HelpTopicId.RepVar_NonTargetedMS_Frame_PatternRecognitionElement );
            AddVariableDescription( PatternRecognitionRootId, NonTargetedMSResources.PRRoot_Name, NonTargetedMSResources.PRRoot_Header,
                ReportValue.ValueType.Decimal, "\"\"", "0", NoParameters, HelpTopicId.RepVar_NonTargetedMS_Frame_PatternRecognitionRoot );
            AddVariableDescription( PatternRecognitionSizeId, NonTargetedMSResources.PRSize_Name, NonTargetedMSResources.PRSize_Header,
                ReportValue.ValueType.Decimal, "\"\"", "0", NoParameters, HelpTopicId.RepVar_NonTargetedMS_Frame_PatternRecognitionSize );
            AddVariableDescription( ChargeId, NonTargetedMSResources.Charge_Name, NonTargetedMSResources.Charge_Header,
                ReportValue.ValueType.Decimal, "\"\"", "0", NoParameters, HelpTopicId.RepVar_NonTargetedMS_Frame_Charge );
            AddVariableDescription( MolecularWeightId, NonTargetedMSResources.MolecularWeight_Name, NonTargetedMSResources.MolecularWeight_Header,
                ReportValue.ValueType.Decimal, "\"m/z\"", "0.00000", NoParameters, HelpTopicId.RepVar_NonTargetedMS_Frame_MolecularWeight );
        }

        /// <summary>
        /// Builds the category on the first read and returns the same object afterwards, so every
        /// frame report object shares one description and the constructor's registrations run only
        /// once.
        /// </summary>
        public static IReportObjectDescription NeutralInstance {
            get {
                if ( s_NeutralInstance == null ) {
                    s_NeutralInstance = new FrameReportCategory();
                }
                return s_NeutralInstance;
            }
        }

        /// <summary>
        /// These are the identifiers of the frame variables, and FrameReportObject.GetValue
        /// switches on these same constants. A new variable therefore needs a constant here, a
        /// registration in the constructor and a matching case in that switch.
        /// </summary>
        public const string FrameId = "frameId";
        public const string ComponentId = "componentId";
        public const string MassId = "mass";
        public const string RetentionTimeId = "retentionTime";
        public const string WeightedMassId = "weightedMass";
        public const string RatioId = "ratio";
        public const string ComponentScoreId = "componentScore";
        public const string BaseComponentId = "baseComponent";
        public const string PatternRecognitionElementId = "prElement";
        public const string PatternRecognitionRootId = "prRoot";
        public const string PatternRecognitionSizeId = "prSize";
        public const string ChargeId = "charge";
        public const string MolecularWeightId = "molecularWeight";
    }
}
