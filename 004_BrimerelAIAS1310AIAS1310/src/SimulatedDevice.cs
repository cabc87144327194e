/*
 * Simulates an autosampler that answers seven-character text commands beginning with '#'. Each
 * Send method checks and sets a shared busy flag under a lock, returns an acknowledgement string
 * at once, and starts a background thread that steps the status string through timed phases.
 * GetStatus returns that status string. GetMemory reads the command id from m_sRequest, which
 * callers must set first, and answers either with an id-left reply or with an error reply in the
 * id-right layout. SendStandby waits, while holding the lock, for any running inject, wash or
 * recalibrate thread to end before starting its own thread.
 */
using System;
using System.Threading;

namespace Brimerel.AIAS1310.AIAS1310
{
    internal class SimulatedDevice
    {
        #region private fields
        /// <summary>
        /// Makes the busy check-and-set in the Send methods atomic; the worker threads write the
        /// status and flags without taking it.
        /// </summary>
        private readonly object m_Lock = new object();
        private string m_sResponse = string.Empty;
        /// <summary>
        /// Polled through GetStatus; worker threads overwrite it as their phases advance and set it
        /// back to this idle value when they finish.
        /// </summary>
        private string m_sResponseStatus = "#980000";  // StatusMessages.NoErrors;
        /// <summary>
        /// Set by the caller before GetMemory or GenerateResponseError; anything not exactly seven
        /// characters long makes the id extraction fail.
        /// </summary>
        public string m_sRequest = string.Empty;
        private bool m_IsBusy = false;
        /// <summary>
        /// While set, SendStandby only acknowledges and does not stop threads or start another
        /// standby.
        /// </summary>
        private bool m_bStandbyRunning = false;
        private Thread m_ThreadInjecting;
        private Thread m_ThreadStandby;
        private Thread m_ThreadWash;
        private Thread m_ThreadRecalibrating;
        #endregion private fields

        #region private Consts

        /// <summary>
        /// A command is '#', a two-digit id and four more characters, seven in all.
        /// </summary>
        private const byte M_NUM_CHARS_AFTER_CMDID = 4;
        private const byte M_NUM_CHARS_COMMAND = 7;
        private const byte M_NUM_CHARS_CMDID = 2;

        #endregion private Consts

        #region public methodes

        /// <summary>
        /// Get current status of Autosampler
        /// </summary>
        public string GetStatus()
        {
            // send response to Master
            return m_sResponseStatus;
        }

        public string GetMemory()
        {
            ushort commandId;

            // Takes the id from the last two characters, e.g. "#000012" gives 12; the error path
            // below reads characters 1-2 instead.
            if (!ExtractRequestId_Right(m_sRequest, out commandId))
            {
                return string.Empty;
            }

            // judge any prohibited commands sent by host
            switch (commandId)
            {
                // these commands are permitted to send
                case (ushort)CommandId.GetModuleVersion:
                    // Reply is '#', the two-digit id, then the value 1 padded to "0001".
                    m_sResponse = GenerateResponseString_IDLeft((CommandId)commandId, 1);
                    break;

                case (ushort)CommandId.GetMoveTemperature:
                case (ushort)CommandId.GetInjectionTemperature:
                case (ushort)CommandId.GetWashingTemperature:
                case (ushort)CommandId.GetVaporizingTemperature:
                case (ushort)CommandId.GetSerialNumber:
                case (ushort)CommandId.GetCurrentCoordinates:
                case (ushort)CommandId.GetRecalibratingCounter:
                case (ushort)CommandId.GetInjectionCounter:
                case (ushort)CommandId.GetLastInjectionTime:
                case (ushort)CommandId.GetControlBoardVersion:
                    // Reply is '#' and the id padded on the right with zeros, e.g. id 12 gives
                    // "#120000".
                    m_sResponse = GenerateResponseString_IDLeft((CommandId)commandId);
                    break;

                // these commands return error response
                default:
                    // GenerateResponseError reads the id from characters 1-2 of m_sRequest, not
                    // the id the switch used.
                    m_sResponse = GenerateResponseError();
                    break;
            }

            return m_sResponse;
        }

