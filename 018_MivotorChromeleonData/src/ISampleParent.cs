
namespace Mivotor.Chromeleon.Data
{
	/// <summary>
	/// This interface is used for customized annotation query.
	/// </summary>
	internal interface ISampleParent
	{
		/// <summary>
		/// Exposes sample fields and custom fields so that annotation queries can reach them
		/// through the parent.
		/// </summary>
		IFieldCollection SampleFields { get; }
		ICustomFieldCollection SampleCustomFields { get; }
	}

}
