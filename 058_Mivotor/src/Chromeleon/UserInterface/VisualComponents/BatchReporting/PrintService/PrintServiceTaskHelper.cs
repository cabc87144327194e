using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Print;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using log4net;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.BatchReporting.PrintService
{
    public static class PrintServiceTaskHelper
    {
        #region Private Members

        internal class PrintJob
        {
            public PrintJob(Uri reportUri, string printerAlias)
            {
                ReportUri = reportUri;
                PrinterAlias = printerAlias;
            }

            public Uri ReportUri { get; set; }

            public string PrinterAlias { get; set; }
        }

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(PrintServiceTaskHelper));
        /// <summary>
        /// Guards s_RunningJob, s_Timer and the queue together; every method that reads or changes
        /// any of them takes this lock.
        /// </summary>
        private static readonly Queue<PrintJob> s_PrintQueue = new Queue<PrintJob>();
        private static PrintJob s_RunningJob;
        private static Timer s_Timer;

        #endregion

        /// <summary>
        /// Always returns true: the job is only queued here and printed later on a worker thread,
        /// so print failures never reach the caller.
        /// </summary>
        public static bool LaunchPrinting(Uri eReportUri, string printerAlias)
        {
            PrintJob newJob = new PrintJob(eReportUri, printerAlias);

            lock (s_PrintQueue)
            {
                //Add job to queue
                s_PrintQueue.Enqueue(newJob);

                // One polling timer at a time; it fires at once (due 0), then every 5000 ms until
                // the queue drains.
                if (s_Timer == null)
                {
                    s_Timer = new Timer(PrintQueuePolling, null, 0, 5000);
                }
            }

            return true;
        }

        /// <summary>
        /// Determines if there is a running job and if queue should be wait or
        /// that there stop and start the Thread.
        /// </summary>
        /// <param name="state"></param>
        private static void PrintQueuePolling(object state)
        {
            // At most one job runs at a time: a new job is dequeued only after the previous worker
            // has cleared s_RunningJob in its finally block.
            lock (s_PrintQueue)
            {
                //Determine if there is a job in the Queue and if another job is running
                if (s_RunningJob == null && s_PrintQueue.Count > 0)
                {
                    //If Job is running the Queue will wait so we are dequeing the Job
                    s_RunningJob = s_PrintQueue.Dequeue();

                    //Print Job
                    StartPrintJobThread();
                }

                //If printqueue is empty and timer has been previously created
                if ((s_Timer != null) && (s_PrintQueue.Count <= 0))
                {
                    s_Timer.Dispose();
                    s_Timer = null;
                }
            }
        }

        private static void StartPrintJobThread()
        {
            lock (s_PrintQueue)
            {
                Thread printThread = new Thread(LaunchPrintingTask);
                // The print work runs on its own STA thread rather than on the timer's thread-pool
                // thread.
                printThread.SetApartmentState(ApartmentState.STA);

                printThread.Start();
            }
        }

        /// <summary>
        /// Launches and executes PrintEngine from dequeued thread.  Calls the print method of PrintEngine to print tests.
        /// After printing resets the Task so the next job can print.
        /// </summary>
        private static void LaunchPrintingTask()
        {
            // Read without the lock; this relies on the poller having set s_RunningJob before it
            // started this thread.
            PrintJob task = s_RunningJob;
            try
            {
                // Report lookups through ItemCache happen inside this scope.
                using (new CacheScope(new ItemCache()))
                {
                    IElectronicReport report;

                    if (!ItemCache.TryGetItem(task.ReportUri, out report))
                    {
                        s_Log.ErrorFormat("Electronic report does not exist - {0}", task.ReportUri);
                        // Caught below and only logged, so a missing report drops the job without
                        // stopping the queue.
                        throw new ArgumentException(string.Format("Electronic Report does not exist: {0}", task.ReportUri));
                    }

                    //Create the printer settings and grab the printer information from the print job
                    PrinterSettings printerSettings = new PrinterSettings();

                    // With no alias, the PrinterSettings default printer is used.
                    if (task.PrinterAlias != null)
                    {
                        s_Log.DebugFormat("Printer alias = {0}", task.PrinterAlias);
                        printerSettings.PrinterName = PrintServiceHelper.GetRealPrinterNameFromAlias(task.PrinterAlias);
                    }

                    s_Log.DebugFormat("Printing to {0}", printerSettings.PrinterName);

                    var definition = Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition.Utilities.CreateElectronicReportDefinition(report);

                    // Print the e-report
                    BatchPrintEngine printEngine = new BatchPrintEngine();
                    printEngine.Print(definition, printerSettings);
                }
            }
            catch (Exception ex)
            {
                s_Log.Error("Error printing on Print Service", ex);
            }
            finally
            {
                //Completed Print Job so reset thread
                lock (s_PrintQueue)
                {
                    // Clearing this in finally lets the next poll start the next job even when
                    // printing threw.
                    s_RunningJob = null;
                }
            }
        }
    }
}