        /// <summary>
        /// Puts the id at the right, e.g. 92 gives "92", padded to "000092", so the reply is
        /// "#000092". A ushort has at most five digits, so the padded id is always six characters
        /// long.
        /// </summary>
        private string GenerateResponseString_IDRight(ushort ui16CommandId)
        {
            string sResponse;
            try
            {
                string sCommandId = ui16CommandId.ToString("00");
                sCommandId = sCommandId.PadLeft(6, '0');
                string response = "#" + sCommandId;

                if (M_NUM_CHARS_COMMAND != response.Length)
                {
                    return string.Empty;
                }

                sResponse = response;
            }
            catch (Exception)
            {
                sResponse = string.Empty;
            }

            return sResponse;
        }

        /// <summary>
        /// The byte is padded to four digits, e.g. 7 gives "0007". No length check is made, so an
        /// id of three or more digits gives a reply longer than seven characters.
        /// </summary>
        public string GenerateResponseString_IDLeft(CommandId eCommandId, Byte value)
        {
            string sResponse = string.Empty;

            try
            {
                string sValue = value.ToString("");
                string sCommandId = ((int)eCommandId).ToString("00");

                sValue = sValue.PadLeft(M_NUM_CHARS_AFTER_CMDID, '0');

                sResponse = "#" + sCommandId + sValue;
            }
            catch (Exception)
            {
                sResponse = string.Empty;
            }

            return sResponse;
        }

        /// <summary>
        /// PadRight does not shorten the string, so an id whose text is longer than six characters
        /// makes the length check fail and returns empty.
        /// </summary>
        private string GenerateResponseString_IDLeft(CommandId eCommandId)
        {
            string sResponse;
            try
            {
                string sCommandId = ((int)eCommandId).ToString("00");
                sCommandId = sCommandId.PadRight(6, '0');
                string response = "#" + sCommandId;

                if (M_NUM_CHARS_COMMAND != response.Length)
                {
                    return string.Empty;
                }

                sResponse = response;
            }
            catch (Exception)
            {
                sResponse = string.Empty;
            }

            return sResponse;
        }

        /// <summary>
        /// Extract the command id from a command in the format "#XXxxxx"
        /// </summary>
        /// <param name="requestId"></param>
        /// <returns></returns>
        private bool ExtractRequestId(out ushort requestId)
        {
            requestId = 0;

            if (M_NUM_CHARS_COMMAND != this.m_sRequest.Length)
            {
                return false;
            }

            // Reads characters 1-2, e.g. "#930000" gives 93. GenerateResponseError uses this
            // overload.
            requestId = ushort.Parse(this.m_sRequest.Substring(1, M_NUM_CHARS_CMDID));

            return true;
        }

        /// <summary>
        /// Extract the command id from a command in the format "#XXxxxx"
        /// </summary>
        /// <param name="requestId"></param>
        /// <returns></returns>
        public bool ExtractRequestId(out CommandId requestId)
        {
            requestId = CommandId.Undefined;

            if (M_NUM_CHARS_COMMAND != this.m_sRequest.Length)
            {
                return false;
            }

            // The parsed number is cast without checking that it names a defined CommandId;
            // Undefined is left only when the length is wrong.
            requestId = (CommandId)ushort.Parse(this.m_sRequest.Substring(1, M_NUM_CHARS_CMDID));

            return true;
        }

        public bool ExtractRequestId_Left(string sCommand, out ushort requestId)
        {
            requestId = 0;

            if (M_NUM_CHARS_COMMAND != sCommand.Length)
            {
                return false;
            }

            // Same parse as ExtractRequestId, but on the string passed in rather than on
            // m_sRequest.
            requestId = ushort.Parse(sCommand.Substring(1, M_NUM_CHARS_CMDID));

            return true;
        }


        public bool ExtractRequestId_Right(string sCommand, out ushort requestId)
        {
            requestId = 0;

            if (M_NUM_CHARS_COMMAND != sCommand.Length)
            {
                return false;
            }

            requestId = ushort.Parse(sCommand.Substring(5, M_NUM_CHARS_CMDID));

            return true;
        }

        /// <summary>
        /// Moves a left-side id to the right, e.g. m_sRequest "#910000" gives "#000091". Returns
        /// empty if m_sRequest is not seven characters long.
        /// </summary>
        public string GenerateResponseError()
        {
            this.m_sResponse = string.Empty;

            ushort requestId;
            if (this.ExtractRequestId(out requestId))
            {
                // Generate Response Command
                this.m_sResponse = this.GenerateResponseString_IDRight(requestId);
            }

            return this.m_sResponse;
        }

