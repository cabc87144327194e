/*
 * Holds selected weeks of a month as strings, "1" to "4" or "Last", in the serialized list. Select
 * validates input and skips duplicates, while Deselect and IsSelectedWeek compare the stored text
 * exactly.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    [CmDataContract]
    public class Weeks
    {   
        readonly Regex m_Regex;

        [CmDataMember(MemberName = "SelectedWeeks", IsRequired = true)]
        readonly List<string> m_SelectedWeeks;

        public Weeks()
        {
            // The pattern is unanchored, so it only shows that the text contains a week number or
            // Last somewhere.
            m_Regex = new Regex(@"[1-4]|Last");
            m_SelectedWeeks = new List<string>(5);
        }

        public System.Collections.ICollection SelectedWeeks
        {
            get { return m_SelectedWeeks; }
        }

        public void Select(string week)
        {
            string stringWeek = week.Trim();

            if (!m_Regex.IsMatch(stringWeek))
            {
                return;
            }

            if (stringWeek.StartsWith("Last"))
            {
                // After the first match is removed nothing may remain, so "Last" is kept and
                // "Last4" is dropped.
                string ord = m_Regex.Replace(stringWeek, "", 1);
                if (ord.Length > 0)
                {
                    return;
                }
            }
            else
            {
                int number;
                // "14" passes the pattern through its "1" but parses to 14 and is rejected; "5"
                // already fails the pattern.
                if (!System.Int32.TryParse(stringWeek, out number) || number < 1 || number > 4)
                {
                    return;
                }
            }

            if (!m_SelectedWeeks.Contains(stringWeek))
            {
                m_SelectedWeeks.Add(stringWeek);
            }
        }

        public void Deselect(string week)
        {
            if (m_SelectedWeeks.Contains(week))
            {
                m_SelectedWeeks.Remove(week);
            }
        }

        public bool IsSelectedWeek(string week)
        {
            return m_SelectedWeeks.Contains(week);
        }
    }
}
