/*
 * Serializes a System.Diagnostics.ProcessPriorityClass as its enum name in one unnamed string. New
 * instances start at Normal, and ReadFrom returns to Normal when the string is null or names no
 * priority.
 */
using System;
using System.Diagnostics;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter
{
    [CmDataContract(ContractName = "ProcessPriorityClass")]
    class ProcessPriorityClass : ICmSerializable
    {
        public ProcessPriorityClass()
        {
            // This is the same value that ReadFrom uses as its fallback.
            Value = System.Diagnostics.ProcessPriorityClass.Normal;
        }

        public System.Diagnostics.ProcessPriorityClass Value { get; set; }

        public void WriteTo(ICmSerializationTarget target)
        {
            target.WriteString(null, Value.ToString());
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            string value;
            source.ReadString(null, out value, false);

            try
            {
                // The third argument turns off case-insensitive matching, so "high" falls back to
                // Normal while "High" parses.
                Value = (System.Diagnostics.ProcessPriorityClass)Enum.Parse(typeof(System.Diagnostics.ProcessPriorityClass), value, false);
            }
            catch (ArgumentNullException)
            {
                Value = System.Diagnostics.ProcessPriorityClass.Normal;
            }
            catch (ArgumentException)
            {
                Value = System.Diagnostics.ProcessPriorityClass.Normal;
            }
        }
    }
}
