using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.ServiceModel;
using Mivotor.Chromeleon.Common.Properties;
using Mivotor.Chromeleon.Common.UserManagement.Commands;
using Mivotor.Chromeleon.Common.UserManagement.Core;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Common.UserManagement.Service;
using Mivotor.Common.LogicUtil.Progress;

namespace Mivotor.Chromeleon.Common.UserManagement.AuditTrail
{
    /// <summary>
    /// Administrator audit trail API.
    /// </summary>
    public static class AdminAuditTrail
    {
        /// <summary>
        /// Gets the CmUserAccess instance for the current user.
        /// </summary>
        static CmUserAccess Service
        {
            get
            {
                // Each access goes through LogonData, so the module follows whichever logon is
                // current when the property is read.
                return LogonData.CmUserAccess;
            }
        }

        /// <summary>
        /// Gets the CmUserModule instance for the current user.
        /// </summary>
        static ICmUserModule CurrentUserManagementModule
        {
            get
            {
                return Service.ServiceClient;
            }
        }

        /// <summary>
        /// Determines if administrator audit trail is supported.
        /// </summary>
        public static bool IsAdminAuditTrailSupported
        {
            get
            {
                // Support depends on the connected service reporting this feature name; every
                // public read and write checks it first.
                return Service.IsFeatureSupported("AuditV2");
            }
        }

        /// <summary>
        /// Checks if administrator audit trail supported.
        /// </summary>
        static void CheckAdminAuditTrailSupported()
        {
            if (IsAdminAuditTrailSupported)
            {                
                return;
            }

            
            // Thrown instead of returning false so that callers cannot read or write against a
            // service that lacks the feature.
            throw new UserManagementException(UserManagementResources.ERR_ADMIN_AUDIT_TRAIL_NOT_SUPPORTED);
        }

        /// <summary>
        /// Checks if the progress notifier interuppted.
        /// </summary>
        static bool IsCancelled(IProgressNotifier progressNotifier)
        {
            // A null notifier means the caller asked for no progress reporting, so it can never
            // cancel.
            if (progressNotifier == null)
                return false;

            return progressNotifier.IsCancelled;
        }

        /// <summary>
        /// Readings administrator audit trails records by multilple filters.
        /// </summary>
        /// <param name="filters">A dictionary of filters. The key is the audit trail slot to be read,
        /// and the value is the filter to apply to that audit trail slot. Before calling this method,
        /// the caller should add filter for each audit trail slot to be read.</param>
        /// <param name="progressNotifier">The progress notifier.</param>
        /// <returns>The read results.</returns>
        public static ReadAdminAuditTrailResult ReadRecords(IDictionary<AdminAuditTrailSlot, AdminAuditTrailFilter> filters, IProgressNotifier progressNotifier = null)
        {
            return ReadRecords(filters, null, progressNotifier);
        }

