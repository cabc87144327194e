#region Using Directives

using System;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common;
using Mivotor.Common.Serialization;

#endregion

namespace Mivotor.Chromeleon.RawData
{
	/// <remarks>
	/// On serialization of name-value pairs (CmNameValueItem): always use a name and
	/// a unit, even if these are empty strings (for the unit, SI "unspecified" units
	/// are also acceptable). Use shortNames where possible. The name and the unit need to
	/// be valid to get a deserializable xml.
	/// </remarks>
	[CmDataContract("MetadataItem")]
	public class MetadataItem : IMetadataItem, ICloneable, ICmExtensibleDataObject, IHashable
	{
		#region "Fields"

		private const int	DigitsMin = 0;
		private const int	DigitsMax = 255;

		[CmDataMemberAttribute("ShortName")]
		private string	m_ShortName;

		[CmDataMemberAttribute("Name")]
		private string	m_Name;

		[CmDataMemberAttribute("StringValue")]
		private string	m_StringValue;

		[CmDataMemberAttribute("NumericValue")]
		private double?	m_NumericValue;

		[CmDataMemberAttribute("Digits")]
		private int		m_Digits;

		[CmDataMemberAttribute("Unit")]
		private string	m_Unit;

		private CmExtensionDataObject	m_ExtensionData;

		#endregion

		#region "Constructors"

		/// <summary>
		/// Private constructor for CTOR.
		/// </summary>
		private MetadataItem()
		{
			// Only reached by deserialization, which fills the other fields from data; ShortName
			// starts as empty so hashing and equality never see null.
			m_ShortName = string.Empty;
		}

		public MetadataItem(string shortName)
		{
			if (shortName == null)
			{
				throw new ArgumentNullException("shortName");
			}
			// An empty short name is rejected as well as null, because items are keyed and hashed
			// by ShortName.
			if (shortName.Length == 0)
			{
				throw new ArgumentException(Properties.Resources.ErrorEmptyStringArgument, "shortName");
			}
			m_ShortName = shortName;
		}

		/// <summary>
		/// Constructor for a string item.
		/// </summary>
		/// <param name="shortName">The element's short name.</param>
		/// <param name="name">The element's name.</param>
		/// <param name="value">The value.</param>
		public MetadataItem(string shortName, string name, string value)
		{
			if (shortName == null)
			{
				throw new ArgumentNullException("shortName");
			}
			if (shortName.Length == 0)
			{
				throw new ArgumentException(Properties.Resources.ErrorEmptyStringArgument, "shortName");
			}

			m_ShortName = shortName;
			// Assigned through the properties so the string-versus-number rule in the setters
			// applies from the start.
			Name = name;
			StringValue = value;
		}

