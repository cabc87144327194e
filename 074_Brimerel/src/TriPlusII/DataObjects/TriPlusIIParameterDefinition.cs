/*
 * Describes one method parameter: its name, current, default, minimum and maximum values, display
 * text, unit, and the options or modules it can take. It is marked for both XmlSerializer and
 * DataContract serialization, and Clone delegates to GenericUtilities.Clone.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Brimerel.TriPlusII.Utilities;
using Brimerel.TriPlusII.Definitions;

namespace Brimerel.TriPlusII.DataObjects
{
	[Serializable]
	[DataContract]
	[XmlRoot("TriPlusIIParameterDefinition")]
	public class TriPlusIIParameterDefinition : ValueObjectBase, ICloneable
	{
		#region Public Properties
		[DataMember]
		public string Name;

		/// <summary>
		/// Value and the three bound fields are typed object, so XmlSerializer writes them with an
		/// xsi:type attribute and can only handle types it knows.
		/// </summary>
		[DataMember]
		public object Value;

		[DataMember]
		public object DefaultValue;

		[DataMember]
		public object MinValue;

		[DataMember]
		public object MaxValue;

		[DataMember]
		public string DisplayName = "";

		[DataMember]
		public string Description = "";

		[DataMember]
		public string ValueType;

		[DataMember]
		public string UnitSymbol = "";

		[DataMember]
		public bool IsReferenceType;

		[XmlArrayItem("Module", typeof(Module))]
		[DataMember]
		public List<Module> Modules = new List<Module>();

		[DataMember]
		[XmlArrayItem("Option", typeof(string))]
		public List<string> Options = new List<string>();

		/// <summary>
		/// Options and OptionValues are separate lists; nothing here keeps their counts equal.
		/// </summary>
		[XmlArrayItem("OptionValue", typeof(string))]
		[DataMember]
		public List<string> OptionValues = new List<string>();

		/// <summary>
		/// XmlIgnore leaves the map out of XML, so after Deserialize it is a new empty dictionary
		/// and must be rebuilt from Modules if needed; it still takes part in data contract
		/// serialization.
		/// </summary>
		[DataMember]
		[XmlIgnore]
		public IDictionary<string, Module> ModuleIDMap = new Dictionary<string, Module>();
		#endregion Public Properties

		#region ICloneable Members
		public object Clone()
		{
			return GenericUtilities.Clone(this);
		}
		#endregion ICloneable Members
	}
}
