using System;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Windows.Forms;
using log4net;
using Microsoft.Win32;

namespace Mivotor.Chromeleon.Common.Sii.AccessList
{
    /// <summary>
    /// Pairs one checked value (instrument class or driver id) with the client module name that
    /// asks for it; the module name may be empty.
    /// </summary>
    internal  class AccessListContext<T>
    {
        internal AccessListContext(T item, string moduleName)
        {
            Item       = item;
            ModuleName = moduleName;
        }

        public string ModuleName { get; private set; }

        public T Item { get; private set; }
    }

    /// <summary>
    /// Allowed is true only when DenyReasons is null, so a denial always carries at least one
    /// reason.
    /// </summary>
    internal class AccessListCheckResults : IAccessListCheckResult
    {
        internal AccessListCheckResults()
        {
            DenyReasons = null;
        }

        internal AccessListCheckResults(IEnumerable<string> denyReasons)
        {
            if (denyReasons == null)
            {
                throw new ArgumentNullException("denyReasons");
            }

            // An empty list would read as a denial with nothing to show, so it is rejected.
            if (!denyReasons.Any())
            {
                throw new ArgumentException("denyReasons cannot be empty");
            }

            DenyReasons = denyReasons;
        }

        public bool Allowed
        {
            get { return DenyReasons == null; }
        }

        public IEnumerable<string> DenyReasons { get; private set; }
    }

    /// <summary>
    /// This class contains all checks for hard and software protections.
    /// </summary>
    internal class AccessListChecks
    {
        /// <summary>
        /// The minimum version number
        /// </summary>
        internal static readonly int MinimumVersion = 1;

        /// <summary>
        /// Name of the Sii Integration 
        /// </summary>
        private readonly string m_IntegratinoName;

        /// <summary>
        /// The Instrument class rules loaded from the AccessList for a specific integration by looking up the GUID
        /// </summary>
        private readonly IEnumerable<IRule<int>> m_InstrumentClassRules;

        /// <summary>
        /// The Module rules loaded from the AccessList for a specific integration by looking up the GUID
        /// </summary>
        private readonly IEnumerable<IRule<string>> m_ModuleRules;

        /// <summary>
        /// The Version of the AccessList from which the rules are loaded for an integration
        /// </summary>
        private readonly int m_Version;

        /// <summary>
        /// The result of the construction, in case the constructor was not able to fully load the AccessList e.g. SII Missing
        /// </summary>
        private readonly IAccessListCheckResult m_PreconditionResult;

        /// <summary>
        /// Private logging
        /// </summary>
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(AccessListChecks));

        /// <summary>
        /// Creates a new instance of an AccessListChecks Object.
        /// </summary>
        /// <param name="integratinoName">The IntegrationName to use for a fallback. </param>
        internal AccessListChecks(string integratinoName)
        {
            // Leaves every rule set and the precondition result null, so only CheckVersion(int)
            // and the overloads that take rules give usable answers on such an instance.
            m_IntegratinoName = integratinoName;
        }

        /// <summary>
        /// Creates a new instance of an AccessListChecks Object.
        /// AccessList can be null which means the access list file is missing. The constructor will not throw any exceptions.
        /// </summary>
        /// <param name="accessList">The AccessList object which was read before with <see cref="AccessListSerialization.ReadFrom(System.Xml.XmlReader)"/> of an prevailing XmlReader</param>
        /// <param name="integrationGuid">The GUID of the SII Integration</param>
        public AccessListChecks(AccessList accessList, string integrationGuid)
        {
            // A null GUID becomes empty, so the ordinal lookup below never calls Equals on null
            // and simply finds no application.
            integrationGuid      = integrationGuid ?? string.Empty;

            if (accessList != null && accessList.SiiApplications != null)
            {
                // The first entry with an exactly equal GUID wins, including case; later
                // duplicates are ignored.
                var app = accessList.SiiApplications.FirstOrDefault(
                    application => application.Guid.Equals(integrationGuid, StringComparison.Ordinal));

                if (app != null)
                {
                    m_Version               = accessList.Version;
                    m_InstrumentClassRules  = app.InstrumentClassRules;
                    m_ModuleRules           = app.ModulRules;
                    m_IntegratinoName       = GetSiiStringResource(app.FriendlyNameResource);
                }
                else
                {
                    // A failed lookup is stored once and returned by every public check, so no
                    // rule is evaluated for an unknown integration.
                    m_PreconditionResult    = new AccessListCheckResults(new List<string> { string.Format(SiiResources.SiiAppNotFound, integrationGuid) });

                    m_Version              = 0;
                    m_InstrumentClassRules = null;
                    m_ModuleRules          = null;
                    m_IntegratinoName      = SiiResources.UnknownSIIApp;
                }
            }
            else
            {
                // A null list, or one without applications, means the file could not be read or
                // verified; every public check then denies with this reason.
                m_PreconditionResult = new AccessListCheckResults(new List<string> { SiiResources.MissingAccessList });

                m_Version              = 0;
                m_InstrumentClassRules = null;
                m_ModuleRules          = null;
                m_IntegratinoName      = SiiResources.UnknownSIIApp;
            }
        }

