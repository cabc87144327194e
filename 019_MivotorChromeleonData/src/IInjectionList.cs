using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Represents a collection of injections (irrespective of the actual sequence they are owned by).
    /// </summary>
    /// <remarks>
    /// The list is able to fetch all injections of a Chromeleon data vault. Use this collection when viewing all
    /// injections at once should be possible.
    /// </remarks>
    [SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification="Naming is correct as the type implements IList")]
    public interface IInjectionList : IItemList<IInjection>
    {
        /// <summary>
        /// Gets the data vault's shared list of fields.
        /// Usually used to access the type information of field parameters (e.g. <see cref="IType.Type"/>).
        /// </summary>
        IFieldCollection Fields { get; }

        /// <summary>
        /// Gets the injection custom field collection.
        /// </summary>
        ICustomFieldCollection CustomFields { get; }
    }
}
