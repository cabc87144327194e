using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// List of system suitability tests.
	/// </summary>
	[SuppressMessage("Microsoft.Naming", "CA1710:IdentifiersShouldHaveCorrectSuffix", Justification = "Naming is correct as the type implements IList")]
	public interface ISystemSuitabilityTestList : ISimpleItemList<ISystemSuitabilityTest>
	{
		/// <summary>
		/// field collection.
		/// </summary>
		[Browsable(false)]
		IFieldCollection FieldCollection { get; }

		/// <summary>
		/// Retrieves the list of sst or uncond sst.
		/// </summary>
		/// <param name="sst">sst flag</param>
		/// <param name="uncond">uncond flag</param>
		/// <returns></returns>
		IEnumerable<ISystemSuitabilityTest> FilteredTestList(bool sst, bool uncond);
	}
}
