/*
 * Stores a FormatFormulaOptions value and serializes it as its enum name in one string with a null
 * member name. A missing or unparsable name on reading resets the value to the enum default, the
 * value a new instance starts with.
 */
using Mivotor.Common.ReportFormula;
using Mivotor.Common.Serialization;
using System;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter
{
    [CmDataContract(ContractName = "FormatFormulaOption")]
    public class FormatFormulaOption : ICmSerializable
    {
        public FormatFormulaOption()
        {
            // default is the enum's zero value; if no member is named for zero, WriteTo writes
            // "0", which Enum.Parse accepts back when reading.
            Value = default(FormatFormulaOptions);
        }

        public FormatFormulaOptions Value { get; set; }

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
                Value = (FormatFormulaOptions)Enum.Parse(typeof(FormatFormulaOptions), enumString);
            }
            catch (ArgumentNullException)
            {
                Value = default(FormatFormulaOptions);
            }
            catch (ArgumentException)
            {
                Value = default(FormatFormulaOptions);
            }
        }
    }
}
