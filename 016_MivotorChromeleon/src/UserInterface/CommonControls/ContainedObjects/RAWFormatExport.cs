// Written from the callers in 038 (the sequence editor opens an injection's MS data in another program).
using System;
using System.Linq;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    /// <summary>
    /// Writes the MS raw data of an injection (its first MS raw item, as <see cref="MSRawFileCache"/> caches it)
    /// to a file of the caller's choosing, with or without a progress dialog.
    /// </summary>
    public class RAWFormatExport
    {
        private readonly bool m_ShowProgress;

        public RAWFormatExport(bool showProgress)
        {
            m_ShowProgress = showProgress;
        }

        /// <summary>Writes the MS raw data of <paramref name="injection"/> to <paramref name="fileName"/>.</summary>
        public void ExportInjectionMSDataToRawFile(IInjection injection, string fileName)
        {
            if (injection == null)
                throw new ArgumentNullException("injection");
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName");
            IMSRawItem rawItem = injection.MSRawItems.FirstOrDefault();
            if (rawItem == null)
            {
                throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.CurrentCulture, Properties.Resources.NoMSRawData, injection.Name));
            }
            if (!MSRawFileCache.WriteRawItemToFile(rawItem, fileName, m_ShowProgress))
            {
                throw new OperationCanceledException();
            }
        }
    }
}
