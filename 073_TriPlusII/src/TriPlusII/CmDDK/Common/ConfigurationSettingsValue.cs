/*
 * Serializable vial-range settings plus an instrument ID. Reset puts the vial fields back to their
 * starting values.
 */
using System;
using System.Xml.Serialization;
using Brimerel.TriPlusII.DataObjects;
using System.Collections.Generic;

namespace TriPlusII.CmDDK.Common
{
    [XmlRoot("ConfigurationSettings")]
    [Serializable]
    public class ConfigurationSettingsValue : ValueObjectBase
    {
        #region public variable

        public int MinVial = 1;
        /// <summary>
        /// Evaluates to 2304.
        /// </summary>
        public int MaxVial = (6 * 6) * 64; // 6 racks of 6 trays each of 64 vials
        public List<string> VialList = new List<string>();
        
        public int InstID = 0;



        #endregion

        #region public methods

        /// <summary>
        /// InstID is left unchanged, and VialList is replaced with a new list rather than cleared.
        /// </summary>
        public void Reset()
        {
            MinVial = 1;
            MaxVial = (6 * 6) * 64;
            VialList = new List<string>();
        }

        #endregion
    }
}
