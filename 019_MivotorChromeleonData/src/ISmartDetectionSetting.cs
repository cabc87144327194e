using Mivotor.Chromeleon.Common.DataTypes;
using System.ComponentModel;

namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// An element of the smart detection setting list.
	/// </summary>
	public interface ISmartDetectionSetting : IDetectionSettingBase, ISimpleItem, System.ICloneable
	{

		/// <summary>
		/// Gets or sets the name of the parameter to be set, for example, -no peak found- or void peak.
		/// </summary>
		/// <value>The name of the parameter to be set.</value>
		[Bindable(true)]
		SmartDetectionParameterName ParameterName { get; set; }

		/// <summary>
		/// Gets the effective parameter value which is the value that is obtained from the
		/// parameter value setting depending on the sample type setting and
		/// channel type setting or a fixed default value.
		/// </summary>
		/// <value>The value to be set.</value>
		IValue EffectiveParameterValue { get; }

		/// <summary>
		/// Gets the parent.
		/// </summary>
		/// <value>The parent.</value>
		[Browsable(false)]
		ISmartDetectionSettingList Parent { get; }
		/// <summary>
		/// True for a setting created as an initial default rather than added by the user.
		/// </summary>
		bool IsInitialDefaultSetting { get; }
	}
}
