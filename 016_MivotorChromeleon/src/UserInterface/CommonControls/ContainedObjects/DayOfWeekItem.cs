/*
 * Wraps a DayOfWeek so that lists and combo boxes can show its localized name through ToString.
 */
using System;
using System.Resources;
using Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects.Properties;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    public class DayOfWeekItem
    {
        private readonly ResourceManager m_ResourceManager;
        private readonly DayOfWeek m_DayOfWeek;

        public DayOfWeekItem(DayOfWeek dayOfWeek)
        {
            // Each item builds its own ResourceManager over the same resources as the generated
            // Resources class.
            m_ResourceManager =  new ResourceManager(Resources.ResourceManager.BaseName, typeof (Resources).Assembly);
            m_DayOfWeek = dayOfWeek;
        }

        public DayOfWeek DayOfWeek { get { return m_DayOfWeek; } }

        public override string ToString()
        {
            // The key is DOW followed by the enum name, so DayOfWeek.Monday looks up DOWMonday for
            // the current UI culture.
            return m_ResourceManager.GetString(string.Format("DOW{0}",m_DayOfWeek));
        }
    }

}
