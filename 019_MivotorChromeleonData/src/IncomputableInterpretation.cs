using System.ComponentModel;
using Mivotor.Common.Utilities;
using Mivotor.Chromeleon.Data.Interfaces.Resources;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// Used if there is no test value computable for a test.
	/// </summary>
	[TypeConverter(typeof(EnumDescriptionConverter))]
	public enum IncomputableInterpretation
	{
		/// <summary>
		/// The passed.
		/// </summary>
		[ResourceDescription("Passed", typeof(Enums))]
		Passed = 1,

		/// <summary>
		/// The failed.
		/// </summary>
		[ResourceDescription("Failed", typeof(Enums))]
		Failed = 0,

		/// <summary>
		/// Unknown incomputable interpretation
		/// </summary>
		UnknownEnumValue = 2,

		// Names the processing method objects use; where an existing value means the same, the name stands for it.
		Pass = Passed,
		Fail = Failed,

		// A result that cannot be computed is replaced by a value found otherwise (the name the system suitability tests start with).
		Imputation = 3
	};
}
