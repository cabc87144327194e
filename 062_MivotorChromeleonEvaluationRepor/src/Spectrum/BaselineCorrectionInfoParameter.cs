using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using System.ComponentModel;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum
{
    /// <summary>
    /// Provides the parameter for the baseline correction info.
    /// </summary>
    [Mivotor.Common.Globalization.GlobalizedType( BaseName = "Mivotor.Chromeleon.Evaluation.ReportCategories.Spectrum.SpectrumVariableResources" )]
    internal class BaselineCorrectionInfoParameter : ParameterContainer
    {
        /// <summary>
        /// Specifies which bunch to use
        /// </summary>
        [TypeConverter( typeof( ChoiceConverter ) )]
        public enum BunchSide
        {
            /// <summary>
            /// Use left bunch
            /// </summary>
            [Choice( "left", "CHOICE_BUNCH_SIDE_LEFT", typeof( SpectrumVariableResources ) )]
            Left,

            /// <summary>
            /// Use right bunch
            /// </summary>
            [Choice( "right", "CHOICE_BUNCH_SIDE_RIGHT", typeof( SpectrumVariableResources ) )]
            Right
        }

        /// <summary>
        /// The <see cref="BunchSide"/> parameter.
        /// </summary>
        [Mivotor.Common.Globalization.GlobalizedProperty( DisplayNameId = "PARAMETER_BUNCH_SIDE_DISPLAY_NAME" )]
        [Parameter( 0 )]
        public BunchSide Side { get; set; }
    }
}
