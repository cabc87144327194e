/*
 * Maps a fixed set of injection-mode keys to localized display strings and back. Both public
 * methods build the shared Hashtable on first use through Init, which also copies its keys and
 * values into two parallel arrays. DataToString looks a key up in the table. GetKeyOfString
 * searches the value array linearly and returns the key at the same index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace Brimerel.TriPlusII.Utilities
{
    /// <summary>
    /// The mapping from data value to GUI user string. 
    /// </summary>
    public class DataValueMappingUtility
    {
        /// <summary>
        /// The lock object.
        /// </summary>
        static object m_lock = new object();

        /// <summary>
        /// DataValue Mapping String
        /// </summary>
        static Hashtable m_DataValueHashtable = null;

        /// <summary>
        /// Returns the display string for a mapped key, or the key itself when it is not mapped.
        /// </summary>
        public static string DataToString(string key)
        {
            try
            {
                if (m_DataValueHashtable == null)
                {
                    Init();
                }

                if (m_DataValueHashtable.Contains(key))
                {
                    return (string)m_DataValueHashtable[key];
                }
                return key.ToString();
            }
            catch
            {
                return key.ToString();
            }
        }

        /// <summary>
        /// Hashtable copies keys and values in corresponding order, so arrKeys[i] is the key whose
        /// display string is arrValues[i].
        /// </summary>
        private static string[] arrValues;
        private static string[] arrKeys;
        /// <summary>
        /// Uses an exact, case-sensitive match under the current culture. Returns the first
        /// matching key in table order, or an empty string when nothing matches or the arrays were
        /// never built.
        /// </summary>
        public static string GetKeyOfString(string stringVal)
        {
            if (m_DataValueHashtable == null)
            {
                Init();
            }
            if (arrValues == null)
            {
                return "";
            }

            for (int i = 0; i < arrValues.GetLength(0); i++)
            {
                if (string.Compare(arrValues[i].ToString(), stringVal) == 0)
                {
                    return arrKeys[i].ToString();
                }
            }

            return "";
        }
        /// <summary>
        /// Runs under m_lock. If a resource lookup throws part way, the error is logged, the table
        /// keeps the entries added so far and the arrays stay null. DataToString then works from
        /// the partial table while GetKeyOfString returns an empty string.
        /// </summary>
        private static void Init()
        {
            try
            {
                lock (m_lock)
                {
                    m_DataValueHashtable = new Hashtable();

                    m_DataValueHashtable.Add("InjectionMode_Basic", ResourceUtility.GetString("InjectionMode_Basic"));
                    m_DataValueHashtable.Add("InjectionMode_Enrichment", ResourceUtility.GetString("InjectionMode_Enrichment"));
                    m_DataValueHashtable.Add("InjectionMode_Enrichment_Needle_Solvent_Wash", ResourceUtility.GetString("InjectionMode_Enrichment_Needle_Solvent_Wash"));
                    m_DataValueHashtable.Add("InjectionMode_Internal_Standard_Double", ResourceUtility.GetString("InjectionMode_Internal_Standard_Double"));
                    m_DataValueHashtable.Add("InjectionMode_Internal_Standard_Post", ResourceUtility.GetString("InjectionMode_Internal_Standard_Post"));
                    m_DataValueHashtable.Add("InjectionMode_Needle_Solvent_Wash", ResourceUtility.GetString("InjectionMode_Needle_Solvent_Wash"));
                    m_DataValueHashtable.Add("InjectionMode_Solvent_Flush_Double", ResourceUtility.GetString("InjectionMode_Solvent_Flush_Double"));
                    m_DataValueHashtable.Add("InjectionMode_Solvent_Flush_Post", ResourceUtility.GetString("InjectionMode_Solvent_Flush_Post"));

                    int count = m_DataValueHashtable.Values.Count;
                    arrValues = new string[count];
                    arrKeys = new string[count];

                    m_DataValueHashtable.Values.CopyTo(arrValues, 0);
                    m_DataValueHashtable.Keys.CopyTo(arrKeys, 0);
                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

    }
}