        /// <summary>
        /// Readings administrator audit trails records by multilple filters from specified computer.
        /// </summary>
        /// <remarks>
        /// The local admin audit trail should be read from the remote computer which is specified by computerName. Before this read from
        /// a remote computer, either from a CMN Service or from a Server, a process need to be started. The started process doesn't need to
        /// be terminated after this read. Calling this method reading local admin audit trail on local computer or a remote computer will only 
        /// create a local LogonInfo for the current thread which will be dropped when the calling thread exits. Therefore, the application
        /// shouldn't call this method in a standalone thread every time it needs to read records.
        /// </remarks>
        /// <param name="filters">A dictionary of filters. The key is the audit trail slot to be read,
        /// and the value is the filter to apply to that audit trail slot. Before calling this method,
        /// the caller should add filter for each audit trail slot to be read.</param>
        /// <param name="computerName">The machine name of a CM node. If null then then local node is used, read from CM is used.</param>
        /// <param name="progressNotifier">The progress notifier.</param>
        /// <returns>The read results.</returns>
        public static ReadAdminAuditTrailResult ReadRecords(IDictionary<AdminAuditTrailSlot, AdminAuditTrailFilter> filters, string computerName, IProgressNotifier progressNotifier = null)
        {
            // Only a null dictionary is rejected; an empty one is passed to the service as it is.
            if (filters == null)
                throw new ArgumentNullException("filters");

            CheckAdminAuditTrailSupported();

            var results = new ReadAdminAuditTrailResult();

            // A cancellation before the first request returns an empty result, not an exception.
            if (IsCancelled(progressNotifier))
                return results;

            bool requestLocalAuditTrail;
            bool isLocalMachine;
            // With no computer name the central trail is read through the current user's module,
            // so the local-machine test does not apply.
            if (string.IsNullOrEmpty(computerName))
            {
                requestLocalAuditTrail = false;
                isLocalMachine = false;
            } // if
            else
            {
                requestLocalAuditTrail = true;

                // Three names count as this machine: "localhost", the NetBIOS machine name and the
                // DNS host name, all compared case-insensitively. A local read of the local trail
                // then uses the current module and no proxy is started.
                isLocalMachine = (computerName.Equals("localhost", StringComparison.InvariantCultureIgnoreCase) ||
                    computerName.Equals(Environment.MachineName, StringComparison.InvariantCultureIgnoreCase) ||
                    computerName.Equals(Dns.GetHostName(), StringComparison.InvariantCultureIgnoreCase));

            } // else

            // Declared outside the try so that the finally block can shut down a proxy that has
            // been started.
            CmUserRemoteModule proxy = null;

            try
            {
                ICmUserModule sourceService;
                // If specified the name of a machine whose user directory is to be used as the source to read from.
                if (requestLocalAuditTrail && !isLocalMachine)
                {
                    // A remote node's own trail is read through a proxy started for this call
                    // only; the finally block shuts it down.
                    proxy = new CmUserRemoteModule(computerName);
                    proxy.StartUp();
                    sourceService = proxy;
                } // if
                else
                    sourceService = CurrentUserManagementModule;

                var command = new GetAdminAuditTrailCommand();

                command.Filters = filters;
                // The flag selects the node's own trail rather than the central store, and it is
                // sent again with every follow-up batch.
                command.LocalAdminTrail = requestLocalAuditTrail;
                
                // Get the first batch of times.
                var result = sourceService.GetAdminAuditTrail(command);
                results.Add(result.Records);
                if (result.NetworkFailed)
                {
                    results.NetworkFailed = true;
                }

                // Only the last value received is kept, because each later batch overwrites it.
                results.TimeRangeLimitedByServer = result.TimeRangeLimitedByServer;
                // Get the remaining batches of records.
                int recordCount = result.Records.RecordCount;
                // The total is fixed from the first reply's remaining count and is not recomputed
                // for later batches.
                int totalCount = recordCount + result.RemainingRecordCount;
                while (result.HasMoreRecords)
                {
                    // Check if cancelled.
                    if (IsCancelled(progressNotifier))
                        return results;

                    if (progressNotifier != null)
                    {
                        // A total of zero or less cannot be used as a divisor, so progress is
                        // reported as complete.
                        if (totalCount < 1)
                            progressNotifier.UpdateProgress(100, null);
                        else
                        {
                            // The product is an int and can overflow on very large counts; the
                            // clamps below keep the value within 0 to 100. Example: 250 records
                            // read of 1000 gives 25.
                            int progress = (recordCount * 100 / totalCount);
                            if (progress < 0)
                                progress = 0;
                            if (progress > 100)
                                progress = 100;
                            progressNotifier.UpdateProgress(progress, Resources.ReadAdminAuditTrail_ProgressText);
                        } // else
                    } // if

                    // Follow-up requests carry only the continuation handle, not the filters, so
                    // the server must keep the query state behind that handle.
                    command = new GetAdminAuditTrailCommand();
                    command.MoreRecordsHandle = result.MoreRecordsHandle;
                    command.LocalAdminTrail = requestLocalAuditTrail;

                    result = sourceService.GetAdminAuditTrail(command);
                    results.Add(result.Records);
                    if (result.NetworkFailed)
                    {
                        results.NetworkFailed = true;
                    }
                    // Progress counts records actually received, so a short batch slows the
                    // percentage rather than jumping it ahead.
                    recordCount += result.Records.RecordCount;
                } // while

                if (progressNotifier != null)
                    progressNotifier.UpdateProgress(100, null);

                return results;
            } // try
            catch (Exception ex)
            {
                string errMsg;
                // WCF raises this exception when no service answers at the endpoint, and it is
                // replaced by a friendlier resource message.
                if (ex is EndpointNotFoundException)
                {

                    errMsg = UserManagementResources.ERR_USER_ENDPOINT_NOT_FOUND;
                } // if
                else
                {
                    errMsg = ex.Message;
                } // else


                // The message prefix names the source that failed: this host, the named remote
                // host, or the central domain. The original exception is kept as the inner
                // exception.
                if (requestLocalAuditTrail)
                {
                    if (isLocalMachine)
                    {
                        var detailedErrMsg = UserManagementResources.ERR_READ_AUDIT_TRAIL_FROM_LOCAL_HOST + " " + errMsg;
                        throw new UserManagementException(detailedErrMsg, ex);
                    }
                    else
                    {
                        // the computer Name should be inserted in the format string.
                        var detailedErrMsg = string.Format(CultureInfo.CurrentCulture,UserManagementResources.ERR_READ_AUDIT_TRAIL_FROM_HOST_1, computerName) + " " + errMsg;
                        throw new UserManagementException(detailedErrMsg, ex);
                    }

                }
                else
                {
                    var detailedErrMsg = UserManagementResources.ERR_READ_AUDIT_TRAIL_CM_DOMAIN + " " + errMsg;
                    throw new UserManagementException(detailedErrMsg, ex);
                }
            }// catch
            finally
            {
                if (proxy != null)
                    proxy.ShutDown();
            } // finally
        }

