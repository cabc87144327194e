using System.ComponentModel;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Gets or sets definition to use some injections only
	/// </summary>
	[TypeConverter(typeof(EnumDescriptionConverter))]
	public enum InjectionSpecificationMode
	{
		/// <summary>
		/// Sets All injections mode that means entire injection interest
		/// </summary>
		[ResourceDescription("AllInjections", typeof(Enums))]
		AllInjections = 0,
		/// <summary>
		/// Select Injection Types mode that mean some injections
		/// </summary>
		[ResourceDescription("ByInjectionType", typeof(Enums))]
		ByInjectionType = 1,
		/// <summary>
		/// Select Some Injections By Injection Property mode that means some injections
		/// </summary>
		[ResourceDescription("ByProperty", typeof(Enums))]
		ByProperty = 2,
		/// <summary>
		/// Select Some Injections using custom condition mode that means some injections
		/// </summary>
		[ResourceDescription("ByCustomCondition", typeof(Enums))]
		ByCustomCondition = 3,
		/// <summary>
		/// Invalid value.
		/// </summary>
		UnknownEnumValue = 4,

		// Names the processing method objects use; where an existing value means the same, the name stands for it.
		SampleType = AllInjections,
		SampleTypeAndScript = ByInjectionType,
		InjectionType = ByInjectionType,
		PropertyCondition = ByProperty,
		PropertyDependent = ByProperty,
		ScriptCustom = ByCustomCondition,
		CustomConditional = ByCustomCondition
	}
} // Mivotor.Chromeleon.Data
