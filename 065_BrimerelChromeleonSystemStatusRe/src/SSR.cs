/*
 * Declares the shared contracts for a system status report wizard: a status enum for report
 * events, a context interface carrying folders, the report selection, the summary log, mode and
 * error flags and an audit-trail day count, and a control interface that receives that context.
 * The context's UpdateSummary event uses the delegate declared at the end.
 */
using System.Resources;
using System.Collections.Generic;
using System.Windows.Forms;

using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.UserManager.UserInterface;
using Microsoft.Win32;
using Syncfusion.Windows.Forms;

using System.Security.Cryptography;

namespace Brimerel.Chromeleon.SystemStatusReport
{
    public enum EventStatus
    {
        Requested,
        NotRequested,
        Executing,
        Cancelled,
        Succeeded,
        NotPresent,
        Failed
    };

    internal interface ISsrWizardContext
    {
        event SSREventHandler UpdateSummary;

        string BaseReportsFolder
        {
            set;
            get;
        }

        /// <summary>
        /// Keyed by string, with one boolean flag per entry.
        /// </summary>
        Dictionary<string, bool> RequiredReports
        {
            set;
            get;
        }

        string ReportsFolder
        {
            set;
            get;
        }

        ReportsSummaryLog LogFile
        {
            set;
            get;
        }

        bool Interactive
        {
            set;
            get;
        }

        bool HasErrors
        {
            set;
            get;
        }

        int InstrumentAuditTrailDays
        {
            set;
            get;
        }


        void ClearErrors();

    }

    internal interface ISsrWizardControl
    {
        /// <summary>
        /// Hands a control the context object whose properties and event it works with.
        /// </summary>
        void Initialize(ISsrWizardContext context);
    }
    /// <summary>
    /// Follows the sender-plus-arguments event pattern and is the type of the context's
    /// UpdateSummary event.
    /// </summary>
    public delegate void SSREventHandler(object sender, SSREventArgs e);
}
