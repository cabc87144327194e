/*
 * Carries the new sample state to StateChanged handlers. The value is fixed at construction and
 * read through NewState.
 */
using System;
using Agilent.InstrumentControl.Interface;
using Mivotor.Chromeleon.Symbols;

namespace Agilent.ICF.Driver
{
    public class StateChangedEventArgs : EventArgs
    {
        private ESampleState m_newState;

        public StateChangedEventArgs(ESampleState newState)
        {
            m_newState = newState;
        }

        public ESampleState NewState
        {
            get { return m_newState; }
        }
    };
}
