/*
 * Keeps a set of months in two linked stores: the serialized list of adapter objects and a
 * dictionary from the month enum to those same objects. Every public query or change first calls
 * Initialize, which rebuilds the dictionary from the list when it is empty, as it is right after
 * deserialization. Add and Remove always touch both stores with one shared adapter instance.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    [CmDataContract]
    public class MonthsOfYear
    {
        [CmDataMember(MemberName = "SelectedMonths", IsRequired = true)]
        readonly List<SerializationAdapter.MonthOfYear> m_SelectedMonths;
        /// <summary>
        /// Lookup index keyed by month; its values are the very objects held in m_SelectedMonths.
        /// </summary>
        readonly IDictionary<Data.MonthOfYear, SerializationAdapter.MonthOfYear> m_Months;

        public MonthsOfYear()
        {
            m_SelectedMonths = new List<SerializationAdapter.MonthOfYear>();
            m_Months = new Dictionary<Data.MonthOfYear, SerializationAdapter.MonthOfYear>();
        }

        /// <summary>
        /// Live key view of the dictionary, not a copy of the selection.
        /// </summary>
        public ICollection<Data.MonthOfYear> SelectedMonths
        {
            get
            {
                Initialize();
                return m_Months.Keys;
            }
        }

        public static MonthsOfYear All()
        {
            var allMonths = new MonthsOfYear();

            // Selects every value of the month enum; Select skips months already present, so the
            // loop cannot add duplicates.
            foreach (MonthOfYear eachMonth in Enum.GetValues(typeof(MonthOfYear)))
            {
                allMonths.Select(eachMonth);
            }

            return allMonths;
        }

        public void Select(Data.MonthOfYear monthOfYear)
        {
            if (Contains(monthOfYear))
            {
                return;
            }

            Add(monthOfYear);
        }

        void Add(Data.MonthOfYear monthOfYear)
        {
            var serializableMonthOfYear = new SerializationAdapter.MonthOfYear(monthOfYear);
            m_Months.Add(monthOfYear, serializableMonthOfYear);
            m_SelectedMonths.Add(serializableMonthOfYear);
        }

        bool Contains(Data.MonthOfYear monthOfYear)
        {
            Initialize();
            return m_Months.ContainsKey(monthOfYear);
        }

        void Initialize()
        {
            // fill months from m_SelectedMonths only if list is empty
            if (m_Months.Count != 0)
            {
                return;
            }

            // A month listed twice in deserialized data would make Dictionary.Add throw here.
            foreach (var selectedMonth in m_SelectedMonths)
            {
                m_Months.Add(selectedMonth.Value, selectedMonth);
            }
        }

        public void Deselect(Data.MonthOfYear monthOfYear)
        {
            if (!Contains(monthOfYear))
            {
                return;
            }

            Remove(monthOfYear);
        }

        void Remove(Data.MonthOfYear monthOfYear)
        {
            // Looked up before removal so that the list can drop the same adapter object by
            // reference.
            var serializableMonthOfYear = m_Months[monthOfYear];
            m_Months.Remove(monthOfYear);
            m_SelectedMonths.Remove(serializableMonthOfYear);
        }

        public bool IsSelectedMonth(Data.MonthOfYear monthOfYear)
        {
            return Contains(monthOfYear);
        }

        public void None()
        {
            m_Months.Clear();
            m_SelectedMonths.Clear();
        }
    }
}
