/*
 * Lets callers read into a variable they already hold instead of an out parameter. Each wrapper
 * reads into a local through the source's out-based overload and hands that local to Keep. Keep
 * copies it over the caller's variable only when the source reports the value as present, so a
 * default set before the call survives an absent optional value. The boolean the source returned
 * is passed back unchanged.
 */
using System;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Reads into a variable passed by ref: the variable keeps its value when the stored value is missing.
	/// </summary>
	public static class CmSerializationSourceExtensions
	{
		public static bool ReadString(this ICmSerializationSource source, string name, ref string value, bool required = true)
		{
			string read;
			// The local is ignored when the source reports false. For example, with value = 5 and
			// an optional "Count" that is absent, the call returns false and value is still 5.
			return Keep(source.ReadString(name, out read, required), read, ref value);
		}

		public static bool ReadBoolean(this ICmSerializationSource source, string name, ref bool value, bool required = true)
		{
			bool read;
			return Keep(source.ReadBoolean(name, out read, required), read, ref value);
		}

		public static bool ReadInteger(this ICmSerializationSource source, string name, ref int value, bool required = true)
		{
			int read;
			return Keep(source.ReadInteger(name, out read, required), read, ref value);
		}

		public static bool ReadDouble(this ICmSerializationSource source, string name, ref double value, bool required = true)
		{
			double read;
			return Keep(source.ReadDouble(name, out read, required), read, ref value);
		}

		public static bool ReadGuid(this ICmSerializationSource source, string name, ref Guid value, bool required = true)
		{
			Guid read;
			return Keep(source.ReadGuid(name, out read, required), read, ref value);
		}

		public static bool ReadDateTimeOffset(this ICmSerializationSource source, string name, ref DateTimeOffset value, bool required = true)
		{
			DateTimeOffset read;
			return Keep(source.ReadDateTimeOffset(name, out read, required), read, ref value);
		}

		public static bool ReadUri(this ICmSerializationSource source, string name, ref Uri value, bool required = true)
		{
			Uri read;
			return Keep(source.ReadUri(name, out read, required), read, ref value);
		}

		/// <summary>
		/// Unlike the wrappers above, required has no default here, so callers must always state
		/// it.
		/// </summary>
		public static bool ReadXmlData(this ICmSerializationSource source, string name, ref string xmlData, bool required)
		{
			string read;
			return Keep(source.ReadXmlData(name, out read, required), read, ref xmlData);
		}

		/// <summary>
		/// obj is handed to the source as the object to read into. result is overwritten only when
		/// the named value is present.
		/// </summary>
		public static bool ReadObject<T>(this ICmSerializationSource source, string name, T obj, bool required, ref T result)
		{
			T read;
			return Keep(source.ReadObject(name, obj, required, out read), read, ref result);
		}

		/// <summary>
		/// This calls the source's overload without a required flag, so whether an absent value is
		/// allowed is decided by that overload.
		/// </summary>
		public static bool ReadObject<T>(this ICmSerializationSource source, string name, T obj, ref T result)
		{
			T read;
			return Keep(source.ReadObject(name, obj, out read), read, ref result);
		}

		/// <summary>
		/// Every wrapper funnels through here, so the rule "overwrite only when present" lives in
		/// one place. Its return value is always the present flag it was given.
		/// </summary>
		private static bool Keep<T>(bool present, T read, ref T value)
		{
			if (present)
				value = read;
			return present;
		}
	}
}