        /// <summary>
        /// This function tests if the software version is equal or higher the the one in the file. MiniumVersion.
        /// </summary>
        /// <param name="requestedVersion">The version of the software that wants to load the hardware or another SII integration</param>
        /// <returns>
        /// If the Version is OK AccessListCheckresults is returned with AccessListCheckresults.Allowed = true.
        /// If not a AccessListCheckresults is returned with AccessListCheckresults.Allowed = false. The string provides a message for the reasons for denial.
        /// </returns>
        /// <seealso cref="MinimumVersion"/>
        internal IAccessListCheckResult CheckVersion(int requestedVersion)
        {
            s_Logger.Info(string.Format("SiiAccessList:CheckVersion for {0}", m_IntegratinoName));

            IAccessListCheckResult result;
            // With MinimumVersion 1, version 0 from a failed lookup would be denied; the public
            // CheckVersion returns the precondition result before that can happen.
            if (requestedVersion >= MinimumVersion)
            {
                result = new AccessListCheckResults();
            }
            else
            {
                var massages = new List<string>(4);
                massages.Add(string.Format(SiiResources.VersionCheckHeader, m_IntegratinoName));
                massages.Add(string.Format(SiiResources.VersionCheckResult, MinimumVersion, requestedVersion));

                // Log the messages on Warning LogLevel
                massages.ForEach(item => s_Logger.Warn(item));

                result = new AccessListCheckResults(massages);
            }

            return result;
        }

        /// <summary>
        /// This method is the main entry point for all checks and it implements the code for the checks. Both Instrument and Module Rules will be processed in 
        /// the same way.
        /// A caller needs provided a enumerable list of AccessListContexts and a list of rules to be check.
        /// </summary>
        /// <typeparam name="T">The ruletype of the integers <see cref="m_InstrumentClassRules"/> or the (driver) string  <see cref="m_ModuleRules"/></typeparam>
        /// <param name="items">The enumerable list of one or more AccessListContexts that wants to be checked by the rules.</param>
        /// <param name="rules"> the list of rules from the access list which desides which invocation of the SII instrument driver is allowed in combination with
        /// a specific client module.</param>
        /// <param name="resoucePrefix">Describes how the resource strings are named. Otherwise there would be a huge switch case required.</param>
        /// <returns>An IAccessListCheckResult with the answer. If Allowed is false the Message property will return a message describing the reason for denial.</returns>
        private IAccessListCheckResult CheckRules<T>(IEnumerable<AccessListContext<T>> items, IEnumerable<IRule<T>> rules, string resoucePrefix)
        {
            // Rules are copied into a list once so a lazy sequence is not enumerated again for
            // every item.
            List<IRule<T>> lstRules = null;

            if (rules != null)
            {
                lstRules = rules.ToList();
            }

            // No rules at all denies everything: a header naming the integration plus the "Empty"
            // message for the given prefix.
            if (lstRules == null || !lstRules.Any())
            {
                return new AccessListCheckResults(new List<string>(4)
                                                      {
                                                          string.Format(GetSiiStringResource(resoucePrefix + "Header"), m_IntegratinoName),
                                                          string.Format(GetSiiStringResource(resoucePrefix + "Empty"))
                                                      });
            }

            var deniedAccessConsumerClientModuleCombinations = new List<string>(4);

            foreach (var item in items)
            {
                s_Logger.DebugFormat("Checking item = {0}; ModuleName = {1}", item.Item, item.ModuleName);

                // Order matters: the first rule whose Match is true decides, so a catch-all rule
                // placed earlier hides every rule after it.
                var rule = lstRules.FirstOrDefault(r => r.Match(item.Item));

                if (rule != null)
                {
                    var result = rule.AccessAllowed(item.Item, item.ModuleName);

                    if (!result.Allowed)
                    {
                        // Add header on the first Fail
                        if (!deniedAccessConsumerClientModuleCombinations.Any())
                        {
                            // The header is added only before the first reason, so a denial reads
                            // as one header followed by one line per failing item.
                            deniedAccessConsumerClientModuleCombinations.Add(string.Format(GetSiiStringResource(resoucePrefix + "Header"), m_IntegratinoName));
                        }

                        deniedAccessConsumerClientModuleCombinations.Add(result.DenyReason);
                    }
                }
                else
                {
                    // If we could not find a match for the item provide a message
                    if (!deniedAccessConsumerClientModuleCombinations.Any())
                    {
                        deniedAccessConsumerClientModuleCombinations.Add(string.Format(GetSiiStringResource(resoucePrefix + "Header"), m_IntegratinoName));
                    }

                    // An item matched by no rule is denied, not allowed.
                    deniedAccessConsumerClientModuleCombinations.Add(string.Format(GetSiiStringResource(resoucePrefix + "NoMatch")));
                }
            }

            IAccessListCheckResult accessListCheckResults;
            // An empty items sequence leaves this list empty and is allowed.
            if (deniedAccessConsumerClientModuleCombinations.Any())
            {
                accessListCheckResults = new AccessListCheckResults(deniedAccessConsumerClientModuleCombinations);
            }
            else
            {
                accessListCheckResults = new AccessListCheckResults();
            }

            // Log the messages on Warning LogLevel
            if (!accessListCheckResults.Allowed)
            {
                accessListCheckResults.DenyReasons.ToList().ForEach(item => s_Logger.Warn(item));
            }

            return accessListCheckResults;
        }

