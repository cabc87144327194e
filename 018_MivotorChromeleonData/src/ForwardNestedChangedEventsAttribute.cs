/*
 * Marks a property with a flag saying whether change events from the object it holds are
 * forwarded. It may appear once per property and is inherited by overrides.
 */
using System;

namespace Mivotor.Chromeleon.Data
{
  [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = false)]
  internal sealed class ForwardNestedChangedEventsAttribute : Attribute
  {
    private readonly bool m_ForwardEvents;

    public ForwardNestedChangedEventsAttribute(bool forwardEvents)
    {
      m_ForwardEvents = forwardEvents;
    }

    public bool ForwardEvents
    {
      get { return m_ForwardEvents; }
    }
  }
}
