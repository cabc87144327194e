/*
 * Collects a GC method's runtime events, up to MAX_EVENTS, drops exact duplicates and hands them
 * to the method sorted by run time. SetGCMethod must be called before UpdateGCEventsToMethod,
 * which replaces the method's VolatileRuntimeEvents with a new array. ClearGCEvents empties the
 * list but keeps the method.
 */
using Agilent.Analytical.WS7890.Client;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GC7890Driver
{
    class GCEventManager
    {
        private const int MAX_EVENTS = 500;
        private MethodGC m_GCMethod;
        List<RuntimeEvent> m_RuntimeEventList = new List<RuntimeEvent>(MAX_EVENTS);
        public int MaxEvents { get { return MAX_EVENTS; } }

        internal void SetGCMethod(MethodGC method)
        {
            this.m_GCMethod = method;
        }

        internal void ClearGCEvents()
        {
            this.m_RuntimeEventList.Clear();
        }

        internal void UpdateGCEventsToMethod()
        {
            // List.Sort is not stable, so events that share a RunTime may change their relative
            // order.
            m_RuntimeEventList.Sort((x, y) => { if (x.RunTime < y.RunTime) return -1; else if (x.RunTime > y.RunTime) return 1; else return 0; });
            m_GCMethod.VolatileRuntimeEvents = m_RuntimeEventList.ToArray<RuntimeEvent>();
        }
        
        internal bool AddEvent(RuntimeEvent runtimeEvent)
        {
            bool bSuccess = false;
            // A duplicate matching in all five fields counts as success without being stored
            // again; false comes only when the list already holds 500 events.
            if (m_RuntimeEventList.Exists(item => item.ModuleMsg == runtimeEvent.ModuleMsg &&
                                        item.Position == runtimeEvent.Position &&
                                        item.RunTime == runtimeEvent.RunTime &&
                                        item.Type == runtimeEvent.Type &&
                                        item.Value == runtimeEvent.Value))
                bSuccess = true;
            else
            {
                if (m_RuntimeEventList.Count < MAX_EVENTS)
                {
                    m_RuntimeEventList.Add(runtimeEvent);
                    bSuccess = true;
                }
            }
            return bSuccess;
        }
    }
}
