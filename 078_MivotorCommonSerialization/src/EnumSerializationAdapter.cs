using System;
using System.Linq;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Stores an enum value by its name rather than its number, so stored data keeps its meaning when the
	/// enum is renumbered. A stored name the enum does not know (data of a newer version) is kept in
	/// <see cref="NameOfUnknownValue"/> and written back unchanged.
	/// </summary>
	[global::ProtoBuf.ProtoContract]
	public class EnumSerializationAdapter<TEnum> : ICmSerializable, ICloneable
	{
		private const string ValueId = "Value";

		private TEnum m_Value;

		public EnumSerializationAdapter()
		{
		}

		public EnumSerializationAdapter(TEnum value)
		{
			m_Value = value;
		}

		/// <summary>Creates the adapter from a stored name; an unknown name goes to <see cref="NameOfUnknownValue"/>.</summary>
		public EnumSerializationAdapter(string valueName)
		{
			SetValueName(valueName);
		}

		public TEnum Value
		{
			get { return m_Value; }
			set
			{
				m_Value = value;
				NameOfUnknownValue = null;
			}
		}

		/// <summary>The stored name that is no value of <typeparamref name="TEnum"/>; null when the value is known.</summary>
		public string NameOfUnknownValue { get; set; }

		/// <summary>The name stored: <see cref="NameOfUnknownValue"/> when set, else the name of <see cref="Value"/>.</summary>
		public string ValueName
		{
			get { return NameOfUnknownValue ?? Convert.ToString(m_Value); }
		}

		public static EnumSerializationAdapter<TEnum> CreateCopy(EnumSerializationAdapter<TEnum> other)
		{
			return other == null ? null : (EnumSerializationAdapter<TEnum>)other.Clone();
		}

		public object Clone()
		{
			return MemberwiseClone();
		}

		public override string ToString()
		{
			return ValueName;
		}

		/// <summary>The name in binary (protocol buffers) form: stored by name as in XML.</summary>
		[global::ProtoBuf.ProtoMember(1)]
		private string StoredValueName
		{
			get { return ValueName; }
			set { SetValueName(value); }
		}

		public void ReadFrom(ICmSerializationSource source)
		{
			string valueName;
			source.ReadString(ValueId, out valueName, true);
			SetValueName(valueName);
		}

		public void WriteTo(ICmSerializationTarget target)
		{
			target.WriteString(ValueId, ValueName);
		}

		private void SetValueName(string valueName)
		{
			m_Value = default(TEnum);
			NameOfUnknownValue = null;
			if (valueName == null)
				return;
			var type = typeof(TEnum);
			if (valueName.Split(',').All(part => Enum.IsDefined(type, part.Trim())))
				m_Value = (TEnum)Enum.Parse(type, valueName);
			else
				NameOfUnknownValue = valueName;
		}
	}
}
