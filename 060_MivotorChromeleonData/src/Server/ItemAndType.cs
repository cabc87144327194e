/*
 * Pairs an item id with its item type as a value whose equality and hash both depend on the two
 * fields together.
 */
using System;
using Mivotor.Chromeleon.Data.Common;

namespace Mivotor.Chromeleon.Data.Server
{
    public struct ItemAndType
    {
        /// <summary>
        /// Chaining to this() zeroes the struct so the auto-property setters may be called in the
        /// constructor.
        /// </summary>
        public ItemAndType(Guid id, ItemTypeId type) : this()
        {
            Id = id;
            Type = type;
        }

        public Guid Id { get; private set; }

        public ItemTypeId Type { get; private set; }

        public override bool Equals(object obj)
        {
            if (!(obj is ItemAndType)) return false;
            var other = (ItemAndType)obj;
            return this.Id == other.Id && this.Type == other.Type;
        }

        public override int GetHashCode()
        {
            return this.Id.GetHashCode() ^ Type.GetHashCode();
        }
    }
}
