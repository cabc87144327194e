namespace Mivotor.Chromeleon.Common.UserManagement.Commands
{
    using Mivotor.Chromeleon.Common.UserManagement.Data;
    using Mivotor.Common.Serialization;
    using ProtoBuf;

    /// <summary>
	/// The <see cref="ManageUserProfilesResult"/> provides details for read or write requests of
	/// platform level persistence data.
	/// 
	/// This data is accessible by any user of the same operating system (Windows user).
	/// Therefore there is no security implication of accessing this data.
	/// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    [CmDataContract]
    public class ManageUserProfilesResult : CmUserResultBase
    {
        #region ● constructor

        /// <summary>
		/// Constructs <see cref="ManageUserProfilesResult"/> 
		/// </summary>
        public ManageUserProfilesResult()
        { }

        #endregion
    }
}
