/*
 * Stores an ObjectHandleStatus and serializes it as its enum name, one string under a null member
 * name. A new instance starts at Open, and reading falls back to Open when the stored name is
 * missing or not a known status.
 */
using Mivotor.Common.Serialization;
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter
{
    [CmDataContract(ContractName = "InstanceObjectHandleStatus")]
    public class InstanceObjectHandleStatus : ICmSerializable
    {
        public InstanceObjectHandleStatus()
        {
            Value = ObjectHandleStatus.Open;
        }

        public ObjectHandleStatus Value { get; set; }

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
                // A null string raises ArgumentNullException and an empty or unknown one
                // ArgumentException; catching both lets the read finish with Open.
                Value = (ObjectHandleStatus)Enum.Parse(typeof(ObjectHandleStatus), enumString);
            }
            catch (ArgumentNullException)
            {
                Value = ObjectHandleStatus.Open;
            }
            catch (ArgumentException)
            {
                Value = ObjectHandleStatus.Open;
            }
        }
    }
}
