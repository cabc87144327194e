using Ctc.Palplus.Integration.Driver;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Ordered list of vial or script parameters. The list index is the position used by RemoveAt,
    /// Insert and AddSampleRange, and it is separate from SequenceRow.
    /// </summary>
    [Serializable]
    [XmlRoot("SampleDef")]
    public class SampleDef : ValueObjectBase
    {
        /// <summary>
        /// store every vial parameters
        /// </summary>
        public List<SampleValue> SampleValueList = new List<SampleValue>();

        /// <summary>
        /// count of sample
        /// </summary>
        public int Count { get { return SampleValueList.Count; } }

        /// <summary>
        /// remove specified sample
        /// </summary>
        /// <param name="index"></param>
        internal void RemoveAt(int index)
        {
            // An out-of-range index is silently ignored rather than throwing.
            if (index >= 0 && index < SampleValueList.Count)
            {
                SampleValueList.RemoveAt(index);
            }
        }

        /// <summary>
        /// save all sample ID to vial, to the the run result
        /// </summary>
        /// <param name="sampleIDs"></param>
        internal void AddSampleRange(IEnumerable<string> sampleIDs)
        {
            // The input is copied to a list once so it can be indexed and enumerated without
            // re-running a lazy sequence.
            List<string> s = sampleIDs.ToList();
            // New entries are created only when the list is empty, one per ID. If entries already
            // exist, the IDs are matched to them by position.
            if (SampleValueList.Count == 0)
            {
                foreach (string ss in s)
                {
                    SampleValueList.Add(new SampleValue());
                }
            }

            // This loop is bounded by the existing list, not by the IDs. If there are fewer IDs
            // than entries, s[i] throws ArgumentOutOfRangeException. Extra IDs are ignored: with 3
            // entries and 5 IDs, only the first 3 IDs are used.
            for (int i = 0; i < SampleValueList.Count; i++)
            {
                SampleValueList[i].SampleID = s[i];
            }
        }

        /// <summary>
        /// get vial ID list
        /// </summary>
        /// <returns></returns>
        internal List<string> GetVialIDList()
        {
            // The result keeps list order and duplicates, so element i belongs to
            // SampleValueList[i].
            List<string> vials = new List<string>();
            for (int i = 0; i < SampleValueList.Count; i++)
            {
                vials.Add(SampleValueList[i].VialID);
            }
            return vials;
        }

        /// <summary>
        /// get same vial row list
        /// </summary>
        /// <returns></returns>
        internal List<int> GetVialSequenceRowList()
        {
            // The rows come back in list order and are not sorted or de-duplicated, so a vial
            // repeated in several rows appears once per entry.
            List<int> rows = new List<int>();
            for (int i = 0; i < SampleValueList.Count; i++)
            {
                rows.Add(SampleValueList[i].SequenceRow);
            }
            return rows;
        }

        /// <summary>
        /// get same script name list
        /// </summary>
        /// <returns></returns>
        internal List<string> GetScriptNameList()
        {
            List<string> scripts = new List<string>();
            for (int i = 0; i < SampleValueList.Count; i++)
            {
                scripts.Add(SampleValueList[i].ScriptName);
            }
            return scripts;
        }

        /// <summary>
        /// add one vial parameter to vail list
        /// </summary>
        /// <param name="sampleRow"></param>
        /// <param name="vial"></param>
        /// <param name="scriptName"></param>
        /// <param name="displayName"></param>
        /// <param name="methodParameters"></param>
        /// <param name="isSampleType"></param>
        /// <param name="isHasSampleIndexParameter"></param>
        /// <param name="isMonitorResult"></param>
        internal void Add(int sampleRow, string vial, string scriptName, string displayName, IDictionary<string, DataValue> methodParameters, bool isSampleType, bool isHasSampleIndexParameter, bool isMonitorResult)
        {
            // With no sample parameters, an empty ParameterCollection is passed so
            // SampleParameterCollection is never null.
            Add(sampleRow, vial, scriptName, displayName, methodParameters, new ParameterCollection(), isSampleType, isHasSampleIndexParameter, isMonitorResult);
        }

        /// <summary>
        /// add one vial parameter to vail list
        /// </summary>
        /// <param name="sampleRow"></param>
        /// <param name="vial"></param>
        /// <param name="scriptName"></param>
        /// <param name="displayName"></param>
        /// <param name="methodParameters"></param>
        /// <param name="sampleParameters"></param>
        /// <param name="isSampleType"></param>
        /// <param name="isHasSampleIndexParameter"></param>
        /// <param name="isMonitorResult"></param>
        internal void Add(int sampleRow, string vial, string scriptName, string displayName, IDictionary<string, DataValue> methodParameters, ParameterCollection sampleParameters, bool isSampleType, bool isHasSampleIndexParameter, bool isMonitorResult)
        {
            // The dictionaries and collection are stored by reference, so later changes by the
            // caller show up in this entry.
            SampleValue sv = new SampleValue();
            sv.SequenceRow = sampleRow;
            sv.VialID = vial;
            sv.ScriptName = scriptName;
            sv.DisplayName = displayName;
            sv.MethodParameters = methodParameters;
            sv.SampleParameterCollection = sampleParameters;
            sv.IsSampleType = isSampleType;
            sv.IsHasSampleIndexParameter = isHasSampleIndexParameter;
            sv.IsMonitorResult = isMonitorResult;
            SampleValueList.Add(sv);
        }

        /// <summary>
        /// Same as Add but places the entry at pos. List.Insert accepts 0 through Count, and any
        /// other pos throws ArgumentOutOfRangeException.
        /// </summary>
        internal void Insert(int pos, int sampleRow, string vial, string scriptName, string displayName, IDictionary<string, DataValue> methodParameters, ParameterCollection sampleParameters, bool isSampleType, bool isHasSampleIndexParameter, bool isMonitorResult)
        {
            SampleValue sv = new SampleValue();
            sv.SequenceRow = sampleRow;
            sv.VialID = vial;
            sv.ScriptName = scriptName;
            sv.DisplayName = displayName;
            sv.MethodParameters = methodParameters;
            sv.SampleParameterCollection = sampleParameters;
            sv.IsSampleType = isSampleType;
            sv.IsHasSampleIndexParameter = isHasSampleIndexParameter;
            sv.IsMonitorResult = isMonitorResult;
            SampleValueList.Insert(pos, sv);
        }

        /// <summary>
        /// Clear all data
        /// </summary>
        public void Reset()
        {
            SampleValueList.Clear();
        }
    }
}