        internal IAccessListCheckResult CheckInstrumentClassRules(int requestedInstClass, string moduleName, IEnumerable<IRule<int>> instrumentClassRules)
        {
            s_Logger.Info(string.Format("SiiAccessList:CheckInstrumentClassRules for {0}", m_IntegratinoName));
            var singleItemList = new List<AccessListContext<int>> { new AccessListContext<int>(requestedInstClass, moduleName) };
            return CheckRules(singleItemList, instrumentClassRules, "InstrumentClassCheck");
        }

        internal IAccessListCheckResult CheckInstrumentClassRules(IEnumerable<AccessListContext<int>> items, IEnumerable<IRule<int>> instrumentClassRules )
        {
            s_Logger.Info(string.Format("SiiAccessList:CheckInstrumentClassRules for {0}", m_IntegratinoName));
            return CheckRules(items, instrumentClassRules, "InstrumentClassCheck");
        }

        internal IAccessListCheckResult CheckModuleRules(string requestedDriverId, string moduleName, IEnumerable<IRule<string>> moduleRules)
        {
            s_Logger.Info(string.Format("SiiAccessList:CheckModuleRules for {0}", m_IntegratinoName));
            var singleItemList = new List<AccessListContext<string>> {new AccessListContext<string>(requestedDriverId, moduleName)};
            return CheckRules(singleItemList, moduleRules, "ModuleCheck");
        }

        internal IAccessListCheckResult CheckModuleRules(IEnumerable<AccessListContext<string>> items, IEnumerable<IRule<string>> moduleRules)
        {
            s_Logger.Info(string.Format("SiiAccessList:CheckModuleRules for {0}", m_IntegratinoName));
            return CheckRules(items, moduleRules, "ModuleCheck");
        }

        // Safe get the resourceid
        private string GetSiiStringResource(string resourceId)
        {
            string resourceString;
            try
            {
                // Resource names are built as prefix plus "Header", "Empty" or "NoMatch", e.g.
                // "ModuleCheckHeader"; a missing key falls back to the key text itself.
                resourceString = SiiResources.ResourceManager.GetString(resourceId);

                // null is acceptable for main language file so in this case fall back to resource id inside the file
                if (resourceString == null)
                {
                    resourceString = resourceId;
                }
            }
            catch (ArgumentNullException error)
            {
                // Only a null id ends up here, so there is no key to fall back to and the text
                // becomes empty.
                s_Logger.Error(error);
                resourceString = string.Empty;
            }
            catch (InvalidOperationException error)
            {
                s_Logger.Error(error);
                resourceString = resourceId;
            }
            catch (MissingManifestResourceException error)
            {
                s_Logger.Error(error);
                resourceString = resourceId;
            }
            catch (MissingSatelliteAssemblyException error)
            {
                s_Logger.Error(error);
                resourceString = resourceId;
            }

            return resourceString;
        }

        /// <summary>
        /// This function tests if the software version is equal or higher the the one in the file. MiniumVersion.
        /// </summary>
        /// <returns>
        /// If the Version is OK AccessListCheckresults is returned with AccessListCheckresults.Allowed = true.
        /// If not a AccessListCheckresults is returned with AccessListCheckresults.Allowed = false. The string provides a message for the reasons for denial.
        /// </returns>
        /// <seealso cref="MinimumVersion"/>
        public IAccessListCheckResult CheckVersion()
        {
            // A failed construction overrides the version check, so a missing list or unknown GUID
            // is reported before any version comparison.
            var result = m_PreconditionResult;
            if (result == null)
            {
                result = CheckVersion(m_Version);
            }

            else
            {
                // Log the messages on Warning LogLevel
                result.DenyReasons.ToList().ForEach(item => s_Logger.Warn(item));
            }

            return result;
        }