        /// <summary>
        /// Readings administrator audit trails records with one filter.
        /// </summary>
        /// <remarks>
        /// It is more convenient to use this method when reading from a single admin audit trail slot.
        /// </remarks>
        /// <param name="slot">The slot to read.</param>
        /// <param name="filter">The filter to apply.</param>
        /// <param name="progressNotifier">The progress notifier.</param>
        /// <returns>The read results.</returns>
        public static ReadAdminAuditTrailResult ReadRecords(AdminAuditTrailSlot slot, AdminAuditTrailFilter filter, IProgressNotifier progressNotifier = null)
        {
            return ReadRecords(slot, filter, null, progressNotifier);
        }

        /// <summary>
        /// Readings administrator audit trails records with one filter.
        /// </summary>
        /// <remarks>
        /// It is more convenient to use this method when reading from a single admin audit trail slot.
        /// </remarks>
        /// <param name="slot">The slot to read.</param>
        /// <param name="filter">The filter to apply.</param>
        /// <param name="computerName">The machine name of a CM node. If null then then local node is used, read from CM is used.</param>
        /// <param name="progressNotifier">The progress notifier.</param>
        /// <returns>The read results.</returns>
        public static ReadAdminAuditTrailResult ReadRecords(AdminAuditTrailSlot slot, AdminAuditTrailFilter filter, string computerName, IProgressNotifier progressNotifier = null)
        {
            // A single slot is wrapped in a one-entry dictionary so that every path goes through
            // the same paged read.
            if (slot == null)
                throw new ArgumentNullException("slot");
            if (filter == null)
                throw new ArgumentNullException("filter");

            CheckAdminAuditTrailSupported();

            var filters = new Dictionary<AdminAuditTrailSlot, AdminAuditTrailFilter>();
            filters[slot] = filter;

            return ReadRecords(filters, computerName, progressNotifier);
        }

