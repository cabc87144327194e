/*
 * Answers report formula variable requests for one audit trail event. GetValue passes the
 * identifier through the shared category instance and dispatches to one calculator per variable.
 * Each calculator first rejects any arguments, then reads the wrapped event or, when the event is
 * null, returns a no-data error value. Errors come back as ReportValue objects holding an
 * exception, not as thrown exceptions, and unknown identifiers get the base class's
 * unknown-variable error.
 */
using System;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Time;
using Mivotor.Chromeleon.Evaluation.ReportCategories.UserData;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.DataAuditTrail
{
    /// <summary>
    /// Implements all variables of <see cref="DataAuditTrailEventReportCategory"/>.
    /// </summary>
    internal class DataAuditTrailEventReportObject : ReportObjectBase
    {
        /// <summary>
        /// The event may be null; the object still answers, and each variable called without
        /// arguments then yields the no-data error.
        /// </summary>
        public DataAuditTrailEventReportObject(DataAuditTrailEvent dataAuditTrailEvent)
        {
            Event = dataAuditTrailEvent;
        }

        public DataAuditTrailEvent Event { get; private set; }

        /// <summary>
        /// Gets a description of this report object.
        /// </summary>
        /// <value>Gets a reference to the category's description.</value>
        public override IReportObjectDescription Description
        {
            get { return DataAuditTrailEventReportCategory.NeutralInstance; }
        }

        /// <summary>
        /// Gets the value of a variable with the given <paramref name="identifier"/>.
        /// </summary>
        /// <param name="identifier">Identifier of the variable.</param>
        /// <param name="arguments"><see cref="IReportVariableArguments"/> object containing parameters of the called variable.</param>
        /// <returns>The value of the variable with the specified <paramref name="identifier"/>.</returns>
        public override ReportValue GetValue(string identifier, IReportVariableArguments arguments)
        {
            // The cast succeeds because NeutralInstance only ever creates a
            // DataAuditTrailEventReportCategory; GetIdCaseInsensitively turns the caller's
            // identifier into the id that the switch compares against the category constants.
            var category = (DataAuditTrailEventReportCategory.NeutralInstance as DataAuditTrailEventReportCategory);
            switch (category.GetIdCaseInsensitively(identifier))
            {
                case DataAuditTrailEventReportCategory.NameId:
                    return CalculateName(arguments);
                case DataAuditTrailEventReportCategory.TimeId:
                    return CalculateTime(arguments);
                case DataAuditTrailEventReportCategory.EventTypeId:
                    return CalculateEventType(arguments);
                case DataAuditTrailEventReportCategory.OperatorId:
                    return CalculateOperator(arguments);
                case DataAuditTrailEventReportCategory.DescriptionId:
                    return CalculateDescription(arguments);
            }

            // Reached for any identifier the lookup does not map to one of the five ids; the
            // category name is passed along for the error text.
            return UnknownVariableError(DataAuditTrailVariableResources.NAME_AUDITTRAILEVENT_CATEGORY, identifier);
        }

        public override ReportValue GetDefaultValue()
        {
            // The default value is the event name; ReportVariableArguments.Empty keeps the
            // zero-argument check in CalculateName satisfied.
            return GetValue(DataAuditTrailEventReportCategory.NameId, ReportVariableArguments.Empty);
        }

        private ReportValue CalculateName(IReportVariableArguments arguments)
        {
            // Every variable here takes no parameters, so any argument yields an error asking for
            // zero, before the event is even checked.
            if (arguments.Count != 0)
                return InvalidParameterCountError(0);

            if (Event != null)
                return new ReportValue(Event.Name);

            return CreateNoDataError();
        }

        private ReportValue CalculateTime(IReportVariableArguments arguments)
        {
            if (arguments.Count != 0)
                return InvalidParameterCountError(0);

            // The timestamp is wrapped in a TimeReportObject, matching the time category this
            // variable was registered with in the category constructor.
            if (Event != null)
                return new ReportValue(new TimeReportObject(Event.Timestamp, false));

            return CreateNoDataError();
        }

        private ReportValue CalculateEventType(IReportVariableArguments arguments)
        {
            if (arguments.Count != 0)
                return InvalidParameterCountError(0);

            if (Event != null)
                return new ReportValue(Event.EventTypeName);

            return CreateNoDataError();
        }

        private ReportValue CalculateOperator(IReportVariableArguments arguments)
        {
            if (arguments.Count != 0)
                return InvalidParameterCountError(0);

            if (Event != null)
            {
                // Operator information is wrapped as a user data report object, so the value is an
                // object of the user data category rather than a string.
                var reportObject = new UserDataReportObject(Event.OperatorInfo);
                return new ReportValue(reportObject);
            }

            return CreateNoDataError();
        }

        private ReportValue CalculateRole(IReportVariableArguments arguments)
        {
            if (arguments.Count != 0)
                return InvalidParameterCountError(0);

            return CreateNoDataError();
        }

        private ReportValue CalculateDescription(IReportVariableArguments arguments)
        {
            if (arguments.Count != 0)
                return InvalidParameterCountError(0);

            if (Event != null)
                return new ReportValue(Event.Description);

            return CreateNoDataError();
        }

        /// <summary>
        /// Builds the no-data error as a ReportValue carrying an InvalidOperationException with the
        /// localized message; nothing is thrown, so the error travels onward as the variable's
        /// value.
        /// </summary>
        private static ReportValue CreateNoDataError()
        {
            var message = DataAuditTrailVariableResources.ERR_NO_AUDITTRAILEVENT_AVAILABLE;
            Exception exception = new InvalidOperationException(message);
            return new ReportValue(exception);
        }
    }
}
