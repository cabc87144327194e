/*
 * Holds an ordered list of CopiedItemKey entries that form a path down to a copied item. A longer
 * path is built by copying a base path's list and appending one key, so extending a path never
 * changes its base. IsBasePathOf tests for a prefix, Equals compares keys position by position,
 * and GetHashCode XORs the keys' hashes. Empty is one shared instance with no keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProtoBuf;
using Mivotor.Common.Serialization;
using CmDataMemberAttribute = Mivotor.Common.Serialization.CmDataMemberAttribute;
using CmDataContractAttribute = Mivotor.Common.Serialization.CmDataContractAttribute;

namespace Mivotor.Chromeleon.Data.Common
{
    [CmDataContract]
    [ProtoContract]
    [ProtoInclude( 1, typeof(CopiedItemKey) )]
    public class CopiedItemPath
    {
        /// <summary>
        /// Each key goes through CopiedItemKey's copy constructor instead of being shared. A null
        /// argument fails when other.Path is read.
        /// </summary>
        public CopiedItemPath( CopiedItemPath other )
        {
            Path = new List<CopiedItemKey>();
            foreach (var key in other.Path)
            {
                Path.Add(new CopiedItemKey(key));
            }
        }

        public CopiedItemPath( CopiedItemPath basePath, CopiedItemKey itemKey )
        {
            if( basePath == null )
            {
                throw new ArgumentNullException( "basePath" );
            }
            if( itemKey == null )
            {
                throw new ArgumentNullException( "itemKey" );
            }

            // A new list is made from the base's keys, so the base path stays as it was, though
            // the key objects themselves are shared.
            Path = new List<CopiedItemKey>( basePath.Path );
            Path.Add( itemKey );
        }

        public CopiedItemPath(CopiedItemPath basePath, Guid copiedId, ParentChildRelationType relation)
        {
            if (basePath == null)
            {
                throw new ArgumentNullException("basePath");
            }
            
            Path = new List<CopiedItemKey>(basePath.Path);
            // Same as the constructor above, except the appended key is built here from copiedId
            // and relation; copiedId is not checked.
            Path.Add(new CopiedItemKey(copiedId, relation));
        }

        private CopiedItemPath()
        {
            Path = new List<CopiedItemKey>();
        }

        [CmDataMember]
        [ProtoMember( 1 )]
        private IList<CopiedItemKey> Path { get; set; }

        /// <summary>
        /// Path is private and only constructors add to it, so this shared instance stays empty.
        /// </summary>
        private static readonly CopiedItemPath s_Empty = new CopiedItemPath();
        public static CopiedItemPath Empty { get { return s_Empty; } }

        /// <summary>
        /// True when each key of this path equals the key at the same position in otherPath. For
        /// example, [A,B] is a base of [A,B,C] and of itself, but [A,C] is not. An empty path is a
        /// base of any non-null path.
        /// </summary>
        public bool IsBasePathOf( CopiedItemPath otherPath )
        {
            if( otherPath == null )
            {
                return false;
            }
            
            if( Path == null && otherPath.Path == null )
            {
                return true;
            }

            if( Path.Count > otherPath.Path.Count )
            {
                return false;
            }

            for( var i = 0; i < Path.Count; ++i )
            {
                if( !Path[i].Equals( otherPath.Path[i] ) )
                {
                    return false;
                }
            }
            return true;
        }

        public CopiedItemKey[] ToArray()
        {
            // Returns a new array, so callers cannot change the path through it.
            return Path.ToArray();
        }

        public override bool Equals(object obj)
        {
            var other = obj as CopiedItemPath;
            if (other == null)
            {
                return false;
            }
            if (Path.Count != other.Path.Count)
            {
                return false;
            }

            for (var i = 0; i < Path.Count; ++i)
            {
                if (!Path[i].Equals(other.Path[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            var ret = 0;
            // XOR ignores order, so [A,B] and [B,A] hash alike even though they are not Equal. The
            // empty path hashes to 0.
            foreach (var item in Path)
            {
                ret ^= item.GetHashCode();
            }
            return ret;
        }

        /// <summary>
        /// Joins the keys' strings with ", "; an empty path gives an empty string.
        /// </summary>
        public override string ToString()
        {
            var ret = string.Empty;
            foreach (var item in Path)
            {
                if (ret.Length>0)
                {
                    ret += ", ";
                }
                ret += item.ToString();
            }
            return ret;
        }
    }
}
