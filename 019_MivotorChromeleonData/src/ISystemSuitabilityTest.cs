using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// A system suitability test.
	/// </summary>
	public interface ISystemSuitabilityTest : ISupportUpdate<ISystemSuitabilityTest>, ISimpleItem, ICmSerializable
	{
		/// <summary>
		/// Test name.
		/// </summary>
		StringValue Name { get; set; }

		/// <summary>
		/// unique identifier.
		/// </summary>
		System.Guid UniqueID { get; }

		/// <summary>
		/// Passed/not passed state.
		/// </summary>
		IncomputableInterpretation IncomputableInterpretation { get; set; }

		/// <summary>
		/// Injection specification.
		/// </summary>
		IInjectionSpecification InjectionSpecification { get; }

		/// <summary>
		/// Channel specification.
		/// </summary>
		IChannelSpecification ChannelSpecification { get; }

		/// <summary>
		/// Peak evaluation method.
		/// </summary>
		IPeakSpecification PeakSpecification { get; }

		/// <summary>
		/// Test condition.
		/// </summary>
		ITestCondition Condition { get; }

		/// <summary>
		/// Is the test unconditional?
		/// </summary>
		bool IsUnconditional { get; set; }
	}
}
