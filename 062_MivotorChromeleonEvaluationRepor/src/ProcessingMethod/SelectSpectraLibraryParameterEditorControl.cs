using System;
using System.IO;
using System.Linq;

using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Common;
using Mivotor.Chromeleon.Evaluation.ReportCategories.Utilities;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.ProcessingMethod
{
    internal partial class SelectSpectraLibraryParameterEditorControl : ByNameOrNumberParameterEditorControl
    {
        public SelectSpectraLibraryParameterEditorControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds both name items and number range whenever the context changes.
        /// </summary>
        protected override void OnContextChanged()
        {
            // Initially, set number parameter range to the maximum possible range
            var numLibraries = 999;
            // With no processing method or no library references, the combo box stays empty and
            // the number range stays at 1..999.
            var nameValueItems = new string[0];
            var method = this.Context.TryGetProcessingMethod();
            if (method != null)
            {
                var libraryReferences = method.SpectraLibraryScreening.LibraryReferences;
                var referenceCount = libraryReferences.Count;
                if (referenceCount > 0)
                {
                    // Add comboBox items
                    nameValueItems = libraryReferences.Select(lib => GetItemName(lib.Url)).Distinct().ToArray();
                    // Reset number parameter range to use actual number of libraries
                    numLibraries = referenceCount;
                }
            }
            // Distinct can make the combo box list shorter than the number range, since two
            // references may share a name; numbers still count every reference.
            SetComboBoxItems(nameValueItems);
            SetNumberRange(1, numLibraries);  // 1 based counting in parameters!
        }

        /// <summary>
        /// Absolute URLs are named by ItemName; relative URIs fall back to the file name without
        /// extension, so "lib.x" gives "lib".
        /// </summary>
        private static string GetItemName(Uri url)
        {
            // In process of switching from absolute URLs to relative URIs for PM references
            return url.IsAbsoluteUri ? url.ItemName() : Path.GetFileNameWithoutExtension(url.ToString());
        }
    }
}
