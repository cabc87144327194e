/*
 * Defines And and Or for joining rules; zero and None stay hidden from browsable lists, and both
 * operators are labeled from resources.
 */
using System.ComponentModel;
using Resources = Mivotor.Chromeleon.Common.InjectionQuery.Properties.Resources;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public enum LogicalOperator
    {
        [Browsable(false)]
        UnknownEnumValue = 0,
        [Browsable(false)]
        None,

        [ResourceDescription("AndText", typeof(Resources))] And,
        [ResourceDescription("OrText", typeof(Resources))] Or
    }
}