        /// <summary>
        /// Readings administrator audit trails records with one filter.
        /// </summary>
        /// <remarks>
        /// This method is more convenient than combining the records yourself if
        /// the filters is the same for every slot.
        /// </remarks>
        /// <param name="slots">The collection of slots to read.</param>
        /// <param name="filter">The filter to apply.</param>
        /// <param name="progressNotifier">The progress notifier.</param>
        /// <returns>The read results.</returns>
        public static ReadAdminAuditTrailResult ReadRecords(IEnumerable<AdminAuditTrailSlot> slots, AdminAuditTrailFilter filter, IProgressNotifier progressNotifier = null)
        {
            return ReadRecords(slots, filter, null, progressNotifier);
        }

        /// <summary>
        /// Readings administrator audit trails records with one filter.
        /// </summary>
        /// <remarks>
        /// This method is more convenient than combining the records yourself if
        /// the filters is the same for every slot.
        /// The local admin audit trail should be read from the remote computer which is specified by computerName. Before this read from
        /// a remote computer, either from a CMN Service or from a Server, a process need to be started. The started process doesn't need to
        /// be terminated after this read. Calling this method reading local admin audit trail on local computer or a remote computer will only 
        /// create a local LogonInfo for the current thread which will be dropped when the calling thread exits. Therefore, the application
        /// shouldn't call this method in a standalone thread every time it needs to read records.
        /// </remarks>
        /// <param name="slots">The collection of slots to read.</param>
        /// <param name="filter">The filter to apply.</param>
        /// <param name="computerName">The machine name of a CM node. If null then then local node is used, read from CM is used.</param>
        /// <param name="progressNotifier">The progress notifier.</param>
        /// <returns>The read results.</returns>
        public static ReadAdminAuditTrailResult ReadRecords(IEnumerable<AdminAuditTrailSlot> slots, AdminAuditTrailFilter filter, string computerName, IProgressNotifier progressNotifier = null)
        {
            if (slots == null)
                throw new ArgumentNullException("slot");
            if (filter == null)
                throw new ArgumentNullException("filter");

            CheckAdminAuditTrailSupported();

            var filters = new Dictionary<AdminAuditTrailSlot, AdminAuditTrailFilter>();
            // Duplicate slots collapse into one dictionary entry; an empty sequence yields an
            // empty filter set.
            foreach (var slot in slots)
            {
                filters[slot] = filter;
            } // foreach

            return ReadRecords(filters, computerName, progressNotifier);
        }

        /// <summary>
        /// Adding a record to an administrator audit trail slot in the local trail in local computer
        /// and the central trail in server.
        /// </summary>
        /// <param name="slot">The audit trail slot to add the record.</param>
        /// <param name="record">The record to add to the audit trail slot.</param>
        /// <param name="computerName">The machine name of a CM node. If null then then local node is used, read from CM is used.</param>
        /// <param name="local">If true then the record is added to local audit trail</param>
        /// <param name="central">If true then the record is added to central audit trail</param>
        /// <exception cref="UserManagementException">The feature is not supported.</exception>
        public static void AddRecord(AdminAuditTrailSlot slot, AdminAuditTrailRecord record, string computerName = null, bool local = true, bool central = true)
        {
            AddRecord(slot, null, record, computerName, local, central);
        }

        /// <summary>
        /// Adding a record to two administrator audit trail slots in the local trail in local
        /// computer and the central trail in server.
        /// </summary>
        /// <remarks>
        /// This combined method is more efficient than calling the single slot AddRecord method
        /// twice.
        /// </remarks>
        /// <param name="slot">The first audit trail slot to add the record.</param>
        /// <param name="slot2">The second audit trail slot to add the record.</param>
        /// <param name="record">The record to add to the audit trail slot.</param>
        /// <param name="computerName">The machine name of a CM node. If null then then local node is used, read from CM is used.</param>
        /// <param name="local">If true then the record is added to local audit trail</param>
        /// <param name="central">If true then the record is added to central audit trail</param>
        /// <exception cref="UserManagementException">The feature is not supported.</exception>
        public static void AddRecord(AdminAuditTrailSlot slot, AdminAuditTrailSlot slot2, AdminAuditTrailRecord record, string computerName = null, bool local = true, bool central = true)
        {
            if (slot == null)
                throw new ArgumentNullException("slot");
            if (record == null)
                throw new ArgumentNullException("record");

            // Argument checks run before the feature check, so a null argument is reported even on
            // a service that lacks the feature.
            CheckAdminAuditTrailSupported();

            // A null slot2 is passed on as is; the single-slot overloads rely on that to write to
            // one slot only.
            AddRecords(slot, slot2, new[] { record }, computerName, local, central);
        }

