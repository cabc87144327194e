/*
 * Keeps one process-wide catalog of method data definitions, built lazily from an XML resource
 * embedded in the executing assembly and then extended with generated syringe-type and
 * syringe-volume lists. GetMethodDataDefinitionItem triggers the build on first use and looks up
 * definitions by ID. GetItem and GetData search any item list with a case-insensitive ID match.
 * ProcessItems uses the catalog to expand reference children of type Item inside a definition
 * tree. GetParameters walks a definition tree to read members off an object into a dictionary of
 * DataValue entries keyed by item ID.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Reflection;

using Brimerel.TriPlusII.DataObjects;

namespace Brimerel.TriPlusII.Utilities
{
    public class DataDefinitionUtility
    {
        /// <summary>
        /// Held while Init builds the catalog.
        /// </summary>
        static object m_lock = new object();

        /// <summary>
        /// Null until the first lookup. Init assigns an empty ItemsValue before loading anything,
        /// so after the first attempt this is non-null and the build is not repeated, even if
        /// loading failed part way.
        /// </summary>
        static ItemsValue m_methodItemDefsValue = null;

        public static ItemValue GetMethodDataDefinitionItem(string ID)
        {
            if (m_methodItemDefsValue == null)
            {
                InitMethodItemDefsValue();
            }

            // Returns null when no catalog definition has a matching ID.
            return GetItem(m_methodItemDefsValue, ID);
        }

        /// <summary>
        /// Replaces each child whose Type is Item with the children of the catalog definition named
        /// by its ID, expanding that definition recursively first. References are removed and the
        /// expanded children appended at the end, so children [A, ref R, B] with R defined as [x,
        /// y] become [A, B, x, y].
        /// </summary>
        public static void ProcessItems(ref ItemValue item)
        {
            if (item == null || item.Children == null || item.Children.Items == null)
            {
                return;
            }

            // Changes are collected into two lists and applied after the loop, because changing
            // the ArrayList inside the foreach would make the enumerator throw.
            List<ItemValue> oldList = new List<ItemValue>();
            List<ItemValue> newList = new List<ItemValue>();

            foreach (ItemValue i in item.Children.Items)
            {
                if (i.Type == "Item")
                {
                    // v is the catalog's own instance, so the recursive expansion also changes the
                    // cached definition, and the spliced children are shared with it.
                    ItemValue v = GetMethodDataDefinitionItem(i.ID);
                    ProcessItems(ref v);
                    oldList.Add(i);
                    newList.Add(v);
                }
            }

            for (int i = 0; i < oldList.Count; i++)
            {
                item.Children.Items.Remove(oldList[i]);
                item.Children.Items.AddRange(newList[i].Children.Items);
            }
        }

        public static ItemValue GetItem(ItemsValue defs, string ID)
        {
            ItemValue value = null;
            if (defs != null && defs.Items != null)
            {
                foreach (ItemValue d in defs.Items)
                {
                    // The comparison ignores case under the current culture, and the first match
                    // wins.
                    if (string.Compare(d.ID, ID, true) == 0)
                    {
                        value = d;
                        break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Returns defaultValue when defs is null or no ID matches. A match whose Data does not
        /// parse as a double under the current culture throws a FormatException to the caller. For
        /// example, Data 2.5 returns 2.5 even if defaultValue is 0.
        /// </summary>
        public static double GetData(ItemsValue defs, string ID, double defaultValue)
        {
            double value = defaultValue;
            if (defs != null && defs.Items != null)
            {
                foreach (ItemValue d in defs.Items)
                {
                    if (string.Compare(d.ID, ID, true) == 0)
                    {
                        value = double.Parse(d.Data.ToString());
                        break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Same lookup as the double overload, but it parses Data with int.Parse, so a value such
        /// as 2.5 throws instead of being rounded.
        /// </summary>
        public static int GetData(ItemsValue defs, string ID, int defaultValue)
        {
            int value = defaultValue;
            if (defs != null && defs.Items != null)
            {
                foreach (ItemValue d in defs.Items)
                {
                    if (string.Compare(d.ID, ID, true) == 0)
                    {
                        value = int.Parse(d.Data.ToString());
                        break;
                    }
                }
            }

            return value;
        }

        /// <summary>
        /// Builds a dictionary keyed by item ID from the definition's children, in order. A
        /// SubClass child names a field whose value is read and walked with that child as its
        /// definition, and its entries are merged in. Any other child is read from obj and wrapped
        /// in a DataValue. In both cases an ID already present keeps its first value, so an earlier
        /// child shadows later ones with the same ID. A null obj or itemDef yields an empty
        /// dictionary.
        /// </summary>
        public static IDictionary<string, DataValue> GetParameters(object obj, ItemValue itemDef, IDictionary<string, TriPlusIIParameterDefinition> parameterDefinitions)
        {
            IDictionary<string, DataValue> pairs = new Dictionary<string, DataValue>();
            if (obj == null || itemDef == null)
            {
                return pairs;
            }

            object valueObj = null;
            DataValue dataValue = null;
            foreach (ItemValue p in itemDef.Children.Items)
            {
                // The comparison is case-sensitive, so a type written as subclass is treated as an
                // ordinary member.
                if (string.Compare(p.Type, "SubClass", StringComparison.CurrentCulture) == 0)
                {
                    object subObj = DataAccessorUtility.GetValue(obj, "Field", p.Data);
                    // A null field value skips the whole subtree, so none of its IDs appear in the
                    // result.
                    if (subObj != null && p.Children.Items != null)
                    {
                        IDictionary<string, DataValue> subPairs = GetParameters(subObj, p, parameterDefinitions);

                        foreach (string k in subPairs.Keys)
                        {
                            if (!pairs.Keys.Contains(k))
                            {
                                pairs.Add(k, subPairs[k]);
                            }
                        }
                    }
                }
                else
                {
                    // The value is read even when the ID is already present, in which case it is
                    // discarded.
                    valueObj = GetValue(obj, p.Type, p.Data, p);

                    if (!pairs.Keys.Contains(p.ID))
                    {
                        dataValue = new DataValue();
                        dataValue.Value = valueObj;
                        dataValue.Unit = p.Unit;
                        dataValue.IsReferenceType = p.IsReferenceType;
                        if (parameterDefinitions != null)
                        {
                            // A non-null definition for the ID supplies the display text; a null
                            // entry, or a null definitions map, falls back to the raw ID.
                            if (parameterDefinitions[p.ID] != null)
                            {
                                dataValue.Description = TriPlusIIMethodData.GetParameterDisplay(parameterDefinitions[p.ID]);
                            }
                            else
                            {
                                dataValue.Description = p.ID;
                            }
                        }
                        else
                        {
                            dataValue.Description = p.ID;
                        }

                        pairs.Add(p.ID, dataValue);
                    }
                }
            }

            return pairs;
        }

        /// <summary>
        /// Forwards to DataAccessorUtility.GetValue with the item's Type as the accessor kind and
        /// its Data as the member name.
        /// </summary>
        private static object GetValue(object obj, string type, string name, ItemValue para)
        {
            object value = DataAccessorUtility.GetValue(obj, type, name);

            return value;
        }

        /// <summary>
        /// Builds the catalog under m_lock. Any exception is logged and swallowed, leaving the
        /// catalog as far as it got.
        /// </summary>
        private static void InitMethodItemDefsValue()
        {
            try
            {
                lock (m_lock)
                {
                    m_methodItemDefsValue = new ItemsValue();

                    // If no resource is embedded under this name, the stream is null, the
                    // StreamReader constructor throws, and the catch below logs it. That leaves
                    // the catalog empty and without the generated lists.
                    string path = "TriPlusII.Common.TriPlusII.MethodDataDefinition.xml";
                    StreamReader r = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream(path));
                    if (r != null)
                    {
                        string strXml = r.ReadToEnd();
                        if (!string.IsNullOrEmpty(strXml))
                        {
                            // Deserialization replaces the empty placeholder with the items from
                            // the XML.
                            m_methodItemDefsValue = (ItemsValue)ValueObjectBase.Deserialize(typeof(ItemsValue), strXml);

                            if (m_methodItemDefsValue != null)
                            {
                                m_methodItemDefsValue.FinalSerializer();
                            }
                        }
                    }
                    else
                    {
                        LogUtility.LogMessage("Wrong path: " + path);
                    }

                    // The generated lists are appended after the XML items; since lookups return
                    // the first ID match, an XML item with the same ID would be found instead.
                    ItemValue value = CreateItemValue("Liquids_Syringe_Types", null);
                    m_methodItemDefsValue.Items.Add(value);

                    // Each syringe-type ID joins a volume and a suffix, and the suffix fixes the
                    // NeedleLength child: every _57 entry gets 45 and every _85 entry gets 73. For
                    // example, 5_85 gets Volume 5, NeedleLength 73, MaxAspirateFlowRate 25 and
                    // MaxDispenseFlowRate 50. Only the 0.5 key and volume go through DoubleFormat;
                    // the others are literal strings.
                    string k0_5 = string.Format(NumberGeneratorUtility.DoubleFormat, 0.5);
                    string k0_5_57 = k0_5 + "_57";
                    AddSyringeTypeItem(value, k0_5_57, k0_5, "45", "10", "10");
                    string k0_5_85 = k0_5 + "_85";
                    AddSyringeTypeItem(value, k0_5_85, k0_5, "73", "10", "10");

                    string k1_57 = "1_57";
                    AddSyringeTypeItem(value, k1_57, "1", "45", "20", "20");
                    string k1_85 = "1_85";
                    AddSyringeTypeItem(value, k1_85, "1", "73", "20", "20");

                    string k5_57 = "5_57";
                    AddSyringeTypeItem(value, k5_57, "5", "45", "25", "50");
                    string k5_85 = "5_85";
                    AddSyringeTypeItem(value, k5_85, "5", "73", "25", "50");

                    string k10_57 = "10_57";
                    AddSyringeTypeItem(value, k10_57, "10", "45", "25", "100");
                    string k10_85 = "10_85";
                    AddSyringeTypeItem(value, k10_85, "10", "73", "25", "100");

                    string k25_57 = "25_57";
                    AddSyringeTypeItem(value, k25_57, "25", "45", "25", "225");
                    string k25_85 = "25_85";
                    AddSyringeTypeItem(value, k25_85, "25", "73", "25", "225");

                    string k50_57 = "50_57";
                    AddSyringeTypeItem(value, k50_57, "50", "45", "125", "900");
                    string k50_85 = "50_85";
                    AddSyringeTypeItem(value, k50_85, "50", "73", "125", "900");

                    string k100_57 = "100_57";
                    AddSyringeTypeItem(value, k100_57, "100", "45", "125", "900");
                    string k100_85 = "100_85";
                    AddSyringeTypeItem(value, k100_85, "100", "73", "125", "900");

                    string k250_57 = "250_57";
                    AddSyringeTypeItem(value, k250_57, "250", "45", "125", "2000");
                    string k250_85 = "250_85";
                    AddSyringeTypeItem(value, k250_85, "250", "73", "125", "2000");

                    string k500_57 = "500_57";
                    AddSyringeTypeItem(value, k500_57, "500", "45", "250", "2000");
                    string k500_85 = "500_85";
                    AddSyringeTypeItem(value, k500_85, "500", "73", "250", "2000");

                    string k1000_57 = "1000_57";
                    AddSyringeTypeItem(value, k1000_57, "1000", "45", "500", "2000");
                    string k1000_85 = "1000_85";
                    AddSyringeTypeItem(value, k1000_85, "1000", "73", "500", "2000");

                    string k10000_57 = "10000_57";
                    AddSyringeTypeItem(value, k10000_57, "10000", "45", "1000", "2000");
                    string k10000_85 = "10000_85";
                    AddSyringeTypeItem(value, k10000_85, "10000", "73", "1000", "2000");

                    string k2500_57 = "2500_57";
                    AddSyringeTypeItem(value, k2500_57, "2500", "45", "1000", "100");
                    string k2500_85 = "2500_85";
                    AddSyringeTypeItem(value, k2500_85, "2500", "73", "1000", "100");

                    string k5000_57 = "5000_57";
                    AddSyringeTypeItem(value, k5000_57, "5000", "45", "1000", "100");
                    string k5000_85 = "5000_85";
                    AddSyringeTypeItem(value, k5000_85, "5000", "73", "1000", "100");




                    // Volume lists hold children with an empty ID and the formatted volume as
                    // Data, since CreateItemValue leaves ID unset for a null id.
                    value = CreateItemValue("Liquids_Syringe_Volumes", null);
                    m_methodItemDefsValue.Items.Add(value);

                    string s0_5 = string.Format(NumberGeneratorUtility.DoubleFormat, 0.5);
                    AddItemValue(value, null, s0_5);
                    string s1 = string.Format(NumberGeneratorUtility.DoubleFormat, 1);
                    AddItemValue(value, null, s1);
                    string s5 = string.Format(NumberGeneratorUtility.DoubleFormat, 5);
                    AddItemValue(value, null, s5);
                    string s10 = string.Format(NumberGeneratorUtility.DoubleFormat, 10);
                    AddItemValue(value, null, s10);
                    string s25 = string.Format(NumberGeneratorUtility.DoubleFormat, 25);
                    AddItemValue(value, null, s25);
                    string s50 = string.Format(NumberGeneratorUtility.DoubleFormat, 50);
                    AddItemValue(value, null, s50);
                    string s100 = string.Format(NumberGeneratorUtility.DoubleFormat, 100);
                    AddItemValue(value, null, s100);
                    string s250 = string.Format(NumberGeneratorUtility.DoubleFormat, 250);
                    AddItemValue(value, null, s250);
                    string s500 = string.Format(NumberGeneratorUtility.DoubleFormat, 500);
                    AddItemValue(value, null, s500);
                    string s1000 = string.Format(NumberGeneratorUtility.DoubleFormat, 1000);
                    AddItemValue(value, null, s1000);
                    string s10000 = string.Format(NumberGeneratorUtility.DoubleFormat, 10000);
                    AddItemValue(value, null, s10000);


                    // This list starts at 5 and stops at 1000.
                    value = CreateItemValue("Liquids_Syringe_Volumes_85", null);
                    m_methodItemDefsValue.Items.Add(value);

                    string s5_85 = string.Format(NumberGeneratorUtility.DoubleFormat, 5);
                    AddItemValue(value, null, s5_85);
                    string s10_85 = string.Format(NumberGeneratorUtility.DoubleFormat, 10);
                    AddItemValue(value, null, s10_85);
                    string s25_85 = string.Format(NumberGeneratorUtility.DoubleFormat, 25);
                    AddItemValue(value, null, s25_85);
                    string s50_85 = string.Format(NumberGeneratorUtility.DoubleFormat, 50);
                    AddItemValue(value, null, s50_85);
                    string s100_85 = string.Format(NumberGeneratorUtility.DoubleFormat, 100);
                    AddItemValue(value, null, s100_85);
                    string s250_85 = string.Format(NumberGeneratorUtility.DoubleFormat, 250);
                    AddItemValue(value, null, s250_85);
                    string s500_85 = string.Format(NumberGeneratorUtility.DoubleFormat, 500);
                    AddItemValue(value, null, s500_85);
                    string s1000_85 = string.Format(NumberGeneratorUtility.DoubleFormat, 1000);
                    AddItemValue(value, null, s1000_85);



                    // Three headspace volumes: 1, 2.5 and 5.
                    value = CreateItemValue("Headspace_Syringe_Volumes", null);
                    m_methodItemDefsValue.Items.Add(value);

                    string s1_hs = string.Format(NumberGeneratorUtility.DoubleFormat, 1);
                    AddItemValue(value, null, s1_hs);

                    string s2_5_hs = string.Format(NumberGeneratorUtility.DoubleFormat, 2.5);
                    AddItemValue(value, null, s2_5_hs);

                    string s5_hs = string.Format(NumberGeneratorUtility.DoubleFormat, 5);
                    AddItemValue(value, null, s5_hs);

                    // Same volumes as Liquids_Syringe_Volumes except 10000.
                    value = CreateItemValue("Liquids_Syringe_Volumes_LS", null);
                    m_methodItemDefsValue.Items.Add(value);

                    string s0_5_s = string.Format(NumberGeneratorUtility.DoubleFormat, 0.5);
                    AddItemValue(value, null, s0_5_s);
                    string s1_s = string.Format(NumberGeneratorUtility.DoubleFormat, 1);
                    AddItemValue(value, null, s1_s);
                    string s5_s = string.Format(NumberGeneratorUtility.DoubleFormat, 5);
                    AddItemValue(value, null, s5_s);
                    string s10_s = string.Format(NumberGeneratorUtility.DoubleFormat, 10);
                    AddItemValue(value, null, s10_s);
                    string s25_s = string.Format(NumberGeneratorUtility.DoubleFormat, 25);
                    AddItemValue(value, null, s25_s);
                    string s50_s = string.Format(NumberGeneratorUtility.DoubleFormat, 50);
                    AddItemValue(value, null, s50_s);
                    string s100_s = string.Format(NumberGeneratorUtility.DoubleFormat, 100);
                    AddItemValue(value, null, s100_s);
                    string s250_s = string.Format(NumberGeneratorUtility.DoubleFormat, 250);
                    AddItemValue(value, null, s250_s);
                    string s500_s = string.Format(NumberGeneratorUtility.DoubleFormat, 500);
                    AddItemValue(value, null, s500_s);
                    string s1000_s = string.Format(NumberGeneratorUtility.DoubleFormat, 1000);
                    AddItemValue(value, null, s1000_s);


                }
            }
            catch (Exception ex)
            {
                LogUtility.LogError(ex);
            }
        }

        /// <summary>
        /// Adds one syringe-type node under parent with ID id and four children holding the given
        /// strings, in the order Volume, NeedleLength, MaxAspirateFlowRate, MaxDispenseFlowRate.
        /// </summary>
        private static void AddSyringeTypeItem(ItemValue parent, string id, string value0, string value1, string value2, string value3)
        {
            ItemValue v = AddItemValue(parent, id, null);
            AddItemValue(v, "Volume", value0);
            AddItemValue(v, "NeedleLength", value1);
            AddItemValue(v, "MaxAspirateFlowRate", value2);
            AddItemValue(v, "MaxDispenseFlowRate", value3);
        }

        /// <summary>
        /// A null or empty id or data leaves that field at its default empty string, so ID and Data
        /// are not null on an item made here.
        /// </summary>
        private static ItemValue CreateItemValue(string id, string data)
        {
            ItemValue v = new ItemValue();
            if (!string.IsNullOrEmpty(id))
            {
                v.ID = id;
            }
            if (!string.IsNullOrEmpty(data))
            {
                v.Data = data;
            }

            return v;
        }

        /// <summary>
        /// Returns the new child so callers can nest further items under it.
        /// </summary>
        private static ItemValue AddItemValue(ItemValue parent, string id, string data)
        {
            ItemValue v = CreateItemValue(id, data);
            parent.Children.Items.Add(v);
            return v;
        }
    }
}
