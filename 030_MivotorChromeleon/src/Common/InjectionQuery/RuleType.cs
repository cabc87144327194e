/*
 * Lists the kinds of query rule. Sequence and Injection are the only members with resource labels
 * that stay browsable.
 */
using System.ComponentModel;
using Resources = Mivotor.Chromeleon.Common.InjectionQuery.Properties.Resources;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public enum RuleType
    {
        [Browsable(false)]
        UnknownEnumValue = 0,
        [Browsable(false)]
        None,

        [ResourceDescription("SequenceText", typeof(Resources))] Sequence,
        [ResourceDescription("InjectionText", typeof(Resources))] Injection,
        /// <summary>
        /// Result, Component, SpectraMatch and Frame are hidden from browsable lists, so property
        /// editors do not offer them.
        /// </summary>
        [Browsable(false)]
        Result,
        [Browsable(false)]
        Component,
        [Browsable(false)]
        SpectraMatch,
        [Browsable(false)]
        Frame,
    }
}
