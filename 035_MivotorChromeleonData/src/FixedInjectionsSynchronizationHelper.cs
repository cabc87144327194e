using System;
using System.Security.Cryptography;
using System.Text;
using Mivotor.Chromeleon.Data.Properties;

namespace Mivotor.Chromeleon.Data
{
    /// <summary>
    /// Encapsulates routines between fixed injections projects.
    /// </summary>
    public static class FixedInjectionsSynchronizationHelper
    {
        /// <summary>
        /// Gets the trace name of the given component to be used for chromatogram annotations.
        /// </summary>
        /// <param name="component">The component.</param>
        /// <exception cref="ArgumentNullException"><paramref name="component"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentException"> "Component must contain a valid quan peak".</exception>
        /// <exception cref="Exception">Unexpected exception occurred.</exception>
        public static string GetFixedComponentTraceName(IComponent component)
        {
            // A null component is rejected before any of its settings are read.
            if (component == null)
            {
                throw new ArgumentNullException("component");
            }

            // Check that the component has a valid quan peak.
            var quanPeak = component.MassTraceExtractionSettings.QuanPeak;
            // Without a quan peak there is no id for the first half of the trace name, so the
            // component is refused.
            if (quanPeak == null)
            {
                throw new ArgumentException(ProcessingMethodResources.ErrorComponentWithQuanPeakExpected, "component");
            }

            // Computes an UUID that is _guaranteed_ to be always the same for the same string. This is used to
            // identify a trace created by a simple component elution order annotation project only by the name!
            string traceName;
            using (MD5 md5 = MD5.Create())
            {
                // Lower-casing with the invariant culture makes names differing only in case map
                // to the same trace, independent of the current culture.
                string componentName = component.Name.Value.ToLowerInvariant();
                byte[] nameBytes     = Encoding.UTF8.GetBytes(componentName);
                // MD5 yields exactly 16 bytes, the length the Guid constructor requires, so the
                // hash can be shown as a GUID.
                byte[] uuidBytes     = md5.ComputeHash(nameBytes);
                // The name is the quan peak id, one space, then the name-derived GUID, so the same
                // component name under a different quan peak gives a different trace name.
                traceName            = String.Format("{0} {1}", quanPeak.Id.ToString(), new Guid(uuidBytes).ToString());
            } 

            return traceName;
        }
    }
}
