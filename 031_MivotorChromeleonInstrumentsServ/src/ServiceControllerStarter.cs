using System;
using System.Diagnostics;
using System.Threading;
using System.ServiceProcess;

using Mivotor.Chromeleon.Common.Services;

namespace Mivotor.Chromeleon.Instruments.Server
    {
/// <summary>
/// ServiceControllerStarter encapsulates starting an instrument server service.
/// </summary>
    internal sealed class ServiceControllerStarter
        {
        #region Start

        #region Member Data

        /// <summary>
        /// The m_ max service start time.
        /// </summary>
        private readonly TimeSpan m_MaxServiceStartTime = TimeSpan.FromMinutes(1);
        
        /// <summary>
        /// The m_ max service stop time.
        /// </summary>
        private readonly TimeSpan m_MaxServiceStopTime = TimeSpan.FromSeconds(30);

        #endregion

        /// <summary>
        /// Starts the specified service with an optional custom action to perform.
        /// </summary>
        /// <param name="serviceName">
        /// The name of the service to start.
        /// </param>
        /// <param name="startupAction">
        /// The optional custom action.
        /// </param>
        internal void Start(String serviceName, Func<Boolean> startupAction)
            {
            // The controller is disposed at the end whichever status path is taken.
            using (ServiceController controller = ServiceControllerUtil.GetLocalServiceController(serviceName))
                {
                // The timer bounds the readiness polling below; paths that first wait for a stop
                // or pause restart it so that the polling budget counts from the new start.
                Stopwatch timer = Stopwatch.StartNew();

                switch (controller.Status)
                    {
                    case ServiceControllerStatus.Stopped:
                        controller.Start();
                        controller.WaitForStatus(ServiceControllerStatus.Running, m_MaxServiceStartTime);
                        // Each start and resume path ends in the Running case so the optional
                        // readiness action always runs.
                        goto case ServiceControllerStatus.Running; // fall through

                    case ServiceControllerStatus.StartPending:
                    case ServiceControllerStatus.ContinuePending:
                        controller.WaitForStatus(ServiceControllerStatus.Running, m_MaxServiceStartTime);
                        goto case ServiceControllerStatus.Running; // fall through

                    // A stopping service is allowed to finish stopping (up to 30 s) and is then
                    // started again rather than left stopped.
                    case ServiceControllerStatus.StopPending:
                        controller.WaitForStatus(ServiceControllerStatus.Stopped, m_MaxServiceStopTime);
                        timer.Reset();
                        timer.Start();
                        controller.Start();
                        controller.WaitForStatus(ServiceControllerStatus.Running, m_MaxServiceStartTime);
                        goto case ServiceControllerStatus.Running; // fall through

                    // A pausing service is allowed to reach Paused and is then continued.
                    case ServiceControllerStatus.PausePending:
                        controller.WaitForStatus(ServiceControllerStatus.Paused, m_MaxServiceStopTime);
                        timer.Reset();
                        timer.Start();
                        controller.Continue();
                        controller.WaitForStatus(ServiceControllerStatus.Running, m_MaxServiceStartTime);
                        goto case ServiceControllerStatus.Running; // fall through

                    case ServiceControllerStatus.Paused:
                        controller.Continue();
                        controller.WaitForStatus(ServiceControllerStatus.Running, m_MaxServiceStartTime);
                        goto case ServiceControllerStatus.Running; // fall through

                    case ServiceControllerStatus.Running:

                        if (startupAction != null)
                            {
                            // It is possible for the service to be running but still not ready, so loop until ready or a timeout occurs
                            while (startupAction() == false && timer.Elapsed <= m_MaxServiceStartTime)
                                {
                                const Int32 delayMilliseconds = 75;
                                Thread.Sleep(delayMilliseconds);
                                }
                            }

                        return;

                    default:
                        // Any status not handled above is reported as an exception rather than
                        // being ignored.
                        throw new UnknownServiceControllerStatusException("Unknown service status: " + controller.Status);
                    }
                }
            }

        #endregion
        }
    }
