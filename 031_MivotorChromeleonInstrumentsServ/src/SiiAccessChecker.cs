/*
 * Decides whether a client may use an instrument, combining a license flag, an optional context
 * and a stored access list. CheckAccess is the entry point: a license without a context is denied
 * outright, and a present context leads to version, instrument class and module checks, in that
 * order. Every check result passes through CheckResult, which throws
 * InstrumentServerAccessDeniedException carrying the deny reasons, so the first failing check
 * stops the rest. The class and module checks read their data from a symbol table that is built
 * from the instrument on first use.
 */
namespace Mivotor.Chromeleon.Instruments.Server
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Mivotor.Chromeleon.Common.Sii.AccessList;
    using Mivotor.Chromeleon.Common.Symbols.Interfaces;
    using Mivotor.Chromeleon.Common.UserManagement.Logon;
    using Mivotor.Chromeleon.Data.Common.Replication.Exceptions;
    using Mivotor.Chromeleon.Instruments.Server.Properties;

    /// <summary>
    /// Limits access to its instrument according to the SII license and access list
    /// </summary>
    internal class SiiAccessChecker
    {
        private readonly IInstrumentStatus m_Instrument;
        private readonly bool m_SiiLicenseAvailable;
        private readonly SiiContext m_Context;
        /// <summary>
        /// Not readonly: it is filled lazily and can be replaced through SymbolTable.
        /// </summary>
        private ISymbolTable m_SymbolTable;

        /// <summary>
        /// Initializes a new instance of the <see cref="SiiAccessChecker"/> class
        /// </summary>
        /// <param name="instrument">The SII device accessed by this class's methods</param>
        /// <param name="siiLicenseAvailable">Indicates whether a valid SII license has been installed</param>
        /// <param name="context">Current context information (server type, system time, etc.)</param>
        public SiiAccessChecker(IInstrumentStatus instrument, bool siiLicenseAvailable, SiiContext context)
        {
            // Only the instrument is required; a null context is allowed and changes how
            // CheckAccess behaves.
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }

            this.m_Instrument = instrument;
            this.m_SiiLicenseAvailable = siiLicenseAvailable;
            this.m_Context = context;
        }

        /// <summary>
        /// Gets the device on which this instance performs most of its operations
        /// </summary>
        public IInstrumentStatus Instrument
        {
            get
            {
                return this.m_Instrument;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this computer has an SII license
        /// </summary>
        public bool SiiLicenseAvailable
        {
            get
            {
                return this.m_SiiLicenseAvailable;
            }
        }

        /// <summary>
        /// Gets information about the current context (date and time, server type, and so on)
        /// </summary>
        public SiiContext Context
        {
            get
            {
                return this.m_Context;
            }
        }

        internal ISymbolTable SymbolTable
        {
            get
            {
                // The table is built on first access and cached; assigning null through the setter
                // makes the next get build it again.
                if (this.m_SymbolTable == null)
                {
                    this.m_SymbolTable = InstrumentMethodCompiler.CreateSymbolTable(this.Instrument);
                }

                return this.m_SymbolTable;
            }

            set
            {
                this.m_SymbolTable = value;
            }
        }

        /// <summary>
        /// Ensures that this Client's SII license and context information
        /// enable it to access its <see cref="Instrument" />
        /// </summary>
        public void CheckAccess()
        {
            // Three cases: license and no context is denied; any context runs the access list
            // checks whatever the license flag; no license and no context returns with no checks
            // at all.
            if (this.SiiLicenseAvailable && (this.Context == null))
            {
                throw new InstrumentServerAccessDeniedException(Resources.ErrorOnlySIIAllowed);
            }

            if (this.Context != null)
            {
                AccessList accessList = AccessListSerialization.SecuredReadFrom();
                AccessListChecks accessListChecks = new AccessListChecks(accessList, this.Context.Key);
                // The version check runs first, and a failure here throws before the class and
                // module rules are read.
                SiiAccessChecker.CheckResult(accessListChecks.CheckVersion());
                this.CheckInstrumentClassRules(accessListChecks);
                this.CheckModuleRules(accessListChecks);
            }
        }

        private static void CheckResult(IAccessListCheckResult result)
        {
            // A null result counts as allowed.
            if ((result != null) && (result.Allowed == false))
            {
                string reasons = string.Empty;
                // Reasons are joined with line breaks; for reasons "A" and "B" the message is "A",
                // a newline, then "B". With no reasons the exception message is empty.
                foreach (string reason in result.DenyReasons)
                {
                    if (string.IsNullOrEmpty(reasons))
                    {
                        reasons = reason;
                    }
                    else
                    {
                        reasons = reasons + Environment.NewLine + reason;
                    }
                }

                throw new InstrumentServerAccessDeniedException(reasons);
            }
        }

        private void CheckInstrumentClassRules(AccessListChecks accessListChecks)
        {
            IDevice sys = this.SymbolTable.Child("System") as IDevice;
            if (sys == null)
            {
                throw new InstrumentServerAccessDeniedException(Resources.ErrorNoSystemDevice);
            }

            // The required license class must exist as a numeric property of the System device, or
            // access is denied.
            INumericProperty requiredLicenseClass = sys.Child("RequiredLicenseClass") as INumericProperty;
            if (requiredLicenseClass == null)
            {
                string systemRequiredLicenseClass = "System" + '.' + "RequiredLicenseClass";
                string message = string.Format(CultureInfo.CurrentCulture, Resources.ErrorMissingPropertyFormat, systemRequiredLicenseClass);
                throw new InstrumentServerAccessDeniedException(message);
            }

            double requiredLicenseClassValue = requiredLicenseClass.Value.Value;
            // Convert.ToInt32 rounds halves to even, so 0.5 would become 0; a value within 1e-10
            // of 0.5 is mapped to 1 first. For example, 2.0 gives 2 and 0.5 gives 1.
            if (Math.Abs(requiredLicenseClassValue - 0.5) < 1e-10)
            {
                requiredLicenseClassValue = 1.0;
            }

            SiiAccessChecker.CheckResult(accessListChecks.CheckInstrumentClassRules(Convert.ToInt32(requiredLicenseClassValue)));
        }

        private void CheckModuleRules(AccessListChecks accessListChecks)
        {
            // The capacity of 6 is only an initial size; the list grows for more modules.
            List<AccessListContext<string>> contexts = new List<AccessListContext<string>>(6);
            // Every device child except the System device, matched case-insensitively, counts as a
            // module.
            IEnumerable<ISymbol> modules = from symbol in this.SymbolTable.Children
                                           where symbol.Type == SymbolType.Device && !symbol.Name.Equals("System", StringComparison.OrdinalIgnoreCase)
                                           select symbol;
            foreach (ISymbol module in modules)
            {
                string moduleTypeId;
                // DriverID is preferred, then ModelNo; a module with neither still gets listed,
                // with an empty type id.
                IStringProperty driverId = module.Child("DriverID") as IStringProperty;
                if (driverId != null)
                {
                    moduleTypeId = driverId.Value;
                }
                else
                {
                    IStringProperty modelNumber = module.Child("ModelNo") as IStringProperty;
                    moduleTypeId = (modelNumber != null) ? modelNumber.Value : string.Empty;
                }

                contexts.Add(new AccessListContext<string>(moduleTypeId, module.Name));
            }

            // All modules go to the access list in one call, so any denied module denies the whole
            // instrument.
            SiiAccessChecker.CheckResult(accessListChecks.CheckModuleRules(contexts));
        }
    }
}
