using System;

namespace Mivotor.Common.Globalization
{
    /// <summary>
    /// The place of a property among the properties of its type where they are listed (a property
    /// grid, the columns of a list): lower orders come first.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class PropertyOrderAttribute : Attribute
    {
        public PropertyOrderAttribute(int order)
        {
            Order = order;
        }

        public int Order { get; }
    }
}
