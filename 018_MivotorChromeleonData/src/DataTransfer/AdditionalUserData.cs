using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
	/// <summary>
	/// Holds the reviewer details kept with a user id. Only UserData identities fill the fields;
	/// any other identity leaves them null.
	/// </summary>
	[CmDataContract]
	public class AdditionalUserData : ICmExtensibleDataObject
	{
		public AdditionalUserData()
		{
		}

		public AdditionalUserData(IIdentity user)
		{
			var ud = user as UserData;
			if (ud != null)
			{
				FullName = ud.FullName;
				JobTitle = ud.JobTitle;
				EmailAddress = ud.EmailAddress;
			}
		}

		/// <summary>
		/// Gets or sets the Full name.
		/// </summary>
		/// <value>The Full name.</value>
		[CmDataMember]
		public string FullName { get; set; }

		/// <summary>
		/// Gets or sets the JobTitle.
		/// </summary>
		/// <value>The JobTitle.</value>
		[CmDataMember]
		public string JobTitle { get; set; }

		/// <summary>
		/// Gets or sets the Email address.
		/// </summary>
		/// <value>The Email address.</value>
		[CmDataMember]
		public string EmailAddress { get; set; }


		#region Implementation of ICmExtensibleDataObject

		/// <summary>
		/// Provides the ability to round-trip future data set in an older version of the object.
		/// </summary>
		CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

		#endregion
	}
}
