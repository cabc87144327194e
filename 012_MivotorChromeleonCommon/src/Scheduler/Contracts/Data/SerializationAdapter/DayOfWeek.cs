/*
 * Serializes a System.DayOfWeek as its enum name through ICmSerializable, writing and reading one
 * unnamed string. Reading falls back to Monday when the string is null or names no weekday.
 */
using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter
{
    [CmDataContract(ContractName = "DayOfWeek")]
    class DayOfWeek : ICmSerializable
    {
        public DayOfWeek() : this(System.DayOfWeek.Monday)
        {
        }

        public DayOfWeek(System.DayOfWeek dayOfWeek)
        {
            Value = dayOfWeek;
        }

        public System.DayOfWeek Value { get; set; }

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
                // Enum.Parse is case-sensitive here and also accepts numeric text, so "3" reads as
                // Wednesday.
                Value = (System.DayOfWeek)Enum.Parse(typeof (System.DayOfWeek), value);
            }
            catch (ArgumentNullException)
            {
                Value = System.DayOfWeek.Monday;
            }
            catch (ArgumentException)
            {
                Value = System.DayOfWeek.Monday;
            }
        }
    }
}