		/// <summary>
		/// Constructor intended for numeric values with default SI unit.
		/// </summary>
		/// <param name="shortName">The element's short name.</param>
		/// <param name="name">The element's name.</param>
		/// <param name="value">The value.</param>
		/// <param name="digits">The no. of digits which are significant (i.e. the precision). For example: 1.020 => digits = 4; 0.02 => digits = 1.</param>
		/// <param name="unit">The unit.</param>
		/// <remarks>The unit may be null in which case it's ignored and not stored.</remarks>
		public MetadataItem(string shortName, string name, double value, int digits, string unit)
		{
			// ShortName must not be null nor empty!
			if (shortName == null)
			{
				throw new ArgumentNullException("shortName");
			}
			if (shortName.Length == 0)
			{
				throw new ArgumentException(Properties.Resources.ErrorEmptyStringArgument, "shortName");
			}

			m_ShortName = shortName;
			Name = name;
			// Setting NumericValue clears StringValue, so an item holds at most one kind of value.
			NumericValue = value;
			// Throws ArgumentOutOfRangeException outside 0 to 255, so a bad precision fails at
			// construction.
			Digits = digits;
			Unit = unit;
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="sourceItem">The source item from which all values are taken.</param>
		/// <remarks>Note that ExtensionData is copied.</remarks>
		public MetadataItem(IMetadataItem sourceItem)
		{
			m_ShortName = sourceItem.ShortName;
			Name = sourceItem.Name;
			StringValue = sourceItem.StringValue;
			// A null NumericValue is skipped so the StringValue copied just before is not cleared.
			if (sourceItem.NumericValue != null)
			{
				NumericValue = sourceItem.NumericValue.Value;
			}
			Digits = sourceItem.Digits;
			Unit = sourceItem.Unit;
			// The source must also implement ICmExtensibleDataObject, or this cast throws. The
			// extension object is shared by reference, not deep-copied.
			ExtensionData = ((ICmExtensibleDataObject)sourceItem).ExtensionData;
		}

		/// <summary>
		/// Full version of the constructor.
		/// </summary>
		/// <param name="shortName">The element's short name.</param>
		/// <param name="name">The element's name.</param>
		/// <param name="value">The value.</param>
		/// <param name="unit">The unit.</param>
		public MetadataItem(string shortName, string name, string value, string unit)
		{
			// This overload does not check shortName, so a null here later makes GetHashCode
			// throw.
			m_ShortName = shortName;
			
			Name			= name;
			StringValue		= value;
			Unit			= unit;
		}
		
		#endregion
		
		#region "Properties"

		public string ShortName
		{
			get
			{
				return m_ShortName;
			}
		}

		public string Name
		{
			get
			{
				return m_Name;
			}
			set
			{
				m_Name = value;
			}
		}

		public string StringValue
		{
			get
			{
				return m_StringValue;
			}
			set
			{
				m_StringValue = value;

				// Assigning null leaves any numeric value and Digits untouched; only a non-null
				// string switches the item to a string value.
				if (m_StringValue != null)
				{
					m_NumericValue = null;
					// Digits only has meaning for numeric values, so it returns to 0 when a string
					// is stored.
					m_Digits = 0;
				}
			}
		}

		public double? NumericValue
		{
			get
			{
				return m_NumericValue;
			}
			set
			{
				m_NumericValue = value;

				// Assigning null leaves any StringValue in place, mirroring the StringValue
				// setter.
				if (m_NumericValue != null)
				{
					m_StringValue = null;
				}
			}
		}

		public int Digits
		{
			get
			{
				return m_Digits;
			}
			set
			{
				if (value < DigitsMin || value > DigitsMax)
				{
					string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.ErrorArgumentOutOfRangeFormat, value, "Digits", DigitsMin, DigitsMax);
					throw new ArgumentOutOfRangeException("value", message);
				}
				m_Digits = value;
			}
		}

		public string Unit
		{
			get
			{
				return m_Unit;
			}
			set
			{
				m_Unit = value;
			}
		}

		#endregion
		
		#region "Methods"

		public bool Equals(IMetadataItem otherItem)
		{
			// Compares every serialized field except ExtensionData; otherItem must not be null.
			return	m_ShortName == otherItem.ShortName &&
					m_Name == otherItem.Name &&
					m_StringValue == otherItem.StringValue && 
					m_NumericValue == otherItem.NumericValue &&
					m_Digits == otherItem.Digits &&
					m_Unit == otherItem.Unit;
		}

		public override bool Equals(object obj)
		{
			IMetadataItem otherItem = obj as IMetadataItem;
			return otherItem != null && Equals(otherItem);
		}

		#region ICloneable implementation

		public virtual object Clone()
		{
			MetadataItem item = new MetadataItem(this);	// Uses the copy-CTOR!
			return item;
		}

		#endregion

		#region ICmDataObject implementation

		public CmExtensionDataObject ExtensionData
		{
			get
			{
				return m_ExtensionData;
			}
			set
			{
				m_ExtensionData = value;
			}
		}

		#endregion

		#endregion

        #region IHashable Members

		/// <summary>
		/// Uses only the fields that Equals also compares, so equal items give equal codes. Name,
		/// Digits and Unit are left out, which only causes more collisions.
		/// </summary>
		public override int GetHashCode()
		{
			int code = m_ShortName.GetHashCode();
			if (m_StringValue != null)
			{
				code ^= m_StringValue.GetHashCode();
			}
			if (m_NumericValue.HasValue)
			{
				code ^= m_NumericValue.Value.GetHashCode();
			}
			return code;
		}

		/// <summary>
		/// Writes Name, ShortName, NumericValue, StringValue, Digits and Unit in a fixed order;
		/// changing the order or the set of fields changes every stored hash.
		/// </summary>
		public void AddToHash(IHashWriter writer)
        {
            writer.WriteString(Name);
			writer.WriteString(ShortName);
			writer.WriteDouble(NumericValue);
			writer.WriteString(StringValue);
			writer.WriteInt(Digits);
			writer.WriteString(Unit);
        }

        #endregion
    }
}
