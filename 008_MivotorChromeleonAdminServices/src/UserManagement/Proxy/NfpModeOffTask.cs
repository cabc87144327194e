/*
 * While the proxy is in NFP mode, periodically checks whether the central server answers a server
 * info request and, if it does, switches NFP mode off. Each ExecuteTask call that isn't suspended
 * makes at most one attempt and then suspends for 60 seconds. This happens whether the mode was on
 * or not and whether the attempt worked. There is no startup delay.
 */
using System;

using Mivotor.Chromeleon.AdminServices.UserManagement.BackgroundTasks;

using Mivotor.Chromeleon.Common.UserManagement.Commands;

namespace Mivotor.Chromeleon.AdminServices.UserManagement.Proxy {
   internal class NfpModeOffTask : IUserManagementBackgroundTask {

      private ProxyModule m_ProxyModule;
      private DateTime? m_TaskSupendedUntil;

      public NfpModeOffTask(ProxyModule proxyModule) {
         m_ProxyModule = proxyModule;
      }

      bool IsSuspended {
         get {
            if (!m_TaskSupendedUntil.HasValue) {
               return false;
            }

            // A deadline five minutes or more ahead of the current clock is dropped, so the
            // suspension never holds longer than that.
            if (m_TaskSupendedUntil >= DateTime.Now + new TimeSpan(0, 5, 0)) {
               m_TaskSupendedUntil = null;
               return false;
            }

            if (DateTime.Now < m_TaskSupendedUntil.Value) {
               return true;
            }

            m_TaskSupendedUntil = null;
            return false;
         }
      }

      void SuspendTask(int seconds) {
         m_TaskSupendedUntil =
            (seconds > 0)
               ? DateTime.Now + new TimeSpan(0, 0, seconds)
               : default(DateTime?);
      }

      public bool ExecuteTask() {
         if (m_ProxyModule == null) {
            return false;
         }

         if (this.IsSuspended) {
            return true;
         }

         if (m_ProxyModule.IsInNfpMode) {
            this.TryDisableNfpMode();
         }
         this.SuspendTask(60);

         return true;
      }

      /// <summary>
      /// SwitchNfpModeOff runs only when the probe request returns. Any error is passed to
      /// UpdateNfpError, and NFP mode stays on until a later attempt.
      /// </summary>
      void TryDisableNfpMode() {
         try {
            GetCmUserDataCommand cmd = new GetCmUserDataCommand();
            cmd.WantServerInfo = true;
            m_ProxyModule.Connection.GetCmUserData(cmd);
            m_ProxyModule.SwitchNfpModeOff();
         } catch (Exception ex) {
            m_ProxyModule.UpdateNfpError(ex);
            ProxyModule.Log.Debug("Failed to switch NFP mode off.");
         }
      }
   }
}
