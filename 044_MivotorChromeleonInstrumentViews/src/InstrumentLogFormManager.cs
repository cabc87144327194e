/*
 * Keeps one manager that opens instrument log forms. When a form already shows a log with the same
 * Id, that form is shown again; otherwise a new form is created, registered and shown.
 */
using Mivotor.Chromeleon.Data;
using System;

namespace Mivotor.Chromeleon.InstrumentViews
{
    /// <summary>
    /// Manager responsible for opening and closing instrument log forms.
    /// </summary>
    internal class InstrumentLogFormManager : FormManager<InstrumentLogForm>
    {
        /// <summary>
        /// Guards lazy creation so concurrent first calls share one instance.
        /// </summary>
        private static object m_LockObject = new object();
        private static InstrumentLogFormManager m_Instance;

        /// <summary>
        /// Gets the instance of Instrument Log form manager.
        /// </summary>
        public static InstrumentLogFormManager Instance
        {
            get
            {
                lock (m_LockObject)
                {
                    if (m_Instance == null)
                    {
                        m_Instance = new InstrumentLogFormManager();
                        HasInstance = true;
                    }
                    return m_Instance;
                }
            }
        }

        public void ShowInstrumentLog(IAuditTrail instrumentLog, string title)
        {
            if (instrumentLog == null)
                throw new ArgumentNullException("instrumentLog");

            // Forms are matched by log Id, not by reference, so a different object for the same
            // log reuses the open form and keeps its old Title.
            var form = FindForm(item => item.InstrumentLog != null &&
                        item.InstrumentLog.Id == instrumentLog.Id);

            if (form == null)
            {
                form = new InstrumentLogForm();
                form.Title = title;
                // Title and log are set before AddForm and ShowForm, so the form's OnLoad sees
                // both.
                form.InstrumentLog = instrumentLog;

                AddForm(form);
            }
            ShowForm(form);
        }
    }
}
