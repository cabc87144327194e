/*
 * Holds the data objects that carry a command's method, vials, repetition count and parameters,
 * plus command results, an address list, custom method definitions and audit rows. Parameters are
 * kept as parallel name and value arrays, and the Get and Set pairs convert between those arrays
 * and dictionaries. GetAuditDataInfos reads the method parameters through that dictionary view and
 * turns them into AuditDataInfo rows. Every Clone delegates the copying to GenericUtilities.Clone.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using Brimerel.TriPlusII.Utilities;
using System.Runtime.Serialization;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Wraps one parameter value with its unit, a reference-type flag and display text; the
    /// DataContract attributes mark all four fields for data-contract serialization.
    /// </summary>
    [DataContract]
    public class DataValue: System.ICloneable
    {
        [DataMember()]
        public object Value;
        [DataMember()]
        public string Unit = "";
        [DataMember()]
        public bool IsReferenceType;
        [DataMember()]
        public string Description = "";

        public object Clone()
        {
            return GenericUtilities.Clone(this);
        }
    }

    /// <summary>
    /// The paramters of a command to be processed.
    /// </summary>
    public class CommandParameters : System.ICloneable
    {
        public string MethodName = "";
        public string MethodScript = "";
        /// <summary>
        /// Unlike the parameter arrays, Vials starts out null and ResetData sets it back to null.
        /// </summary>
        public string[] Vials;
        public int Repetition = 1;
        public bool IsGetResult;

        /// <summary>
        /// Method parameter names array.
        /// </summary>
        public string[] MethodParameterNames = new string[0];
        /// <summary>
        /// Method parameter values array.
        /// </summary>
        public DataValue[] MethodParameterValues = new DataValue[0];

        /// <summary>
        /// Sample parameters use the same parallel layout as the method parameters: the name at
        /// index i belongs to the value at index i.
        /// </summary>
        public string[] SampleParameterNames = new string[0];
        public DataValue[] SampleParameterValues = new DataValue[0];


        /// <summary>
        /// Restores every field to its declared default, replacing the arrays with new empty ones
        /// rather than clearing the existing ones.
        /// </summary>
        public void ResetData()
        {
            this.MethodName = "";
            this.MethodScript = "";
            this.Vials = null;
            this.Repetition = 1;
            this.IsGetResult = false;

            this.MethodParameterNames = new string[0];
            this.MethodParameterValues = new DataValue[0];


            this.SampleParameterNames = new string[0];
            this.SampleParameterValues = new DataValue[0];
        }

        /// <summary>
        /// Method parameters via a dictionary.
        /// </summary>
        public IDictionary<string, DataValue> GetMethodParameters()
        {
            IDictionary<string, DataValue> data = new Dictionary<string, DataValue>();
            // A null name array yields an empty dictionary.
            if (MethodParameterNames != null)
            {
                // Pairs names with values by index; a name array longer than the value array
                // throws, extra values are ignored, and a repeated name makes Dictionary.Add
                // throw.
                for (int i = 0; i < MethodParameterNames.Length; i++)
                {
                    data.Add(MethodParameterNames[i], MethodParameterValues[i]);
                }
            }
            return data;
        }

        /// <summary>
        /// Set the method parameters by a dictionary.
        /// </summary>
        public void SetMethodParameters(IDictionary<string, DataValue> value)
        {
            if (value != null)
            {
                // For a Dictionary, Keys and Values enumerate in matching order, so the two arrays
                // stay aligned index by index.
                this.MethodParameterNames = value.Keys.ToArray();
                this.MethodParameterValues = value.Values.ToArray();
            }
            else
            {
                // A null argument clears to empty arrays, so the getter's loop still sees a
                // non-null array.
                this.MethodParameterNames = new string[0];
                this.MethodParameterValues = new DataValue[0];
            }
        }


        public IDictionary<string, DataValue> GetSampleParameters()
        {
            IDictionary<string, DataValue> data = new Dictionary<string, DataValue>();
            if (SampleParameterNames != null)
            {
                for (int i = 0; i < SampleParameterNames.Length; i++)
                {
                    // Same index pairing and failure cases as GetMethodParameters.
                    data.Add(SampleParameterNames[i], SampleParameterValues[i]);
                }
            }
            return data;
        }

        public void SetSampleParameters(IDictionary<string, DataValue> value)
        {
            if (value != null)
            {
                // Same alignment rule as SetMethodParameters.
                this.SampleParameterNames = value.Keys.ToArray();
                this.SampleParameterValues = value.Values.ToArray();
            }
            else
            {
                this.SampleParameterNames = new string[0];
                this.SampleParameterValues = new DataValue[0];
            }
        }

        /// <summary>
        /// Produces a header row named Parameters with IsData false and level 0, then one level-1
        /// row per method parameter. For example, a double 2.5 with unit ul gives the row (name,
        /// 2.5, ul, 1), while an int 3 gives (name, 3, empty unit, 1).
        /// </summary>
        public List<AuditDataInfo> GetAuditDataInfos()
        {
            List<AuditDataInfo> list = new List<AuditDataInfo>();
            IDictionary<string, DataValue> methodParameters = GetMethodParameters();
            string strValue = string.Empty;
            string strUnit = string.Empty;
            list.Add(new AuditDataInfo("Parameters"));
            foreach (string p in methodParameters.Keys)
            {
                strValue = "";
                strUnit = "";
                try
                {
                    // Parameters flagged as reference types get no row at all.
                    if (methodParameters[p].IsReferenceType)
                    {
                        continue;
                    }

                    // Only double values carry their unit into the row; every other type is
                    // written with an empty unit.
                    if (methodParameters[p].Value is double)
                    {
                        strValue = methodParameters[p].Value.ToString();
                        strUnit = methodParameters[p].Unit;
                    }
                    else
                    {
                        // A null Value throws here; the catch logs the parameter, the row is left
                        // out, and the loop goes on.
                        strValue = methodParameters[p].Value.ToString();
                    }

                    list.Add(new AuditDataInfo(p, strValue, strUnit, 1));
                }
                catch (Exception ex)
                {
                    LogUtility.LogMessage(string.Format("*** Parameter {0} = {1}", p, (methodParameters[p].Value == null) ? "null" : methodParameters[p].Value.ToString()));
                    LogUtility.LogError(ex);
                }
            }
            


            return list;
        }


        public object Clone()
        {
            return GenericUtilities.Clone(this);
        }
    }


    public class CommandResults : System.ICloneable
    {
        public string Result = "";
        public string Message = "";
        public object Clone()
        {
            return GenericUtilities.Clone(this);
        }
    }

    public class IPAddressCollection : System.ICloneable
    {
        public string[] IPAddresses;
        public object Clone()
        {
            return GenericUtilities.Clone(this);
        }
    }

    /// <summary>
    /// Same parallel name and value layout as CommandParameters, but each value is a
    /// TriPlusIIParameterDefinition, with a method description and editor bytes added.
    /// </summary>
    public class CustomMethodParameters : System.ICloneable
    {
        /// <summary>
        /// The method name
        /// </summary>
        public string MethodName = "";
        /// <summary>
        /// The method script
        /// </summary>
        public string MethodScript = "";
        /// <summary>
        /// The method description
        /// </summary>
        public string MethodDescription = "";


        public string[] MethodParameterNames = new string[0];
        public TriPlusIIParameterDefinition[] MethodParameterValues = new TriPlusIIParameterDefinition[0];


        public byte[] MethodEditorData = new byte[0];

        /// <summary>
        /// Are the method editor data modified, it will be true if the method edit data is modified
        /// </summary>
        public bool isNewMethodEditorData = true;


        /// <summary>
        /// Leaves MethodEditorData and isNewMethodEditorData as they are; only the name, script,
        /// description and parameter arrays are reset.
        /// </summary>
        public void ResetData()
        {
            this.MethodName = "";
            this.MethodScript = "";
            this.MethodDescription = "";

            this.MethodParameterNames = new string[0];
            this.MethodParameterValues = new TriPlusIIParameterDefinition[0];
        }

        public IDictionary<string, TriPlusIIParameterDefinition> GetMethodParameters()
        {
            IDictionary<string, TriPlusIIParameterDefinition> data = new Dictionary<string, TriPlusIIParameterDefinition>();
            if (MethodParameterNames != null)
            {
                for (int i = 0; i < MethodParameterNames.Length; i++)
                {
                    // Throws on a repeated name or on a value array shorter than the name array,
                    // as in CommandParameters.
                    data.Add(MethodParameterNames[i], MethodParameterValues[i]);
                }
            }
            return data;
        }

        public void SetMethodParameters(IDictionary<string, TriPlusIIParameterDefinition> value)
        {
            if (value != null)
            {
                this.MethodParameterNames = value.Keys.ToArray();
                this.MethodParameterValues = value.Values.ToArray();
            }
            else
            {
                this.MethodParameterNames = new string[0];
                this.MethodParameterValues = new TriPlusIIParameterDefinition[0];
            }
        }

        public object Clone()
        {
            return GenericUtilities.Clone(this);
        }
    }

    /// <summary>
    /// One row of audit output. The constructors that take a level set IsData to true; the header
    /// and old/new-value constructors leave IsData false and Level at 0.
    /// </summary>
    public class AuditDataInfo
    {
        public string Parameter = "";
        public string NewValue;
        public string OldValue;
        public string Unit = "";
        public int Level;
        public bool IsData;

        public AuditDataInfo()
        {

        }

        /// <summary>
        /// Records a change from OldValue to NewValue; Unit stays empty.
        /// </summary>
        public AuditDataInfo(string Parameter, string NewValue, string OldValue)
        {
            this.Parameter = Parameter;
            this.NewValue = NewValue;
            this.OldValue = OldValue;
        }

        public AuditDataInfo(string Parameter, string value, int level)
        {
            this.Parameter = Parameter;
            NewValue = value;
            Level = level;
            IsData = true;
        }

        public AuditDataInfo(string Parameter, string value, string unit, int level)
        {
            this.Parameter = Parameter;
            NewValue = value;
            this.Unit = unit;
            Level = level;
            IsData = true;
        }

        /// <summary>
        /// Header row: only Parameter is set, while NewValue and OldValue stay null.
        /// </summary>
        public AuditDataInfo(string parameter)
        {
            Parameter = parameter;
        }
    }
}