        /// <summary>
        /// Send wash command to Module
        /// </summary>
        public string SendWash()
        {
            // Holding the lock means that of two calls arriving together, only one sees the flag
            // clear and starts a thread.
            lock (m_Lock)
            {
                if (m_IsBusy)
                {
                    // Busy reply is "#0000" followed by the id, the same layout
                    // GenerateResponseError builds.
                    m_sResponse = "#000092";
                    return m_sResponse;
                }

                // Set busy flag
                m_IsBusy = true;

                // send response to Master
                m_sResponse = "#920000";
                // generate status event info
                m_sResponseStatus = string.Empty;

                // satart wash thread
                ThreadWashStart();
            }
            return m_sResponse;
        }

        private void ThreadWashStart()
        {
            // start work thread for wash
            m_ThreadWash = new Thread(new ThreadStart(ThreadProcessWash));
            // As a background thread it does not keep the process alive at exit.
            m_ThreadWash.IsBackground = true;
            m_ThreadWash.Name = "ThreadProcessWash";
            m_ThreadWash.Start();
        }

        /// <summary>
        /// Join waits for the wash thread to finish its sleep rather than interrupting it, so this
        /// call can block for up to 3 s.
        /// </summary>
        private void ThreadWashStop()
        {
            // stop thread if start
            if (m_ThreadWash != null)
            {
                if (m_ThreadWash.IsAlive)
                {
                    // wait thread end
                    m_ThreadWash.Join();
                }
                m_ThreadWash = null;
            }

            m_IsBusy = false;
        }

        // process wash
        private void ThreadProcessWash()
        {
            // report busy
            m_sResponseStatus = "#986000";
            // Busy status stays visible for 3 s before the idle status returns.
            Thread.Sleep(3000);
            // report"NoErrors"
            m_sResponseStatus = "#980000";

            // clear busy flag
            m_IsBusy = false;
        }

        #endregion public methodes

        #region Recalibration methodes
        /// <summary>
        /// Follows the SendWash pattern with acknowledgement "#930000", but does not clear the
        /// status first; the worker sets the busy status as soon as it runs.
        /// </summary>
        public string SendRecalibrate()
        {
            lock (m_Lock)
            {
                if (m_IsBusy)
                {
                    m_sResponse = "#000093";
                    return m_sResponse;
                }

                // set busy flag
                m_IsBusy = true;

                // send response to Master
                m_sResponse = "#930000";

                // start recalibrate thread
                ThreadRecalibrateStart();
            }
            return m_sResponse;
        }

        private void ThreadRecalibrateStart()
        {
            // start work thread for recalibration
            m_ThreadRecalibrating = new Thread(new ThreadStart(ThreadProcessRecalibrate));
            m_ThreadRecalibrating.IsBackground = true;
            m_ThreadRecalibrating.Name = "ThreadProcessRecalibrate";
            m_ThreadRecalibrating.Start();
        }

        /// <summary>
        /// Blocks until the recalibration thread ends, then clears the busy flag.
        /// </summary>
        private void ThreadRecalibrateStop()
        {
            // stop thread if start
            if (m_ThreadRecalibrating != null)
            {
                if (m_ThreadRecalibrating.IsAlive)
                {
                    // wait thread end
                    m_ThreadRecalibrating.Join();
                }
                m_ThreadRecalibrating = null;
            }

            m_IsBusy = false;
        }

        // Recalibration
        private void ThreadProcessRecalibrate()
        {
            // report busy
            m_sResponseStatus = "#986000";
            Thread.Sleep(3000);
            // report"NoErrors"
            m_sResponseStatus = "#980000";

            // clear busy flag
            m_IsBusy = false;
        }
        #endregion Recalibration methodes

        #region standby methodes

