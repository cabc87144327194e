// The names (resource keys) of the nodes and properties a formatted export writes, and their display
// texts: a formatted tree is written with the keys and localized with these resources.
namespace Mivotor.Common.Serialization
{
    using System.Globalization;
    using System.Resources;

    /// <summary>
    /// Each property looks up the resource whose key is the string literal in its getter and
    /// returns its text for Culture. Renaming a property keeps its key, but changing a literal
    /// makes that lookup miss.
    /// </summary>
    public static class FormattedSerializationIDs
    {
        /// <summary>
        /// Created on the first use of ResourceManager and then shared by every property for the
        /// rest of the process.
        /// </summary>
        private static ResourceManager s_ResourceManager;

        public static ResourceManager ResourceManager
        {
            get
            {
                // The constructor binds only the base name and this class's assembly. A wrong base
                // name is not detected here; the first GetString call fails instead.
                if (s_ResourceManager == null)
                    s_ResourceManager = new ResourceManager("Mivotor.Common.Serialization.FormattedSerializationIDs", typeof(FormattedSerializationIDs).Assembly);
                return s_ResourceManager;
            }
        }

        /// <summary>
        /// When null, GetString uses the current UI culture. Because this is static, setting it
        /// switches the texts of every property for all callers at once.
        /// </summary>
        public static CultureInfo Culture { get; set; }

        public static string Acl
        {
            // GetString falls back through parent cultures to the neutral resources, and returns
            // null when no culture holds the key.
            get { return ResourceManager.GetString("Acl", Culture); }
        }

        public static string AclId
        {
            get { return ResourceManager.GetString("AclId", Culture); }
        }

        public static string Allow
        {
            get { return ResourceManager.GetString("Allow", Culture); }
        }

        /// <summary>
        /// Properties are looked up on every access and nothing but the manager is cached, so a
        /// change of Culture shows on the next read.
        /// </summary>
        public static string AllowEmptyValue
        {
            get { return ResourceManager.GetString("AllowEmptyValue", Culture); }
        }

        public static string CustomFormulas
        {
            get { return ResourceManager.GetString("CustomFormulas", Culture); }
        }

        public static string CustomVariableContext
        {
            get { return ResourceManager.GetString("CustomVariableContext", Culture); }
        }

        public static string CustomVariables
        {
            get { return ResourceManager.GetString("CustomVariables", Culture); }
        }

        public static string Default
        {
            get { return ResourceManager.GetString("Default", Culture); }
        }

        public static string Deny
        {
            get { return ResourceManager.GetString("Deny", Culture); }
        }

        public static string Description
        {
            get { return ResourceManager.GetString("Description", Culture); }
        }

        public static string EnablePrivilegedActions
        {
            get { return ResourceManager.GetString("EnablePrivilegedActions", Culture); }
        }

        public static string EntryType
        {
            get { return ResourceManager.GetString("EntryType", Culture); }
        }

        public static string Format
        {
            get { return ResourceManager.GetString("Format", Culture); }
        }

        public static string Formula
        {
            get { return ResourceManager.GetString("Formula", Culture); }
        }

        public static string Header
        {
            get { return ResourceManager.GetString("Header", Culture); }
        }

        public static string ListValue
        {
            get { return ResourceManager.GetString("ListValue", Culture); }
        }

        public static string ListValueType
        {
            get { return ResourceManager.GetString("ListValueType", Culture); }
        }

        public static string Max
        {
            get { return ResourceManager.GetString("Max", Culture); }
        }

        public static string MaxLength
        {
            get { return ResourceManager.GetString("MaxLength", Culture); }
        }

        public static string Min
        {
            get { return ResourceManager.GetString("Min", Culture); }
        }

        /// <summary>
        /// The alphabetical order of these properties has no effect; lookup goes by key alone.
        /// </summary>
        public static string Name
        {
            get { return ResourceManager.GetString("Name", Culture); }
        }

        public static string NumericValueType
        {
            get { return ResourceManager.GetString("NumericValueType", Culture); }
        }

        public static string Precision
        {
            get { return ResourceManager.GetString("Precision", Culture); }
        }

        public static string Readonly
        {
            get { return ResourceManager.GetString("Readonly", Culture); }
        }

        public static string Role
        {
            get { return ResourceManager.GetString("Role", Culture); }
        }

        public static string RoleName
        {
            get { return ResourceManager.GetString("RoleName", Culture); }
        }

        public static string TextValueType
        {
            get { return ResourceManager.GetString("TextValueType", Culture); }
        }

        public static string TimeDateValueType
        {
            get { return ResourceManager.GetString("TimeDateValueType", Culture); }
        }

        public static string Type
        {
            get { return ResourceManager.GetString("Type", Culture); }
        }

        public static string Unit
        {
            get { return ResourceManager.GetString("Unit", Culture); }
        }

        /// <summary>
        /// Adding a key needs a resource entry named exactly as its literal; otherwise its property
        /// returns null.
        /// </summary>
        public static string VersioningEnabled
        {
            get { return ResourceManager.GetString("VersioningEnabled", Culture); }
        }
    }
}
