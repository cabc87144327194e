/*
 * Maps each SampleCategory to display text from Resources.Enums, and falls back to the enum name
 * for values with no case.
 */
using Mivotor.Chromeleon.Data.Interfaces;
using Resources = Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    public static class ProcedureSampleExtensions
    {
        public static string ToLocalizedString(this SampleCategory parameter)
        {
            switch (parameter)
            {
                case SampleCategory.SequenceHeader:
                    return Resources.Enums.SequenceHeader;
                case SampleCategory.SampleBlock:
                    return Resources.Enums.SampleBlock;
                case SampleCategory.Bracket:
                    return Resources.Enums.Bracket;
                case SampleCategory.AlternatingBracket:
                    return Resources.Enums.AlternatingBracket;
                case SampleCategory.SequenceFooter:
                    return Resources.Enums.SequenceFooter;
                // None is the one case not read from Resources: it returns the fixed text "None"
                // whatever the resource strings hold, while None members of other enums use
                // Resources.Enums.None.
                case SampleCategory.None:
                    return "None";
                default:
                    return parameter.ToString();
            }
        }
    }
}