        /// <summary>
        /// This method checks if the instrument (integers stand for different instrument types) may be used with a specific integration <see cref="m_InstrumentClassRules"/> . Since this method
        /// is most of the time used inside the constructor of the instrument manager or module wrapper no moduleinfo is passed.
        /// </summary>
        /// <param name="requestedInstClass">Instrument class</param>
        /// <returns>An IAccessListCheckResult with the answer. If Allowed is false the Message property will return a message describing the reason for denial.</returns>
        public IAccessListCheckResult CheckInstrumentClassRules(int requestedInstClass)
        {
            // An empty module name makes InstrumentClassIsLowerEqualRule use its message without a
            // module.
            return CheckInstrumentClassRules(requestedInstClass, string.Empty);
        }

        /// <summary>
        /// This method checks if the instrument (integers stand for different instrument types) in combination with the client module may be used by with a specific integration <see cref="m_InstrumentClassRules"/> .
        /// In most cases this method should be called when calling methods like GetAllSvcIDs etc. in the if the client module is known and the client module name should be 
        /// passed down to the module wrapper.
        /// </summary>
        /// <param name="requestedInstClass">Instrument class like MiniUnDac2</param>
        /// <param name="moduleName">The module name (declared in Client.ModuleInfo.ModuleName of the client <seealso cref="WcfClientBase{T}.ModuleName"/></param>
        /// <returns>An IAccessListCheckResult with the answer. If Allowed is false the Message property will return a message describing the reason for denial.</returns>
        public IAccessListCheckResult CheckInstrumentClassRules(int requestedInstClass, string moduleName)
        {
            var singleItemList = new List<AccessListContext<int>>
                                 {
                                     new AccessListContext<int>(requestedInstClass, moduleName)
                                 };
            return CheckInstrumentClassRules(singleItemList);
        }

        /// <summary>
        /// This method checks if the instrument classes (integers stand for different instrument types) in combination with the client module may be used by a given integration <see cref="m_InstrumentClassRules"/> .
        /// In most cases this method should be called when calling methods like GetAllSvcIDs etc. in the if the client module is known and the client module name should be 
        /// passed down to the module wrapper. Additionally in some cases various (Instrument class, module) tuples need to be checked.
        /// </summary>
        /// <param name="items">A list of Instrument class, module tuples <see cref="AccessListContext{T}.Item"/> and <see cref="AccessListContext{T}.ModuleName"/> </param>
        /// <returns>An IAccessListCheckResult with the answer. If Allowed is false the Message property will return a message describing the reason for denial. 
        /// On error a different message is returned.</returns>
       public IAccessListCheckResult CheckInstrumentClassRules(IEnumerable<AccessListContext<int>> items)
        {
            // The precondition result is the same object on each call; its reasons are logged
            // again on every check.
            var result = m_PreconditionResult;
            if (result == null)
            {
                result = CheckInstrumentClassRules(items, m_InstrumentClassRules);
            }

            else 
            {
                // Log the messages on Warning LogLevel
                result.DenyReasons.ToList().ForEach(item => s_Logger.Warn(item));
            }
             
           return result;
        }

        /// <summary>
        /// Checks if combination of a client module calling into the driver used by the integration is permitted. 
        /// </summary> 
        /// <param name="requestedDriverId">C55I-BalsOnline, C35I-BalsOnline, C66I-BalsOnline, etc.</param>
        /// <param name="moduleName">The module name (declared in Client.ModuleInfo.ModuleName of the client <seealso cref="WcfClientBase{T}.ModuleName"/></param>
        /// <returns>An IAccessListCheckResult with the answer. If Allowed is false the Message property will return a message describing the reason for denial.</returns>
        public IAccessListCheckResult CheckModuleRules(string requestedDriverId, string moduleName)
        {
            var singleItemList = new List<AccessListContext<string>>
                                 {
                                     new AccessListContext<string>(requestedDriverId, moduleName)
                                 };
            return CheckModuleRules(singleItemList);
        }

        /// <summary>
        /// Check if many combinations of drivers calling client modules are allowed.
        /// </summary>
        /// <param name="items"></param>
        /// <returns>An IAccessListCheckResult with the answer. If Allowed is false the Message property will return a message describing the reason for denial.</returns>
        public IAccessListCheckResult CheckModuleRules(IEnumerable<AccessListContext<string>> items)
        {
            var result = m_PreconditionResult;
            if (result == null)
            {
                result = CheckModuleRules(items, m_ModuleRules);
            }
            else 
            {
                // Log the messages on Warning LogLevel
                result.DenyReasons.ToList().ForEach(item => s_Logger.Warn(item));
            }

            return result;
        }
    }
}
