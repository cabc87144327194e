using System.IO;
using System.Linq;

using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    /// <summary>
    /// Chooses one of the libraries of the MS library screening of the processing method, by name or by
    /// number (see <see cref="MSLibraryScreeningReportCategory.IsLibraryUsedId"/>).
    /// </summary>
    internal class SelectMSLibraryParameterEditorControl : ByNameOrNumberParameterEditorControl
    {
        /// <summary>
        /// Offers the names of the method's MS screening libraries as the report object names them (file
        /// name without extension), and numbers up to their count (1 to 999 without a method).
        /// </summary>
        protected override void OnContextChanged()
        {
            var numLibraries = 999;
            var nameValueItems = new string[0];
            var method = this.Context.TryGetProcessingMethod();
            if (method != null && method.MsLibraryScreening != null)
            {
                var libraryReferences = method.MsLibraryScreening.LibraryReferences;
                if (libraryReferences.Count > 0)
                {
                    nameValueItems = libraryReferences.Select(lib => Path.GetFileNameWithoutExtension(lib.Url.ToString())).Distinct().ToArray();
                    numLibraries = libraryReferences.Count;
                }
            }
            SetComboBoxItems(nameValueItems);
            SetNumberRange(1, numLibraries);  // 1 based counting in parameters!
        }
    }
}
