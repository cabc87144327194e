/*
 * Defines the comparison operators a query rule can use. Each selectable member carries a
 * ResourceDescription naming a key in the InjectionQuery Resources class, so its display text
 * comes from resources, not from the member name. Browsable(false) hides the first two members
 * from property-grid style editors.
 */
using System.ComponentModel;
using Resources = Mivotor.Chromeleon.Common.InjectionQuery.Properties.Resources;
using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    public enum ComparisonOperator
    {
        /// <summary>
        /// UnknownEnumValue is pinned to zero, so an uninitialized ComparisonOperator field reads
        /// as unknown rather than as a real operator.
        /// </summary>
        [Browsable(false)]
        UnknownEnumValue = 0,
        [Browsable(false)]
        None,

        /// <summary>
        /// Values count on from None, so Equal is 2 and NotEqual is 3. Inserting a member anywhere
        /// above would shift the number of every later member.
        /// </summary>
        [ResourceDescription("EqualText", typeof(Resources))] Equal,
        [ResourceDescription("NotEqualText", typeof(Resources))] NotEqual,
        [ResourceDescription("LessEqualText", typeof(Resources))] LessEqual,
        [ResourceDescription("LessText", typeof(Resources))] Less,
        [ResourceDescription("GreaterEqualText", typeof(Resources))] GreaterEqual,
        [ResourceDescription("GreaterText", typeof(Resources))] Greater,
        [ResourceDescription("ContainsText", typeof(Resources))] Contains,
        [ResourceDescription("NotContainText", typeof(Resources))] NotContain,
        [ResourceDescription("StartsWithText", typeof(Resources))] StartsWith,
        [ResourceDescription("NotStartWithText", typeof(Resources))] NotStartWith,
        [ResourceDescription("EndsWithText", typeof(Resources))] EndsWith,
        [ResourceDescription("NotEndWithText", typeof(Resources))] NotEndWith,
        [ResourceDescription("LikeText", typeof(Resources))] Like,
        [ResourceDescription("NotLikeText", typeof(Resources))] NotLike,
        [ResourceDescription("BetweenText", typeof(Resources))] Between,
        [ResourceDescription("NotBetweenText", typeof(Resources))] NotBetween,
        [ResourceDescription("EmptyText", typeof(Resources))] Empty,
        [ResourceDescription("NotEmptyText", typeof(Resources))] NotEmpty,
        /// <summary>
        /// This pair relates by name to the DuringPrevious unit and DuringPreviousInterval count on
        /// IQueryValueCollection.
        /// </summary>
        [ResourceDescription("DuringPreviousText", typeof(Resources))] DuringPrevious,
        [ResourceDescription("NotDuringPreviousText", typeof(Resources))] NotDuringPrevious,
        [ResourceDescription("AnyText", typeof(Resources))] Any,
        [ResourceDescription("NotAnyText", typeof(Resources))] NotAny
    }
}
