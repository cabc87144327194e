/*
 * Stores a CopyOptions value and serializes it as its enum name, a single string written and read
 * with a null member name. Reading reverses the write, and a missing or unrecognized name falls
 * back to DoNotTransfer, the value a new instance starts with.
 */
using Mivotor.Common.Serialization;
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter
{
    [CmDataContract(ContractName = "CopyOption")]
    internal class CopyOption : ICmSerializable
    {
        public CopyOption()
        {
            Value = CopyOptions.DoNotTransfer;
        }

        public CopyOptions Value { get; set; }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString(null, Value.ToString());
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            string enumString;

            source.ReadString(null, out enumString, false);

            try
            {
                // Enum.Parse is case-sensitive here, so a name that differs only in letter case
                // also ends in the DoNotTransfer fallback.
                Value = (CopyOptions)Enum.Parse(typeof(CopyOptions), enumString);
            }
            catch (ArgumentNullException)
            {
                Value = CopyOptions.DoNotTransfer;
            }
            catch (ArgumentException)
            {
                Value = CopyOptions.DoNotTransfer;
            }
        }
    }
}