        /// <summary>
        /// Always acknowledges with "#900000", even when busy, unlike the other Send methods, which
        /// reject while busy.
        /// </summary>
        public string SendStandby()
        {
            lock (m_Lock)
            {
                // send response to Master
                m_sResponse = "#900000";

                // A repeated standby request during a running standby changes nothing beyond the
                // acknowledgement.
                if (!m_bStandbyRunning)
                {
                    // set busy flag
                    m_IsBusy = true;
                    m_bStandbyRunning = true;

                    // generate status event info
                    m_sResponseStatus = string.Empty;

                    // abort current processing
                    ThreadInjectingStop();

                    // abort wash and recalibration
                    ThreadWashStop();
                    // Each Stop joins inside the lock, so other Send calls wait here until the
                    // running work ends, up to 11 s for an injection.
                    ThreadRecalibrateStop();

                    // start standby thread
                    ThreadStandbyStart();
                }
            }
            return m_sResponse;
        }

        private void ThreadStandbyStart()
        {
            // start work thread for standby
            m_ThreadStandby = new Thread(new ThreadStart(ThreadProcessStandby));
            m_ThreadStandby.IsBackground = true;
            m_ThreadStandby.Name = "ThreadProcessStanby";
            m_ThreadStandby.Start();
        }

        /// <summary>
        /// Joins the standby thread and clears both flags so a new standby could start.
        /// </summary>
        private void ThreadStandbyStop()
        {
            // stop thread if start
            if (m_ThreadStandby != null)
            {
                if (m_ThreadStandby.IsAlive)
                {
                    // wait thread end
                    m_ThreadStandby.Join();
                }
                m_ThreadStandby = null;
            }

            // clear busy flag
            m_IsBusy = false;
            m_bStandbyRunning = false;
        }

        // process standby
        private void ThreadProcessStandby()
        {
            // report empty 
            m_sResponseStatus = string.Empty;
            // The status is empty for 3 s, then set back to the idle value.
            Thread.Sleep(3000);

            // report"NoErrors"
            m_sResponseStatus = "#980000";

            // clear busy flag
            m_IsBusy = false;
            // Clearing this flag lets the next SendStandby stop threads and start a standby again.
            m_bStandbyRunning = false;
        }

        #endregion standby methodes

        #region Injection methodes

        /// <summary>
        /// Send INJECT command
        /// </summary>
        public string SendInject()
        {
            // Busy reply "#000091" mirrors the layout used for wash and recalibrate.
            lock (m_Lock)
            {
                // module busy?
                if (m_IsBusy)
                {
                    this.m_sResponse = "#000091";
                    return m_sResponse;
                }

                // Set busy flag
                m_IsBusy = true;

                // send response to Master
                m_sResponse = "#910000";

                // report load syringe
                this.m_sResponseStatus = "#986000";

                // The load-syringe status is set before the thread starts, so GetStatus already
                // shows it right after the acknowledgement.
                this.ThreadInjectingStart();
            }
            return this.m_sResponse;
        }

        private void ThreadInjectingStart()
        {
            // start work thread for injecting
            m_ThreadInjecting = new Thread(new ThreadStart(ThreadProcessInjecting));
            m_ThreadInjecting.IsBackground = true;
            m_ThreadInjecting.Name = "ThreadProcessInjecting";
            m_ThreadInjecting.Start();
        }

        /// <summary>
        /// Despite the name, Join waits for the whole remaining injection sequence and does not cut
        /// it short.
        /// </summary>
        private void ThreadInjectingStop()
        {
            // stop thread if start
            if (m_ThreadInjecting != null)
            {
                if (m_ThreadInjecting.IsAlive)
                {
                    // wait thread end
                    m_ThreadInjecting.Join();
                }
                m_ThreadInjecting = null;
            }

            this.m_IsBusy = false;
        }

        // process inject
        private void ThreadProcessInjecting()
        {
            // 1. report "LoadSyringe"
            this.m_sResponseStatus = "#986000";
            // The phases take 2 + 3 + 3 + 3 = 11 s in all before the idle status and the busy flag
            // are reset.
            Thread.Sleep(2000);

            // 2. report"Inject"
            this.m_sResponseStatus = "#987000";
            Thread.Sleep(3000);

            // 3. report"Move"
            this.m_sResponseStatus = "#988000";
            Thread.Sleep(3000);

            // 4. report"EmbBusy"
            this.m_sResponseStatus = "#989000";
            // The last phase runs 3 s; after that the idle status is restored and the busy flag
            // cleared, so a new Send call is accepted.
            Thread.Sleep(3000);

            // 5. report"NoErrors"
            this.m_sResponseStatus = "#980000";

            // clear busy flag
            this.m_IsBusy = false;
        }

        #endregion injection methodes

       
    }   // class
}
