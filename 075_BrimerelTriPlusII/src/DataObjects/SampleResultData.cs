using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Brimerel.TriPlusII.Services;


namespace Brimerel.TriPlusII.DataObjects
{
    /// <summary>
    /// Results keyed by a unique ID. Several IDs can point to the same VialID, so the vial lookups
    /// scan every value.
    /// </summary>
    [Serializable]
    [XmlRoot("SampleResultData")]
    public class SampleResultData : ValueObjectBase
    {
        /// <summary>
        /// save all sample result info
        /// </summary>
        public Dictionary<string, SampleResultInfo> SampleResultDic = new Dictionary<string, SampleResultInfo>();

        /// <summary>
        /// Add sample result info
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="VialID"></param>
        /// <param name="Data"></param>
        public void Add(string ID, string VialID, object Data)
        {
            // Add keeps the first entry for an ID: a duplicate ID is ignored and its Data is not
            // replaced. IsHasResult stays as SampleResultInfo's default until Update is called.
            if (!SampleResultDic.ContainsKey(ID))
            {
                SampleResultInfo sri = new SampleResultInfo();
                sri.ID = ID;
                sri.VialID = VialID;
                sri.Data = Data;
                SampleResultDic.Add(ID, sri);
            }
        }

        /// <summary>
        /// remove by ID
        /// </summary>
        /// <param name="ID"></param>
        public void Remove(string ID)
        {
            // Removing an unknown ID does nothing.
            if (SampleResultDic.ContainsKey(ID))
            {
                SampleResultDic.Remove(ID);
            }
        }

        /// <summary>
        /// clear result dictionary
        /// </summary>
        public void Clear()
        {
            SampleResultDic.Clear();
        }

        /// <summary>
        /// is the ID exist
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public bool IsExist(string ID)
        {
            if (SampleResultDic.ContainsKey(ID))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Update the result data and result state
        /// </summary>
        /// <param name="ID"></param>
        /// <param name="Data"></param>
        public void Update(string ID, object Data)
        {
            // Update only changes entries that already exist, and it never creates one. It is also
            // the only place here that marks an entry as having a result.
            if (SampleResultDic.ContainsKey(ID))
            {
                SampleResultDic[ID].Data = Data;
                SampleResultDic[ID].IsHasResult = true;
            }
        }

        /// <summary>
        /// is exist the result for specified vial
        /// </summary>
        /// <param name="VialID"></param>
        /// <returns></returns>
        public bool IsHasResult(string VialID)
        {
            // A vial counts as having a result if any of its entries has IsHasResult set, not just
            // the first one.
            foreach (SampleResultInfo sr in SampleResultDic.Values)
            {
                if (sr.VialID == VialID && sr.IsHasResult)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// get specified vial result information
        /// </summary>
        /// <param name="VialID"></param>
        /// <returns></returns>
        public SampleResultInfo GetByVial(string VialID)
        {
            // This returns the first match in dictionary enumeration order. Dictionary does not
            // guarantee that order, so with several entries for one vial the pick is unspecified.
            foreach (SampleResultInfo sr in SampleResultDic.Values)
            {
                if (sr.VialID == VialID)
                {
                    return sr;
                }
            }
            return null;
        }

        /// <summary>
        /// Get specified ID result information
        /// </summary>
        /// <param name="ID"></param>
        /// <returns></returns>
        public SampleResultInfo Get(string ID)
        {
            // Returns null instead of throwing when the ID is missing, so callers must check for
            // null.
            if (SampleResultDic.ContainsKey(ID))
            {
                return SampleResultDic[ID];
            }
            return null;
        }
    }
}
