using System;
using Mivotor.Chromeleon.Common.UserManagement.Data;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;
using Mivotor.Common.ReportFormula;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.UserData
{
    /// <summary>
    /// A <see cref="IReportObject"/> representing a UserData value in a report.
    /// </summary>
    public class UserDataReportObject : ReportObjectBase
    {
        /// <summary>
        /// Constructs a new instance of <see cref="UserDataReportObject"/> with the given
        /// identity value.
        /// </summary>
        /// <param name="identity">The data represented by this report object.</param>
        public UserDataReportObject( IIdentity identity )
        {
            Identity = identity;
        }

        /// <summary>
        /// Returns the data represented by this instance
        /// </summary>
        public IIdentity Identity { get; private set; }

        /// <summary>
        /// Returns the <see cref="IReportObjectDescription"/> describing the report object 
        /// variables available for this object.
        /// </summary>
        public override IReportObjectDescription Description => UserDataReportCategory.NeutralInstance;

        /// <summary>
        /// Gets the default <see cref="ReportValue"/> of this object.
        /// </summary>
        /// <returns>The default value as a <see cref="ReportValue"/></returns>
        public override ReportValue GetDefaultValue()
        {
            // The default value is the user ID, the same value the userId variable returns.
            return ComputeUserId( Identity );
        }

        /// <summary>
        /// Gets the value of a specific report variable as <see cref="ReportValue"/>
        /// </summary>
        /// <param name="identifier">The identifier of the value to retrieve</param>
        /// <param name="arguments">The arguments to use when evaluating the report variable</param>
        /// <returns>The <see cref="ReportValue"/> of the variable</returns>
        public override ReportValue GetValue( string identifier, IReportVariableArguments arguments )
        {
            // NeutralInstance is always a UserDataReportCategory, so this cast yields an instance.
            // Identifiers that resolve to none of the three ids fall through to the default
            // branch.
            string varName = ( UserDataReportCategory.NeutralInstance as UserDataReportCategory ).TryGetIdCaseInsensitively( identifier );

            switch ( varName )
            {
                case UserDataReportCategory.UserNameId:
                    return ComputeUserName( Identity );

                case UserDataReportCategory.UserIdId:
                    return ComputeUserId( Identity );

                case UserDataReportCategory.JobTitleId:
                    return ComputeJobTitle( Identity );

                default:
                    return UnknownVariableError( UserDataVariableResources.NAME_USER_DATA_CATEGORY, identifier );
            }
        }

        private static ReportValue ComputeJobTitle( IIdentity identity )
        {
            // Job title and full name need a UserData identity. Any other IIdentity, including
            // null, yields ERR_MISSING_USER_DATA.
            return ComputeFor( identity, ( global::Mivotor.Chromeleon.Common.UserManagement.Data.UserData ud ) => ud.JobTitle );
        }

        private static ReportValue ComputeUserId( IIdentity identity )
        {
            // The user ID works for any IIdentity because it only reads Name.
            return ComputeFor( identity, ( IIdentity id ) => id.Name );
        }

        private static ReportValue ComputeUserName( IIdentity identity )
        {
            return ComputeFor( identity, ( global::Mivotor.Chromeleon.Common.UserManagement.Data.UserData ud ) => ud.FullName );
        }

        /// <summary>
        /// A null identity also fails the "as" cast, so it returns the missing-user-data error
        /// instead of throwing.
        /// </summary>
        private static ReportValue ComputeFor<T>( IIdentity identity, Func<T, string> selector ) where T : class, IIdentity
        {
            var identityCast = identity as T;
            if ( identityCast == null )
            {
                return ReportUtilities.Error( UserDataVariableResources.ERR_MISSING_USER_DATA );
            }

            // A null property value is shown as an empty string, not as an error.
            var val = MapNullToEmptyString( selector( identityCast ) );
            return new ReportValue( val );
        }

        private static string MapNullToEmptyString( string value )
        {
            if ( string.IsNullOrEmpty( value ) )
            {
                return string.Empty;
            }

            return value;
        }
    }
}
