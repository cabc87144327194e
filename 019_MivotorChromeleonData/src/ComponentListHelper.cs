using System.Linq;

using Mivotor.Common.Utilities;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Static helper methods for <see cref="IComponentList"/>.
    /// </summary>
    public static class ComponentListHelper
    {
        /// <summary>
        /// Gets the highest number of confirming peaks configured.
        /// Zero if the list does not have any component.
        /// </summary>
        /// <param name="list">The list.</param>
        /// <returns>The highest number of confirming peaks in the list.</returns>
        public static int ConfirmingPeakCount( this IComponentList list )
        {
            // An empty list must return 0, because Max throws on an empty sequence.
            var components = list.SafeToList( true );

            // This guard is what makes an empty list give 0.
            if ( components.Any() )
                return components.Max( component => component.ConfirmingPeakCount() );

            return 0;
        }
    }
}
