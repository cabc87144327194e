using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Serializable, cloneable item keyed by UniqueID; Name is a StringValue and need not be
    /// unique.
    /// </summary>
    public interface IIRCItem : ICmSerializable, ICloneable
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        StringValue Name { get; }

        /// <summary>
        /// Gets the unique internal ID.
        /// </summary>
        Guid UniqueID { get; }
    }
}
