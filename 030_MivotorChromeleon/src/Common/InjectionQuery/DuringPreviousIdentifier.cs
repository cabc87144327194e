/*
 * Lists the time units for a previous-period window, with zero reserved for an unknown value and
 * Days through Years labeled from resource strings.
 */
using System.ComponentModel;
using Mivotor.Common.Utilities;
using Resources = Mivotor.Chromeleon.Common.InjectionQuery.Properties.Resources;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public enum DuringPreviousIdentifier
    {
        [Browsable(false)]
        UnknownEnumValue = 0,
        [Browsable(false)]
        None,

        [ResourceDescription("DuringPreviousDaysText", typeof(Resources))] Days,
        [ResourceDescription("DuringPreviousWeeksText", typeof(Resources))] Weeks,
        [ResourceDescription("DuringPreviousMonthsText", typeof(Resources))] Months,
        [ResourceDescription("DuringPreviousYearsText", typeof(Resources))] Years
    }
}
