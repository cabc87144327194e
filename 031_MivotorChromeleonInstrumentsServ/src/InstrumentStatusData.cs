/*
 * Holds one instrument's status: a custom-variable container per device name and the id of the
 * connection that owns printing. The device map is locked on itself and the owner on
 * m_SynchronisationObject, so the two can be used independently. Guid.Empty marks printing as
 * unowned. Acquiring succeeds when printing is free or already held by the same connection, and
 * releasing reports Released or Stolen.
 */
using Mivotor.InstrumentServerInterfaces;
using System;
using System.Collections.Generic;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Exceptions;
using Mivotor.Chromeleon.Common.DataTypes;

namespace Mivotor.Chromeleon.Instruments.Server
{
    using PrintingOwnerState = PrintingOwner;

    internal class InstrumentStatusData
    {
        private readonly Dictionary<string, CustomVariableContainer> m_CustomVariables;
        private readonly object m_SynchronisationObject;
        private Guid m_PrintingOwner;

        /// <summary>
        /// Only the dictionary's initial capacity; more devices can still be added.
        /// </summary>
        private const int CustomVariableDeviceCount = 5;

        public InstrumentStatusData()
        {
            m_CustomVariables = new Dictionary<string, CustomVariableContainer>(CustomVariableDeviceCount);

            m_SynchronisationObject = new object();
            m_PrintingOwner = Guid.Empty;
        }

        public IEnumerable<CustomVariableContainer> CustomVariables
        {
            get
            {
                // The lock is taken when enumeration starts and held until it ends or the
                // enumerator is disposed, so other users of the map wait for the whole time.
                lock (m_CustomVariables)
                {
                    foreach (CustomVariableContainer container in m_CustomVariables.Values)
                        yield return container;
                }
            }
        }

        public Guid PrintingOwner { get { lock (m_SynchronisationObject) return m_PrintingOwner; } }

        public CustomVariableContainer GetCustomVariables(string deviceName)
        {
            if (string.IsNullOrEmpty(deviceName))
                throw new StringArgumentNullOrEmptyException("deviceName");

            CustomVariableContainer container;
            lock (m_CustomVariables)
                m_CustomVariables.TryGetValue(deviceName, out container);
            
            // Null when no container is stored for the device.
            return container;
        }

        public void SetCustomVariables(string deviceName, CustomVariableContainer variables)
        {
            if (string.IsNullOrEmpty(deviceName))
                throw new StringArgumentNullOrEmptyException("deviceName");
            
            lock (m_CustomVariables)
            {
                // Passing null removes the device's container instead of storing a null entry.
                if (variables == null)
                    m_CustomVariables.Remove(deviceName);
                else
                    m_CustomVariables[deviceName] = variables;
            }
        }

        public bool AcquirePrintingOwnership(Guid connectionId)
        {
            bool granted;
            lock (m_SynchronisationObject)
            {
                // For example, with no owner, connection A is granted. A asking again is granted,
                // while connection B is refused until A releases.
                if (m_PrintingOwner == Guid.Empty)
                {
                    m_PrintingOwner = connectionId;
                    granted = true;
                }
                else
                {
                    granted = m_PrintingOwner == connectionId;
                }
            }

            return granted;
        }

        public PrintingOwnerState ReleasePrintingOwnership(Guid connectionId)
        {
            PrintingOwnerState result;
            lock (m_SynchronisationObject)
            {
                if (m_PrintingOwner == connectionId)
                {
                    m_PrintingOwner = Guid.Empty;
                    result = PrintingOwnerState.Released;
                }
                else
                {
                    // Releasing when nobody owns printing counts as Released; when another
                    // connection owns it, the result is Stolen and the owner is left unchanged.
                    result = m_PrintingOwner == Guid.Empty ? PrintingOwnerState.Released : PrintingOwnerState.Stolen;
                }
            }

            return result;
        }
    }
}
