using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Data.DataTransfer
{
	/// <summary>
	/// This class encapsulates the additional user information that can be stored with the
	/// review/approval/creation user ids.
	/// </summary>
	[CmDataContract]
	public class AdditionalUsersData : ICmExtensibleDataObject
	{
		public AdditionalUsersData()
		{
		}

		/// <summary>
		/// Gets the additional user data for the user denoted by the specified state.
		/// </summary>
		public AdditionalUserData GetUserData(SignatureStates state)
		{
		    switch (state)
			{
				case SignatureStates.Submitted:
					return SubmitUserData;

				case SignatureStates.Reviewed:
					return ReviewUserData;

				case SignatureStates.Approved:
					return ApproveUserData;
			}
			return null;
		}

		/// <summary>
		/// Sets the additional user data for the user denoted by the specified state.
		/// </summary>
		public void SetUserData(SignatureStates state, AdditionalUserData userData)
		{
		    switch (state)
			{
		        case SignatureStates.Submitted:
		            SubmitUserData = userData;
		            break;
		        case SignatureStates.Reviewed:
		            ReviewUserData = userData;
		            break;
		        case SignatureStates.Approved:
		            ApproveUserData = userData;
		            break;
			}
		}

	    /// <summary>
		/// The name of the submit step is not well chosen.
		/// In fact it denotes the user that created the result.
		/// </summary>
		[CmDataMember]
		private AdditionalUserData SubmitUserData { get; set; }

		/// <summary>
		/// Gets or sets the user who reviewed the result
		/// </summary>
		[CmDataMember]
		private AdditionalUserData ReviewUserData { get; set; }

		/// <summary>
		/// Gets or sets the user id who aprroved the result.
		/// </summary>
		[CmDataMember]
		private AdditionalUserData ApproveUserData { get; set; }

		#region Implementation of ICmExtensibleDataObject

		/// <summary>
		/// Provides the ability to round-trip future data set in an older version of the object.
		/// </summary>
		CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }

		#endregion
	}
}
