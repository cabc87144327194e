/*
 * Gives display text for ProcedureType and ProcedureState values by choosing a string from
 * Resources.Enums in a switch.
 */
using Mivotor.Chromeleon.Data.Interfaces;
using Resources = Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
    public static class ProcedureExtensions
    {
        public static string ToLocalizedString(this ProcedureType parameter)
        {
            switch (parameter)
            {
                case ProcedureType.GC:
                    return Resources.Enums.GC;
                case ProcedureType.HPLC:
                    return Resources.Enums.HPLC;
                case ProcedureType.IC:
                    return Resources.Enums.IC;
                // None reads the shared Resources.Enums.None entry, the same one
                // SpectrumDerivative.None and AggregationMode.None use, so editing it changes all
                // three.
                case ProcedureType.None:
                    return Resources.Enums.None;
                // Unlisted ProcedureType values show their enum name, or their number when
                // undefined.
                default:
                    return parameter.ToString();
            }
        }

        public static string ToLocalizedString(this ProcedureState parameter)
        {
            switch (parameter)
            {
                case ProcedureState.ApprovedForUse:
                    return Resources.Enums.ApprovedForUse;
                case ProcedureState.InDevelopment:
                    return Resources.Enums.InDevelopment;
                case ProcedureState.ReadyForUse:
                    return Resources.Enums.ReadyForUse;
                case ProcedureState.Retired:
                    return Resources.Enums.Retired;
                // Unlike the ProcedureType overload, any unlisted or undefined state shows the
                // Unknown resource string instead of its enum name.
                default:
                    return Resources.Enums.Unknown;
            }
        }
    }
}
