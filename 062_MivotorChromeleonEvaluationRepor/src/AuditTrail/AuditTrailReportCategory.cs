/*
 * Builds a report category with one variable per distinct Device.PropertyName path found in an
 * audit trail's command, level-of-command and service-mode messages. GetInstance finds the audit
 * trail behind an audit trail, injection, chromatogram or signal item and builds a new category
 * for it. When no audit trail is found it returns the shared neutral instance, which has no
 * variables. The constructor collects descriptions through GetReportVariableDescriptions and
 * registers each as a report variable that takes zero to two parameters edited by
 * AuditTrailParametersControl. The lowest audit level that qualifies depends on the user profile's
 * service mode flag.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.Globalization;

using Mivotor.Chromeleon.Data;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;
using Mivotor.Chromeleon.Functionality.DataItemUtilities;
using Wintellect.PowerCollections;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
    /// <summary>
    /// Provides access to all variable descriptions. This is the central place to design variable descriptions.
    /// </summary>
    /// <remarks>
    /// The names have to be localized here, but the resource strings have to be located in the namespace of <see cref="AuditTrailVariableResources"/> where they were originally designed.
    /// </remarks>
    public class AuditTrailReportCategory : ReportObjectDescription
    {
        #region fields

        /// <summary>
        /// Created on the first read of NeutralInstance and then shared by every item for which no
        /// audit trail is found.
        /// </summary>
        private static AuditTrailReportCategory s_NeutralInstance;
        /// <summary>
        /// Stays null when the category is built without an audit trail, so AuditTrailVariables
        /// returns null for the neutral instance, not an empty list.
        /// </summary>
        private List<AuditTrailVariableDescription> m_AuditTrailVariables;

        #endregion

        #region constructors

        /// <summary>
        /// With a null audit trail nothing is added, which is how the neutral instance ends up with
        /// an empty description.
        /// </summary>
        private AuditTrailReportCategory(IAuditTrail auditTrail)
            : base(AuditTrailVariableResources.NAME_AUDIT_TRAIL_CATEGORY, 133)
        {
            if (auditTrail != null)
            {
                m_AuditTrailVariables = new List<AuditTrailVariableDescription>();
                // Fills the list in message order, so the first qualifying message for each path
                // supplies that variable's description.
                GetReportVariableDescriptions(m_AuditTrailVariables, auditTrail);

                foreach (AuditTrailVariableDescription description in m_AuditTrailVariables)
                {
                    IReportVariableDescription variableDescription = CreateReportVariableDescription(description);
                    AddVariableDescription(variableDescription);
                }
            }
        }

        #endregion

        #region public properties

        public IList<AuditTrailVariableDescription> AuditTrailVariables { get { return this.m_AuditTrailVariables; } }

        #endregion

        #region protected methods

        private static void GetReportVariableDescriptions(List<AuditTrailVariableDescription> auditVariableDescriptons, IAuditTrail auditTrail)
        {
            if (auditTrail == null)
            {
                return;
            }

            var auditLevel = GetAuditLevel();

            // Uses the default case-sensitive comparer, unlike the case-insensitive set in
            // PreconditionReportObject, so paths that differ only in case become separate
            // variables here.
            HashSet<string> existingPaths = new HashSet<string>();

            // Note: We do not include all audit trail messages here because
            // some of them may not occur in this chromatogram's audit trail
            // but in another chromatogram's audit trail. If we would insert
            // them here the chromatogram with the non-matching audit trail
            // would have to be recalculated unnecessarily.
            // The "Precondition" variable will work for any chromatogram.
            foreach (var message in auditTrail.Messages)
            {
                if (message.Category.IsAnyCommand() || message.Category == InstrumentServerInterfaces.AuditTrailMessageCategory.LevelOfCommand || message.Category == InstrumentServerInterfaces.AuditTrailMessageCategory.ServiceMode)
                {
                    // Messages with no device, property name or value are skipped. For example, a
                    // message with Device "Pump" and PropertyName "Flow" gives the path
                    // "Pump.Flow", and later messages with that same path add nothing.
                    if (message.Level >= auditLevel && message.Device != null && message.PropertyName != null && message.PropertyValue != null)
                    {
                        string path = string.Format(CultureInfo.InvariantCulture, "{0}.{1}", message.Device, message.PropertyName);
                        if (!existingPaths.Contains(path))
                        {
                            existingPaths.Add(path);
                            auditVariableDescriptons.Add(new AuditTrailVariableDescription(message));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns Information normally and NoneMask when the current user profile is in service
        /// mode; the result is the lower bound compared with each message's Level.
        /// </summary>
        private static Common.Symbols.Interfaces.AuditLevel GetAuditLevel()
        {
            var auditLevel = Common.Symbols.Interfaces.AuditLevel.Information;
            var serviceMode = Common.UserProfiles.UserProfiles.ServiceMode;
            if (serviceMode)
            {
                auditLevel = Common.Symbols.Interfaces.AuditLevel.NoneMask;
            }
            return auditLevel;
        }

        private IReportVariableDescription CreateReportVariableDescription(AuditTrailVariableDescription description)
        {
            const int parameterMin = 0;
            const int parameterMax = 2;

            // Every generated variable accepts between zero and two arguments, which are held in
            // an AuditTrailParameters container and edited with AuditTrailParametersControl.
            ReportVariableParameterDescription parameters = new ReportVariableParameterDescription(parameterMin, parameterMax);
            parameters.ParameterContainerType = typeof(AuditTrailParameters);
            parameters.EditorControlType = typeof(AuditTrailParametersControl);

            // The description's Path becomes the variable identifier, and its Description text is
            // used twice: once as given and once quoted through StringHelper.Quote.
            ReportVariableDescription reportVariableDescription = new ReportVariableDescription(description.Path, description.Description, StringHelper.Quote(description.Description), description.ValueType, description.UnitFormula, description.DefaultFormat, parameters, 0);
            return reportVariableDescription;
        }

        #endregion

        #region static methods

        /// <summary>
        /// Read by GetInstance whenever it finds no audit trail, so all such items share this one
        /// object.
        /// </summary>
        public static IReportObjectDescription NeutralInstance
        {
            get
            {
                if (s_NeutralInstance == null)
                {
                    s_NeutralInstance = new AuditTrailReportCategory(null);
                }
                return s_NeutralInstance;
            }
        }

        /// <summary>
        /// IAuditTrail is tested first, so an item that implements several of these interfaces is
        /// treated as an audit trail. A null item matches no branch and gets the neutral instance.
        /// </summary>
        public static IReportObjectDescription GetInstance(IDataItem item)
        {
            IAuditTrail auditTrail = null;
            if (item is IAuditTrail)
            {
                auditTrail = item as IAuditTrail;
            }
            else if (item is IInjection)
            {
                IInjection injection = item as IInjection;
                // An injection whose AuditTrail is null also ends up with the neutral instance.
                auditTrail = injection.AuditTrail;
            }
            else if (item is IChromatogram)
            {
                IChromatogram chromatogram = item as IChromatogram;
                IInjection injection = chromatogram.Injection;
                if (injection != null)
                {
                    auditTrail = injection.AuditTrail;
                }
            }
            else if (item is ISignal)
            {
                ISignal signal = item as ISignal;
                // A signal counts only when its Parent is an injection; any other parent leaves
                // the audit trail null.
                IInjection injection = signal.Parent as IInjection;
                if (injection != null)
                {
                    auditTrail = injection.AuditTrail;
                }
            }

            if (auditTrail == null)
            {
                // return a description without any variables
                return NeutralInstance;
            }

            // A new category is built on every call that finds an audit trail, so all of its
            // messages are scanned again each time.
            return new AuditTrailReportCategory(auditTrail);
        }

        private static IAuditTrail GetAuditTrail(IChromatogram chromatogram)
        {
            if (chromatogram != null)
            {
                IInjection injection = chromatogram.Injection;
                if (injection != null)
                {
                    return injection.AuditTrail;
                }
            }
            return null;
        }

        #endregion
    }
}
