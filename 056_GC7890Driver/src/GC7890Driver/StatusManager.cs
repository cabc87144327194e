using System;
using System.Diagnostics;
using GC7890Communication;
using GC7890Helper;
using GC7890ConfigHelper;
using Agilent.Analytical.WS7890.Client;

namespace GC7890Driver
{
    /// <summary>Receives each new GC status (a Transaction_HandleGCStatusRequest).</summary>
    internal delegate bool StatusManagerStatusHandler(object NewStatusObject);

    /// <summary>
    /// Keeps the latest GC status transaction and hands each update to the subscribed symbols. All
    /// reads and writes of the stored transactions go through m_StatusMutex.
    /// </summary>
    internal class StatusManager : System.IDisposable
    {
        private bool m_bDisposed = false;

        internal event StatusManagerStatusHandler OnNewSymbolStatus;
        object m_StatusMutex = new object();

        private Transaction_HandleGCStatusRequest m_MostRecentStatusTransaction;
        private Transaction_HandleGCStatusRequest m_LastValidMethodStatusTransaction;   // Used in case most recent status transaction doesn't have a method (e.g. channel is off).
                                                                                        // Used to preserve validity of method symbols when the channel is turned off then back on.

        public StatusManager()
        {

        }

        ~StatusManager()
        {
            Dispose();
        }

        public void Dispose()
        {
            if (m_bDisposed) return;

            try
            {
                while (OnNewSymbolStatus != null)
                {
                    Delegate[] delegateList = OnNewSymbolStatus.GetInvocationList();
                    // Removes the last handler on each pass until the event is null, so every
                    // subscription goes, duplicates included.
                    OnNewSymbolStatus -= (StatusManagerStatusHandler)delegateList[delegateList.Length - 1];
                }
            }
            finally
            {
                m_bDisposed = true;
                // In finally so the object counts as disposed and is not finalized again, even if
                // removing a handler throws.
                System.GC.SuppressFinalize(this);
            }
        }

        internal void SubscribeToCommunication()
        {
            // Install an event handler
            GC7890Communication.Communication communication =
                GC7890Communication.Communication.GetCommunication();
            communication.OnNewStatus += new GC7890Communication.CommunicationStatusHandler(OnNewStatus);
        }

        //--------------------------------------------------------------
        // These have to be called after all symboles have been created
        //--------------------------------------------------------------
        public void PostDeviceCreationStep()
        {
            // This can happen in Simulation, where there is no G1999A
            if (GC7890Driver.BaseCmSymbol.CmSymbolList == null)
                return;

            foreach (BaseCmSymbol cmSymbol in GC7890Driver.BaseCmSymbol.CmSymbolList)
            {
                // Each call adds one more handler per symbol, so calling this twice makes every
                // symbol update twice per status.
                OnNewSymbolStatus += new StatusManagerStatusHandler(cmSymbol.UpdateSymbolValue);
            }
        }

        //--------------------------------------------------------------
        // GC System status logging
        //--------------------------------------------------------------
        protected void OnNewStatus(Transaction_HandleGCStatusRequest StatusTransaction)
        {
            // GC_Status is read before locking or storing, so a transaction without a status
            // throws here and is never recorded.
            int nFailureCode = StatusTransaction.GC_Status.FailureCode;
            Agilent.Analytical.WS7890.Client.EventNotificationEnum nFailureState = StatusTransaction.GC_Status.FailureState;

            if (nFailureCode != 0)
            {
                string sFail = "FailureCode = " + nFailureCode.ToString() + "  FailureState = " + nFailureState.ToString();
                Trace.WriteLine(sFail);
            }

            // Must run before the event is raised so symbols receive the transaction with the
            // method already filled in, and getters already return the new status.
            SetNewStatusTransaction(StatusTransaction);


            // Update symbols
            if (OnNewSymbolStatus != null)
                OnNewSymbolStatus(StatusTransaction);
        }

        // We keep both new GC status and GC config. GC Status is necessary to read temperatures and flows, GC Config is needed
        // when we do the CmSymbolStatus.UpdateDataPotValid - to determine gass type and setpoints is valid
        //
        private void SetNewStatusTransaction(Transaction_HandleGCStatusRequest StatusTransaction)
        {
            lock (m_StatusMutex)
            {
                m_MostRecentStatusTransaction = StatusTransaction;

                // Very tricky - unless we have a method, knownMeth symbols with association dataPotValid =false DO NOT get logged
                //         (and this of course preserves the last value !!!!!!!!!!!!!)
                // Use last valid status transation in case current one doesn't have a method (e.g. channel is off).
                // Preserves symbol validity when FID is turned off then back on again
                // LIMITATION: After powerloss sequence, the last transaction won't be available.
                //             User would need to open WS, invalidate GC, then turn Instrument on/off to see connected state.
                // Ctec symboles are different story - they refer directly to m_MostRecentStatusTransaction and have a null check,
                // so they always have dataPotValid = false when FID is off or when after powerloss sequence
                if (m_MostRecentStatusTransaction.GC_Method != null)
                {
                    // Only transactions that arrive with their own method become the fallback, so
                    // a patched transaction never replaces it.
                    m_LastValidMethodStatusTransaction = m_MostRecentStatusTransaction;
                }
                else if (m_LastValidMethodStatusTransaction != null)
                {
                    // This writes into the incoming transaction itself, so subscribers raised
                    // afterwards and every getter see the last known method instead of null.
                    m_MostRecentStatusTransaction.GC_Method = m_LastValidMethodStatusTransaction.GC_Method;
                }
            }
        }

        public Status GetGCStatus()
        {
            Status status;

            lock (m_StatusMutex)
            {
                if (m_MostRecentStatusTransaction == null)
                {
                    status = null;
                }
                else
                {
                    // Returns the shared object reference, which is read outside the lock.
                    status = m_MostRecentStatusTransaction.GC_Status;
                }
            }

            return status;
        }

        public GC_Configuration GetGCConfig()
        {
            GC_Configuration config;

            lock (m_StatusMutex)
            {
                if (m_MostRecentStatusTransaction == null)
                {
                    config = null;
                }
                else
                {
                    config = m_MostRecentStatusTransaction.EffectiveConfiguration;
                }
            }

            return config;
        }

        public Method GetGCMethod()
        {
            Method method;

            lock (m_StatusMutex)
            {
                if (m_MostRecentStatusTransaction == null)
                {
                    method = null;
                }
                else
                {
                    method = m_MostRecentStatusTransaction.GC_Method;
                }
            }

            return method;
        }

        /// <summary>
        /// All three values come from one transaction under a single lock, unlike three separate
        /// getter calls that could span an update.
        /// </summary>
        public bool GetGCCombinedStatus(out Status GCStatus, out GC_Configuration GCConfig, out Method GC_Method)
        {
            GCStatus = null;
            GCConfig = null;
            GC_Method = null;

            bool bValidInfo;

            lock (m_StatusMutex)
            {
                if (m_MostRecentStatusTransaction == null)
                {
                    bValidInfo = false;
                }
                else
                {
                    GCStatus = m_MostRecentStatusTransaction.GC_Status;
                    GCConfig = m_MostRecentStatusTransaction.EffectiveConfiguration;
                    GC_Method = m_MostRecentStatusTransaction.GC_Method;

                    // A null method still counts as valid; only status and configuration are
                    // required.
                    bValidInfo = (GCStatus != null && GCConfig != null) ? true : false;

                }
            }

            return bValidInfo;
        }

    }   // End of class StatusManager

} // End of namespace GC7890Driver
