using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Common.Serialization;
using log4net;
using System;
using IIdentity = Mivotor.Chromeleon.Common.UserManagement.Data.IIdentity;

namespace Mivotor.Chromeleon.Evaluation.Chromatogram
{
    /// <summary>
    /// Contains information about user and time a certain change (e.g. component assignment) was done
    /// Note: Because of the attributes of this class (serializable) one must be very careful with changing
    /// this class. If you change this class, you might want to change the .sm.xml file as well. Do not assume
    /// this class ever gets updated - it is serialized in the results file...
    /// </summary>
    [CmDataContract()]
    internal class ManipulationInfo : ICmSerializable, ICmExtensibleDataObject
    {
        /// <summary>
        /// These element names are the keys in the stored results file; renaming them breaks
        /// reading existing files.
        /// </summary>
        private readonly string UserNameId = "UserName";

        private readonly string UserGuidId = "UserGuid";

        private readonly string DateTimeId = "DateTime";

        private IIdentity m_Operator;

        private static readonly ILog Log = LogManager.GetLogger(typeof(ManipulationInfo));

        public ManipulationInfo()
            : this(null, null)
        {
        }

        internal ManipulationInfo(DateTimeOffset? dateTime, IIdentity user)
        {
            DateTime = dateTime;

            if (user == null)
            {
                // With no user the guid is Empty, so Operator never attempts a lookup and builds a
                // user from the null name.
                Name = null;
                Guid = System.Guid.Empty;
            }
            else
            {
                m_Operator = user;
                Name = user.Name;
                Guid = user.Id;
            }
        }

        public ManipulationInfo(DateTimeOffset? dateTime, string name, Guid guid)
        {
            DateTime = dateTime;
            Name = name;
            Guid = guid;
        }

        internal Guid Guid { get; private set; }

        internal string Name { get; private set; }

        public DateTimeOffset? DateTime { get; private set; }

        /// <summary>
        /// Returns the user from which the operation was created.
        /// </summary>
        /// <remarks>
        /// Note, that the returned user object does not represent an user in the current management context.
        /// As soon as persistence is agnostic about managemenet, the usage of this property will become meaningless.
        /// </remarks>
        public IIdentity Operator
        {
            get
            {
                // If there is no logged on user, try to read the user data by the user guid
                if (m_Operator == null)
                {
                    // A user is looked up only in user mode and only for a non-empty guid; a
                    // failed lookup is logged and falls back to the stored name and guid.
                    if (LogonData.IsUserModeEnabled && !Guid.Equals(Guid.Empty))
                    {
                        try
                        {
                            m_Operator = new UserData(LogonData.GetFullUserData(Guid));
                            // The stored name is overwritten with the current one from user
                            // management, and this changes what WriteTo persists.
                            Name = m_Operator.Name;
                        }
                        catch (UserManagementException)
                        {
                            Log.Warn("unable to retrieve user data for guid");
                        }
                    }

                    // If the data have been deleted meantime, the user data have to be re-created.
                    if (m_Operator == null)
                    {
                        // Any identity built here is cached, so later calls return it without
                        // another lookup.
                        m_Operator = new UserData(Name, Guid);
                    }
                }

                return m_Operator;
            }
        }

        public static ManipulationInfo CreateForCurrentTimeAndUser()
        {
            return new ManipulationInfo(DateTimeOffset.Now, LogonData.LoggedOnUser);
        }

        void ICmSerializable.ReadFrom(ICmSerializationSource source)
        {
            string userName;
            source.ReadString(UserNameId, out userName, false);
            Name = userName;

            Guid userGuid = new Guid();
            source.ReadGuid(UserGuidId, ref userGuid, false);
            Guid = userGuid;
            
            // reset the operator before setting changing the attributes
            m_Operator = null;

            DateTimeOffset dateTime = new DateTimeOffset();
            // A missing date element reads back as null, matching WriteTo, which omits the element
            // when no date is set.
            if (source.ReadDateTimeOffset(DateTimeId, ref dateTime, false))
            {
                DateTime = dateTime;
            }
            else
            {
                DateTime = null;
            }
        }

        void ICmSerializable.WriteTo(ICmSerializationTarget target)
        {
            target.WriteString(UserNameId, Name);
            target.WriteGuid(UserGuidId, Guid);
            
            if(DateTime.HasValue)
            {
                target.WriteDateTimeOffset(DateTimeId, DateTime.Value);
            }
        }

        CmExtensionDataObject ICmExtensibleDataObject.ExtensionData { get; set; }
    }
}
