/*
 * Keeps a set of weekdays twice: a list of serialization adapters, which is the serialized member,
 * and a dictionary from System.DayOfWeek to the same adapter objects for lookup. The dictionary is
 * rebuilt lazily from the list, so after deserialization it fills on first use. Select and
 * Deselect update both stores together, and None clears both.
 */
using System;
using System.Collections.Generic;
using Mivotor.Chromeleon.Common.Scheduler.Contracts.Data.SerializationAdapter;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.Common.Scheduler.Contracts.Data
{
    [CmDataContract]
    public class DaysOfWeek
    {
        [CmDataMember(MemberName = "SelectedDays", IsRequired = true)]
        readonly List<SerializationAdapter.DayOfWeek> m_SelectedDays;
        /// <summary>
        /// Lookup index over m_SelectedDays; every value is the same adapter instance that is held
        /// in the list.
        /// </summary>
        readonly IDictionary<System.DayOfWeek, SerializationAdapter.DayOfWeek> m_Days;

        public DaysOfWeek()
        {
            m_SelectedDays = new List<SerializationAdapter.DayOfWeek>(7);
            m_Days = new Dictionary<System.DayOfWeek, SerializationAdapter.DayOfWeek>(7);
        }

        /// <summary>
        /// Returns the dictionary's live key collection, so it reflects later Select and Deselect
        /// calls.
        /// </summary>
        public ICollection<System.DayOfWeek> SelectedDays
        {
            get
            {
                Initialize();
                return m_Days.Keys;
            }
        }

        void Initialize()
        {
            // fill m_days from m_SelectedDays only if m_Days is empty
            if (m_Days.Count != 0)
            {
                return;
            }

            // Assumes the list holds each day at most once; a repeated day would make
            // Dictionary.Add throw.
            foreach (var selectedDay in m_SelectedDays)
            {
                m_Days.Add(selectedDay.Value, selectedDay);
            }
        }

        public void Select(System.DayOfWeek dayOfWeek)
        {
            if (Contains(dayOfWeek))
            {
                return;
            }

            Add(dayOfWeek);
        }

        bool Contains(System.DayOfWeek dayOfWeek)
        {
            Initialize();
            return m_Days.ContainsKey(dayOfWeek);
        }

        void Add(System.DayOfWeek dayOfWeek)
        {
            var serializableDayOfWeek = new SerializationAdapter.DayOfWeek(dayOfWeek);
            m_Days.Add(dayOfWeek, serializableDayOfWeek);
            // The same adapter object goes into both stores, which lets Remove find it in the list
            // by reference.
            m_SelectedDays.Add(serializableDayOfWeek);
        }

        public void Deselect(System.DayOfWeek dayOfWeek)
        {
            if (!Contains(dayOfWeek))
            {
                return;
            }

            Remove(dayOfWeek);
        }

        void Remove(System.DayOfWeek dayOfWeek)
        {
            var serializableDayOfWeek = m_Days[dayOfWeek];
            m_Days.Remove(dayOfWeek);
            m_SelectedDays.Remove(serializableDayOfWeek);
        }

        public void None()
        {
            m_Days.Clear();
            m_SelectedDays.Clear();
        }

        public Boolean IsSelectedDay(System.DayOfWeek dayOfWeek)
        {
            return Contains(dayOfWeek);
        }

        /// <summary>
        /// Built from DateTime.Now, so the result depends on the local clock at the moment of the
        /// call.
        /// </summary>
        public static DaysOfWeek Today()
        {
            var tomorrow = new DaysOfWeek();
            tomorrow.None();

            tomorrow.Select(DateTime.Now.DayOfWeek);

            return tomorrow;
        }

        public static DaysOfWeek Tomorrow()
        {
            var tomorrow = new DaysOfWeek();
            tomorrow.None();

            tomorrow.Select(DateTime.Now.AddDays(1).DayOfWeek);

            return tomorrow;
        }
    }
}
