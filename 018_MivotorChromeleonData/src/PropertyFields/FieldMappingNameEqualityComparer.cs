/*
 * Treats two fields as equal when their MappingName strings match ordinally, and hashes that same
 * name.
 */
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Data.PropertyFields
{
	internal class FieldMappingNameEqualityComparer : IEqualityComparer<IField>
	{
		public bool Equals(IField x, IField y)
		{
			return string.Equals(x.MappingName, y.MappingName);
		}

		public int GetHashCode(IField obj)
		{
			return obj.MappingName.GetHashCode();
		}
	}
}
