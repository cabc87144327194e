/*
 * Serializes the project's month enum as its name, a single unnamed string, through
 * ICmSerializable. The parameterless constructor yields January, and so does any read that fails
 * on null or an unknown name.
 */
using System;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter
{
    [CmDataContract(ContractName = "MonthOfYear")]
    class MonthOfYear : ICmSerializable
    {
        public MonthOfYear()
            : this(Data.MonthOfYear.January)
        { }

        public MonthOfYear(Data.MonthOfYear monthOfYear)
        {
            Value = monthOfYear;
        }

        public Data.MonthOfYear Value { get; set; }
        
        public void WriteTo(ICmSerializationTarget target)
        {
            // Writes the enum name, which ReadFrom parses back.
            target.WriteString(null, Value.ToString());
        }

        public void ReadFrom(ICmSerializationSource source)
        {
            String value;
            source.ReadString(null, out value, false);

            try
            {
                // The parse is case-sensitive; numeric text is accepted too and converts to the
                // matching enum value.
                Value = (Data.MonthOfYear)Enum.Parse(typeof(Data.MonthOfYear), value);
            }
            catch (ArgumentNullException)
            {
                Value = Data.MonthOfYear.January;
            }
            catch (ArgumentException)
            {
                Value = Data.MonthOfYear.January;
            }
        }
    }
}
