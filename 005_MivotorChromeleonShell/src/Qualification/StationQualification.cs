using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.Qualification
{
    /// <summary>
    /// The qualification of the station (this client), started from the console's menu: the user
    /// picks where its qualification sequence goes, the sequence is made there, and
    /// <see cref="DataItemGenerated"/> names it so the console shows it.
    /// Written from its callers in 005 (ShellForm): they give the owner window, the run and the
    /// event with the generated item; the checks the qualification runs are given by no file.
    /// </summary>
    public class StationQualification
    {
        private readonly IWin32Window m_Owner;

        public StationQualification(IWin32Window owner)
        {
            m_Owner = owner;
        }

        /// <summary>Raised with the address of the sequence the qualification made.</summary>
        public event EventHandler<DataItemEventArgs> DataItemGenerated;

        /// <summary>Asks for the location of the qualification sequence and makes it; nothing is made on cancel.</summary>
        public void PerformQualification()
        {
            Uri sequenceUrl = InstrumentQualification.CreateQualificationSequence(m_Owner, "Station Qualification " + Environment.MachineName, null);
            if (sequenceUrl != null)
                DataItemGenerated?.Invoke(this, new DataItemEventArgs(sequenceUrl));
        }
    }
}
