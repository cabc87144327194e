using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Provides access to a collection of table field definitions.
    /// </summary>
    public interface IFieldCollection: IEnumerable<IField>, ICloneable
    {
        /// <summary>
        /// Updates this collection with the <paramref name="other"/> collection. 
        /// Existing custom field definitions are corrected, new custom field 
        /// definition are added.
        /// </summary>
        /// <param name="other">The collection that drives the update.</param>
        void UpdateTypeInformation(IFieldCollection other);

        /// <summary>
        /// Inserts a new field definition to the collection.
        /// </summary>
        /// <param name="field">The new field definition</param>
        void Add(IField field);

        /// <summary>
        /// Returns a value that indicates whether a field that matches the mapping name
        /// is contained in the collection.
        /// </summary>
        /// <param name="mappingName">The mapping name to look for.</param>
        /// <returns>True, if a field with the name was found. Otherwise false.</returns>
        bool Contains(string mappingName);

        /// <summary>
        /// Returns the field associated with the specified  mapping name.
        /// </summary>
        /// <param name="mappingName">The mapping name of the field to look for.</param>
        /// <returns>The field, if one matches the mapping name. Otherwise null.</returns>
        IField this[string mappingName] { get; }

        /// <summary>
        /// Returns the first field within the collection with the given short name.
        /// </summary>
        /// <param name="shortName">The short name.</param>
        /// <returns>The field, if one matches the short name. Otherwise null.</returns>
        IField GetByShortName(string shortName);

        /// <summary>
        /// Returns the first field within the collection with the given long name.
        /// </summary>
        /// <param name="longName">The long name.</param>
        /// <returns>The field, if one matches the long name. Otherwise null.</returns>
        IField GetByLongName(string longName);

        /// <summary>
        /// Takes all type information from the complementary collection that is not
        /// complete in the instance collection. Type information means all parameters of
        /// any type derived from <see cref="IType"/>. Missing fields are completed as well.
        /// </summary>
        /// <param name="other">The complementary collection.</param>
        /// <param name="clone">if set to <c>true</c> missing fields are cloned before being added, otherwise the may be referenced, i.e. are reused.</param>
        void AddComplementaryTypeInformation(IFieldCollection other, bool clone = true);

        /// <summary>
        /// Removes a field that matches the given mapping name.
        /// </summary>
        /// <param name="mappingName">Name of the mapping.</param>
        bool Remove(string mappingName);

        /// <summary>
        /// Returns the number of field definitions in the collection.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Occurs when the collection or any field in the collection is changed. That is
        /// when a field is added or removed or a field definition is changed.
        /// </summary>
        event EventHandler CollectionChanged;
    }
}
