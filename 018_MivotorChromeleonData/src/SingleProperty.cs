/*
 * Wraps a reflected property so callers can read its name and value through IPropertyAccessor;
 * GetValue passes no index arguments, so it reads non-indexed properties.
 */
using System.Reflection;

namespace Mivotor.Chromeleon.Data
{
    public class SingleProperty : IPropertyAccessor
    {
        readonly PropertyInfo m_PropertyInfo;

        internal SingleProperty(PropertyInfo property)
        {
            m_PropertyInfo = property;
        }

        public string Name
        {
            get { return m_PropertyInfo.Name; }
        }

        public object GetValue(object obj)
        {
            return m_PropertyInfo.GetValue(obj, null);
        }
    }
}
