/*
 * Serialization wrapper that writes a CredentialTypes value as its enum name and reads it back, so
 * the stored form does not depend on enum numbering. Reading a null or non-matching name yields
 * CredentialTypes.None instead of failing.
 */
using System;

using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter
{
    [CmDataContract(ContractName = TypeName)]
    internal class CredentialType : ICmSerializable
    {
        private const string TypeName = "CredentialType";

        public CredentialType()
            : this(CredentialTypes.None)
        {
        }

        public CredentialType(CredentialTypes credentialType)
        {
            Value = credentialType;
        }

        public CredentialTypes Value { get; set; }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString(null, Value.ToString());
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            string s;
            source.ReadString(null, out s, false);

            try
            {
                // Enum.Parse is case-sensitive here, so a name that differs only in case falls
                // back to None. A numeric string parses even if no member has that value.
                Value = (CredentialTypes)Enum.Parse(typeof(CredentialTypes), s);
            }
            catch (ArgumentNullException)
            {
                Value = CredentialTypes.None;
            }
            catch (ArgumentException)
            {
                Value = CredentialTypes.None;
            }
        }
    }
}
