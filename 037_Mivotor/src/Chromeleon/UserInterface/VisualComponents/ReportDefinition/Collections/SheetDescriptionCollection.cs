/*
 * Keeps one report definition's sheet descriptions in order and ties each to that report: Add
 * appends through Insert, which sets the sheet's Parent to the report, and Remove sets Parent back
 * to null. Sheets can be found by position, by reference or by name. Name lookups walk the list
 * from the start.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;

using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections
{
    class SheetDescriptionCollection : ISheetDescriptionCollection
    {
        readonly IList<ISheetDescription> m_List;
        readonly IReportDefinition m_ReportDefinition;

        public SheetDescriptionCollection(IReportDefinition reportDefinition)
        {
            m_ReportDefinition = reportDefinition;
            m_List = new List<ISheetDescription>();
        }

        public void Add(ISheetDescription sheetDescription)
        {
            // Appending is inserting at Count, so Add shares Insert's step of setting Parent.
            Insert(this.Count, sheetDescription);
        }

        public void Remove(ISheetDescription sheetDescription)
        {
            m_List.Remove(sheetDescription);
            var item = sheetDescription as SheetDescription;
            // With Parent null, SheetSetup treats this sheet as belonging to no report.
            item.Parent = null;
        }

        public void Insert(int index, ISheetDescription sheetDescription)
        {
            m_List.Insert(index, sheetDescription);
            var item = sheetDescription as SheetDescription;
            item.Parent = m_ReportDefinition;
        }

        public void Clear()
        {
            m_List.Clear();
        }

        public int Count
        {
            get { return m_List.Count; }
        }

        public bool Contains(ISheetDescription sheet)
        {
            return m_List.Contains(sheet);
        }

        public bool ContainsKey(string name)
        {
            foreach (ISheetDescription item in this)
            {
                // The comparison is exact and case-sensitive, and the loop stops at the first
                // match.
                if (item.Name.Equals(name))
                    return true;
            }

            return false;
        }

        public ISheetDescription this[string name]
        {
            get
            {
                // If names repeat, the first sheet in list order is returned. A missing name
                // throws ArgumentException instead of returning null.
                foreach (ISheetDescription item in this)
                {
                    if (item.Name.Equals(name))
                        return item;
                }
                var message = string.Format(CultureInfo.CurrentCulture, Resources.SheetDescriptionCollection_UnknownSheet, name);
                throw new ArgumentException(message);
            }
        }

        public ISheetDescription this[int index]
        {
            get
            {
                // An index outside 0 to Count - 1 throws from the underlying list.
                return m_List[index];
            }
        }

        public int IndexOf(ISheetDescription sheet)
        {
            return m_List.IndexOf(sheet);
        }

        public IEnumerator<ISheetDescription> GetEnumerator()
        {
            return m_List.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_List.GetEnumerator();
        }
    }
}
