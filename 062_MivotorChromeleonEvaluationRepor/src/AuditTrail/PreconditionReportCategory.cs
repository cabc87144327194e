/*
 * Builds a report category whose variables are the distinct device properties written in an
 * injection's audit trail. GetInstance finds the audit trail from an audit trail, injection,
 * chromatogram or signal item. When none is found, it returns one shared neutral instance that has
 * no variables. Otherwise it creates a new category. That category scans the messages once, keeps
 * PropertyWritten entries at or above an audit level threshold, and turns each new
 * "Device.PropertyName" path into a report variable.
 */
using System.Collections.Generic;
using System.Globalization;
using Mivotor.Chromeleon.Common.UserProfiles;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
    /// <summary>
    /// This report category contains the precondition report items taken from the audit trail.
    /// </summary>
    public class PreconditionReportCategory : ReportObjectDescription
    {
        /// <summary>
        /// Both values are cast to AuditLevel. The service mode value is lower, so more messages
        /// pass the Level &gt;= threshold test.
        /// </summary>
        const int c_DefaultAuditLevel = -48;
        const int c_ServiceModeAuditLevel = -64;

        static PreconditionReportCategory s_NeutralInstance;
        /// <summary>
        /// Stays null for the neutral instance, because the constructor only fills it when an audit
        /// trail is given.
        /// </summary>
        List<AuditTrailVariableDescription> m_AuditTrailVariables;

        /// <summary>
        /// The AuditTrailVariables are used to get the report categories
        /// </summary>
        public IList<AuditTrailVariableDescription> AuditTrailVariables
        {
            get
            { return m_AuditTrailVariables; }
        }

        /// <summary>
        /// Creates the report formula category for handling audit trail report items
        /// </summary>
        PreconditionReportCategory(IAuditTrail auditTrail)
            : base(AuditTrailVariableResources.NAME_PRECONDITION_CATEGORY, 791)
        {
            if(auditTrail != null)
            {
                m_AuditTrailVariables = new List<AuditTrailVariableDescription>();
                GetReportVariableDescriptions(m_AuditTrailVariables, auditTrail);
                foreach(var item in m_AuditTrailVariables)
                {
                    var description = CreateReportVariableDescription(item);
                    AddVariableDescription(description);
                }
            }
        }

        /// <summary>
        /// Keeps the first message seen for each "Device.PropertyName" path, in the order Messages
        /// returns them. Later messages with the same path are skipped. The set uses the default
        /// ordinal string comparer, so paths that differ only in letter case are treated as
        /// distinct.
        /// </summary>
        static void GetReportVariableDescriptions(List<AuditTrailVariableDescription> auditVariableDescriptons, IAuditTrail auditTrail)
        {
            if(auditTrail == null)
            {
                return;
            }
            var auditLevel = GetAuditLevel();

            var set = new HashSet<string>();

            foreach(var message in auditTrail.Messages)
            {
                // A message needs both a device and a property name, because together they form
                // the variable path.
                if(message.Category == AuditTrailMessageCategory.PropertyWritten &&
                   message.Level >= auditLevel &&
                   message.Device != null &&
                   message.PropertyName != null)
                {
                    var path = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", message.Device, message.PropertyName);
                    if(!set.Contains(path))
                    {
                        set.Add(path);
                        auditVariableDescriptons.Add(new AuditTrailVariableDescription(message));
                    }
                }
            }
        }

        /// <summary>
        /// Which of the two thresholds applies depends on the user profile's service mode flag at
        /// the time of the call, so the flag is read again for every category built.
        /// </summary>
        static Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel GetAuditLevel()
        {
            var auditLevel = (Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel) c_DefaultAuditLevel;

            var serviceMode = UserProfiles.ServiceMode;
            if(serviceMode)
            {
                // in service mode, every audit trail for PropertyWritten should be shown even if the property audit level is not set to service.
                // so we force debug on here
                auditLevel = (Mivotor.Chromeleon.Common.Symbols.Interfaces.AuditLevel) c_ServiceModeAuditLevel;
            }
            return auditLevel;
        }

        /// <summary>
        /// Uses the audit path as the variable name and the description both as plain text and
        /// quoted. The variable has no parameters.
        /// </summary>
        IReportVariableDescription CreateReportVariableDescription(AuditTrailVariableDescription description)
        {
            return new ReportVariableDescription(description.Path,
                                                 description.Description,
                                                 description.Description.Quote(),
                                                 description.ValueType,
                                                 description.UnitFormula,
                                                 description.DefaultFormat,
                                                 ReportVariableParameterDescription.NoParameters,
                                                 0);
        }

        static IAuditTrail GetAuditTrail(IChromatogram chromatogram)
        {
            return chromatogram != null ? chromatogram.Injection != null ? chromatogram.Injection.AuditTrail : null : null;
        }

        /// <summary>
        /// Created on first access and then reused; because its audit trail is null, it adds no
        /// variable descriptions.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if(s_NeutralInstance == null)
                {
                    s_NeutralInstance = new PreconditionReportCategory(null);
                }
                return s_NeutralInstance;
            }
        }

        /// <summary>
        /// The type checks run in this order, so an item matching several interfaces resolves by
        /// the first match. A signal only counts when its parent is an injection. Null or
        /// unrecognized items, and items without an audit trail, fall back to the neutral instance.
        /// </summary>
        public static IReportObjectDescription GetInstance(IDataItem item)
        {
            IAuditTrail auditTrail = null;
            if(item is IAuditTrail)
            {
                auditTrail = item as IAuditTrail;
            }
            else if(item is IInjection)
            {
                var injection = item as IInjection;
                auditTrail = injection.AuditTrail;
            }
            else if(item is IChromatogram)
            {
                var chromatogram = item as IChromatogram;
                var injection = chromatogram.Injection;
                if(injection != null)
                {
                    auditTrail = injection.AuditTrail;
                }
            }
            else if(item is ISignal)
            {
                var signal = item as ISignal;
                var injection = (signal.Parent as IInjection);
                if(injection != null)
                {
                    auditTrail = injection.AuditTrail;
                }
            }
            if(auditTrail == null)
            {
                return PreconditionReportCategory.NeutralInstance;
            }
            return new PreconditionReportCategory(auditTrail);
        }
    }
}
