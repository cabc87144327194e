using System;
using System.ComponentModel;
using Mivotor.Chromeleon.Instruments.Client;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>
    /// A component that holds a screen's access to the instruments: the instrument access the screen
    /// looks instruments up with, and which instrument (Uri) it connects to with which demands.
    /// </summary>
    public class InstrumentConnectionManager : Component
    {
        private IInstrumentAccess m_InstrumentAccess;

        public InstrumentConnectionManager()
        {
        }

        public InstrumentConnectionManager(IContainer container)
            : this()
        {
            if (container != null)
                container.Add(this);
        }

        /// <summary>The instrument access of the screen (created on first use).</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IInstrumentAccess InstrumentAccess
        {
            get
            {
                if (m_InstrumentAccess == null)
                    m_InstrumentAccess = new InstrumentAccess();
                return m_InstrumentAccess;
            }
        }

        /// <summary>What the screen needs of the connected instrument.</summary>
        [DefaultValue(ConnectionDemands.None)]
        public ConnectionDemands ConnectionDemands { get; set; }

        /// <summary>Whether changes of the instrument list leave the connection as it is.</summary>
        [DefaultValue(false)]
        public bool IgnoreInstrumentListChanges { get; set; }

        /// <summary>The application URI of the instrument to connect to, null for none.</summary>
        [DefaultValue(null)]
        public Uri Uri { get; set; }
    }
}