        /// <summary>
        /// Adding a collection of records to an administrator audit trail slot in the local
        /// trail in local computer and the central trail in server.
        /// </summary>
        /// <remarks>
        /// This method is more efficient than calling the single record AddRecord method
        /// multiple times.
        /// </remarks>
        /// <param name="slot">The audit trail slot to add the records.</param>
        /// <param name="records">The records to add to the audit trail slot.</param>
        /// <param name="computerName">The machine name of a CM node. If null then then local node is used, read from CM is used.</param>
        /// <param name="local">If true then the record is added to local audit trail</param>
        /// <param name="central">If true then the record is added to central audit trail</param>
        /// <exception cref="UserManagementException">The feature is not supported.</exception>
        public static void AddRecords(AdminAuditTrailSlot slot, IEnumerable<AdminAuditTrailRecord> records, string computerName = null,
            bool local = true, bool central = true)
        {
            AddRecords(slot, null, records, computerName, local, central);
        }

        /// <summary>
        /// Adding a collection of records to two administrator audit trail slots in the local
        /// trail in local computer and the central trail in server.
        /// </summary>
        /// <remarks>
        /// This combined method is more efficient than calling the single slot AddRecord method
        /// twice.
        /// </remarks>
        /// <param name="slot">The first audit trail slot to add the record.</param>
        /// <param name="slot2">The second audit trail slot to add the record.</param>
        /// <param name="records">The records to add to the audit trail slot.</param>
        /// <param name="computerName">The machine name of a CM node. If null then then local node is used, read from CM is used.</param>
        /// <param name="local">If true then the record is added to local audit trail</param>
        /// <param name="central">If true then the record is added to central audit trail</param>
        /// <exception cref="UserManagementException">The feature is not supported.</exception>
        public static void AddRecords(AdminAuditTrailSlot slot, AdminAuditTrailSlot slot2, IEnumerable<AdminAuditTrailRecord> records, string computerName = null,
            bool local = true, bool central = true)
        {
            if (slot == null)
                throw new ArgumentNullException("slot");
            if (records == null)
                throw new ArgumentNullException("records");

            CheckAdminAuditTrailSupported();

            // With no records there is nothing to send, so no connection or proxy is created.
            if (!records.Any())
                return;


            // Unlike ReadRecords, an empty name here means this machine, and local and central
            // targets are chosen only by the flags.
            bool isLocalMachine = string.IsNullOrEmpty(computerName) || computerName.Equals("localhost",
                                                                                             StringComparison.InvariantCultureIgnoreCase) ||
                                  computerName.Equals(Environment.MachineName, StringComparison.InvariantCultureIgnoreCase) ||
                                  computerName.Equals(Dns.GetHostName(), StringComparison.InvariantCultureIgnoreCase);

            ICmUserModule userConnection;

            CmUserRemoteModule proxy = null;

            if (isLocalMachine)
            {
                userConnection = CurrentUserManagementModule;
            } // if
            else
            {
                proxy = new CmUserRemoteModule(computerName);
                // The proxy is shut down only after a successful send; if anything fails in
                // between, it is not shut down here.
                proxy.StartUp();
                userConnection = proxy;
            } // else

            var command = new AddAdminAuditTrailCommand();
            var item = new AddAdminAuditTrailItem(slot, slot2, records);

            command.AddItem(item);
            // Both flags are passed through unchanged; with both false the command is still sent.
            command.SetTarget(local, central);

            userConnection.AddAdminAuditTrail(command);

            if (proxy != null)
                proxy.ShutDown();

        }
    }
}
