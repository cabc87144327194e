using System;
using System.Linq;

using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Static helper methods for <see cref="IComponent"/>.
    /// </summary>
    public static class ComponentHelper
    {
        /// <summary>
        /// Gets the processing method of the component.
        /// </summary>
        /// <param name="component">The instance.</param>
        /// <returns>The <see cref="IProcessingMethod"/>.</returns>
        public static IProcessingMethod GetProcessingMethod( this IComponent component )
        {
            // A null component is rejected here, while a component that is not in a component list
            // gives null.
            if ( component == null )
                throw new ArgumentNullException( "component" );

            // A component reaches its method only through its owning component list, so no list
            // means no method.
            var parentAsComponentList = component.Parent as IComponentList;

            if ( parentAsComponentList != null )
                return parentAsComponentList.Parent;

            return null;
        }

        /// <summary>
        /// Gets the number of confirming peaks configured.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <returns>The number of confirming peaks.</returns>
        public static int ConfirmingPeakCount( this IComponent component )
        {
            // The component and its extraction settings must not be null, because neither is
            // checked here.
            var massTrace = component.MassTraceExtractionSettings;
            // The quan peak is one of the traces and is not a confirming peak. For example, 4
            // traces with a quan peak give 3, and 4 traces without one give 4.
            return massTrace.MassTraceSettingsList.Count() - ( massTrace.QuanPeak == null ? 0 : 1 );
        }
    }
}
