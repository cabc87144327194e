using System;

using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Common.Serialization;

using ProtoBuf;

namespace Mivotor.Chromeleon.Common.UserManagement.Data
{
    /// <summary>
    /// Represents a single privileged action per admistrative user account.
    /// </summary>
    [ProtoContract(UseProtoMembersOnly = true, SkipConstructor = true)]
    [CmDataContract]
    public class PrivilegedAction : IPrivilegedAction
    {
        /// <summary>
        /// Creates a new privileged action instance.
        /// </summary>
        /// <param name="id">Unique identifier of the privileged action.</param>
        /// <param name="authorizationRequired">Whether an authorization is required for the action.</param>
        /// <param name="commentRequired">Whether a comment is required for the action.</param>
        /// <param name="defaultComment">Prepopulated comment for the action.</param>      
        public PrivilegedAction(
            string id,
            Boolean authorizationRequired = false,
            Boolean commentRequired = false,
            String defaultComment = null)
        {
            // An empty id is rejected with ArgumentNullException as well, so every constructed
            // action has a non-empty key.
            if (String.IsNullOrEmpty(id))
                throw new ArgumentNullException("id");

            this.Id = id;
            this.AuthorizationRequired = authorizationRequired;
            this.CommentRequired = commentRequired;
            this.DefaultComment = defaultComment;
        }

        /// <summary>
        /// Copy contructor.
        /// </summary>
        /// <param name="other">The other <see cref="IPrivilegedAction"/> which can be cast to this class to create a new instance.</param>
        public PrivilegedAction(IPrivilegedAction other)
        {
            if (other == null)
                throw new ArgumentNullException("other");

            this.Id = other.Id;
            this.AuthorizationRequired = other.AuthorizationRequired;
            this.CommentRequired = other.CommentRequired;
            this.DefaultComment = other.DefaultComment;
        }

        /// <summary>
        /// Special instance of a privileged action used on policy levels above the top
        /// to ensure specifying an action.
        /// </summary>
        public static IPrivilegedAction Default => s_Default.Value;

        /// <summary>
        /// Fixed id of the shared default action; Name recognizes that instance by reference, not
        /// by this id.
        /// </summary>
        private static readonly String s_DefaultId = "31488FC4-31C9-4714-AA24-F79C9B2F67B2";

        /// <summary>
        /// Lazy creates the default once on first use, so every caller sees the same instance and
        /// reference comparison against it works.
        /// </summary>
        private static readonly Lazy<IPrivilegedAction> s_Default = new Lazy<IPrivilegedAction>(
            () => new PrivilegedAction(s_DefaultId, false, true, String.Empty));


        /// <summary>
        /// Unique identifyer of the privileged action. Used as a key field.
        /// </summary>
        public String Id
        {
            get
            {
                return this.m_Id;
            }
            private set
            {
                this.m_Id = value;
            }
        }

        [CmDataMember(MemberName = "Id")]
        [ProtoMember(1)]
        private String m_Id;

        /// <summary>
        /// Returns the display name of the acton if an action with such identifier is registered. 
        /// Otherwise it returns the Id back.
        /// </summary>
        public String Name
        {
            get
            {
                // The name is resolved once and cached; if the id is not registered it stays null
                // and the lookup repeats on each call.
                if (String.IsNullOrEmpty(this.m_Name))
                {
                    // Only this exact instance is named "Default"; a copy made with the copy
                    // constructor has the same id but is looked up as a normal action.
                    if (Object.ReferenceEquals(this, Default))
                    {
                        this.m_Name = "Default";
                    }
                    else
                    {
                        PrivilegedActions.ActionInfo action;
                        if (PrivilegedActions.TryGetActionById(this.m_Id, out action))
                        {
                            this.m_Name = action.Name;
                        }
                    }
                }

                // Returns the id for an unregistered id, as the summary says.
                return this.m_Name ?? this.m_Id;
            }
        }

