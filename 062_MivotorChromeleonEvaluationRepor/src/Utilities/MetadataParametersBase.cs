/*
 * Holds the Name parameter shared by metadata variables, at position 0 with an empty default.
 */
using System;
using Mivotor.Chromeleon.Evaluation.ReportCategories.AutoDialog;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities
{
    public class MetadataParametersBase : ParameterContainer
    {
        [Parameter(0, Default = "")]
        public string Name { get; set; }

        public MetadataParametersBase()
        {
            // Starting as an empty string matches the declared Default, so a new container never
            // holds null here.
            Name = String.Empty;
        }
    }
}
