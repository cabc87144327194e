using System.Collections.Generic;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Named values (defines) that steer what a serialization writes or reads.
	/// </summary>
	public interface ICmSerializationConditions
	{
		/// <summary>Defines <paramref name="name"/> with <paramref name="value"/>, replacing an earlier value.</summary>
		void AddDefine(string name, object value);

		void RemoveDefine(string name);

		/// <summary>The value <paramref name="name"/> is defined with; null when it is not defined.</summary>
		object GetDefinedValue(string name);
	}

	internal sealed class CmSerializationConditions : ICmSerializationConditions
	{
		private readonly Dictionary<string, object> m_Defines = new Dictionary<string, object>();

		public void AddDefine(string name, object value)
		{
			m_Defines[name] = value;
		}

		public void RemoveDefine(string name)
		{
			m_Defines.Remove(name);
		}

		public object GetDefinedValue(string name)
		{
			object value;
			return name != null && m_Defines.TryGetValue(name, out value) ? value : null;
		}

		/// <summary>Whether a member condition ("Name" or "!Name") holds.</summary>
		internal bool Holds(string condition)
		{
			if (string.IsNullOrEmpty(condition))
				return true;
			if (condition[0] == '!')
				return GetDefinedValue(condition.Substring(1)) == null;
			return GetDefinedValue(condition) != null;
		}
	}
}