        private string m_Name;

        /// <summary>
        /// Whether an authorization is required for the privileged action.
        /// </summary>
        public Boolean AuthorizationRequired
        {
            get
            {
                return this.m_AuthorizationRequired;
            }
            set
            {
                this.m_AuthorizationRequired = value;
            }
        }

        [ProtoMember(2)]
        [CmDataMember(MemberName = "AuthorizationRequired")]
        private Boolean m_AuthorizationRequired;

        /// <summary>
        /// Whether a comment is required for the privileged action.
        /// </summary>
        public Boolean CommentRequired
        {
            get
            {
                return this.m_CommentRequired;
            }
            set
            {
                this.m_CommentRequired = value;
            }
        }

        [CmDataMember(MemberName = "CommentRequired")]
        [ProtoMember(3)]
        private Boolean m_CommentRequired;

        /// <summary>
        /// Comment for the privileged action.
        /// </summary>
        public String DefaultComment
        {
            get
            {
                return this.m_DefaultComment;
            }
            set
            {
                this.m_DefaultComment = value;
            }
        }

        [ProtoMember(4)]
        [CmDataMember(MemberName = "DefaultComment")]
        private String m_DefaultComment;

        /// <summary>
        /// Returns a string representation of the privileged action.
        /// </summary>
        public override String ToString()
        {
            String result = this.Name;

            // Flags are appended directly after the name, e.g. "Sign(Auth+Comment)"; with neither
            // flag set nothing is appended.
            if (this.AuthorizationRequired && this.CommentRequired)
            {
                result = result + "(Auth+Comment)";
            }
            else if (this.AuthorizationRequired && !this.CommentRequired)
            {
                result = result + "(Auth)";
            }
            else if (!this.AuthorizationRequired && this.CommentRequired)
            {
                result = result + "(Comment)";
            }

            if (!String.IsNullOrEmpty(this.m_DefaultComment))
            {
                // Comments longer than 50 characters are cut to 47 and followed by "...", e.g. a
                // 60-character comment shows its first 47 characters in quotes.
                result = result +
                    (this.m_DefaultComment.Length > 50
                    ? "\"" + this.m_DefaultComment.Substring(0, 47) + "\"..."
                    : "\"" + this.m_DefaultComment + "\"");
            }

            return result;
        }

        /// <summary>
        /// Computes the Hash value of the privileged action.
        /// </summary>
        /// <returns>Hash value.</returns>
        public override int GetHashCode()
        {
            // Compute hash code according to the rules of the string ID first
            Int32 hash = this.m_Id == null ? 0 : this.m_Id.GetHashCode();

            // Compute hash code based on the boolean flags
            Int32 flags = (this.m_AuthorizationRequired ? 0 : 1) | (this.m_CommentRequired ? 0 : 2);

            // Compute hash code based on the default comment taking nulls into account
            Int32 defcomment = this.m_DefaultComment == null ? 0 : this.m_DefaultComment.GetHashCode();

            // Cleared flags set bits, e.g. both false gives flags 3; XOR keeps equal actions with
            // equal hashes, matching Equals.
            return hash ^ flags ^ defcomment;
        }

        /// <summary>
        /// Defines whether two privileged action objects are equal.
        /// </summary>
        /// <param name="obj">Object to compare with.</param>
        public override Boolean Equals(Object obj)
        {
            PrivilegedAction other = obj as PrivilegedAction;

            if (other == null)
                return false;

            // The id and comment are compared with ordinal, case-sensitive string equality,
            // consistent with string.GetHashCode.
            if (this.m_Id != other.m_Id)
                return false;

            if (this.m_AuthorizationRequired != other.m_AuthorizationRequired)
                return false;

            if (this.m_CommentRequired != other.m_CommentRequired)
                return false;

            if (this.m_DefaultComment != other.m_DefaultComment)
                return false;

            return true;
        }
    }
}
