/*
 * Holds a set of month days as strings, either day numbers or the word Last, in a list that is the
 * serialized member. Select validates and de-duplicates input, while Deselect and IsSelectedDay
 * match the stored text exactly. Today and Tomorrow build single-day sets from the local clock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    [CmDataContract]
    public class DaysOfMonth
    {
        /// <summary>
        /// The pattern is unanchored, so IsMatch only proves that some part of the text is a day or
        /// Last; Select adds the stricter checks.
        /// </summary>
        readonly Regex m_Regex;

        [CmDataMember(MemberName = "SelectedDays", IsRequired = true)]
        readonly List<String> m_SelectedDays;

        public DaysOfMonth()
        {
            m_Regex = new Regex(@"[1-9]|[1-2][0-9]|3[0-1]|Last");
            m_SelectedDays = new List<String>(32);
        }

        public ICollection SelectedDays
        {
            get { return m_SelectedDays; }
        }

        /// <summary>
        /// Bad input is silently ignored; a null day throws from Trim.
        /// </summary>
        public void Select(String day)
        {
            // Checks run on the trimmed text, and the trimmed text is what gets stored and compared.
            String stringDay = day.Trim();

            if (!m_Regex.IsMatch(stringDay))
            {
                return;
            }

            // Removing the first match must leave nothing: "Last" becomes empty and is kept, while
            // "Last2" leaves "2" and is dropped.
            if (stringDay.StartsWith("Last"))
            {
                String lastDayNumber = m_Regex.Replace(stringDay, "", 1);
                if (lastDayNumber.Length > 0)
                {
                    return;
                }
            }
            else
            {
                int dayNumber;
                // Parsing applies the real range: "32" passes the pattern through its "3" but
                // fails here, while "07" parses to 7 and is stored as "07".
                if (!Int32.TryParse(stringDay, out dayNumber) || dayNumber < 1 || dayNumber > 31)
                {
                    return;
                }
            }

            if (!m_SelectedDays.Contains(stringDay))
            {
                m_SelectedDays.Add(stringDay);
            }
        }

        public void Deselect(String day)
        {
            if (m_SelectedDays.Contains(day))
            {
                m_SelectedDays.Remove(day);
            }
        }

        public bool IsSelectedDay(String day)
        {
            return m_SelectedDays.Contains(day);
        }

        public static DaysOfMonth Today()
        {
            var today = new DaysOfMonth();
            today.None();

            today.Select(DateTime.Now.Day.ToString());

            return today;
        }

        public static DaysOfMonth Tomorrow()
        {
            var tomorrow = new DaysOfMonth();
            tomorrow.None();

            tomorrow.Select(DateTime.Now.AddDays(1).Day.ToString());

            return tomorrow;
        }

        public void None()
        {
            m_SelectedDays.Clear();
        }
    }
}
