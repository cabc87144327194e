using System;
using System.Collections.Generic;
using System.Linq;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.ReportFormula;
using Formula1 = Mivotor.Common.ReportFormula;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities
{
    /// <summary>
    /// This class provides helper methods to create batch export tasks
    /// </summary>
    public static class BatchReportHelper
    {
        /// <summary>
        /// User's Documents folder, used when no usable parent folder is given.
        /// </summary>
        public static string DefaultExportParentFolder
        {
            get { return Environment.GetFolderPath(Environment.SpecialFolder.Personal); }
        }

        /// <summary>
        /// An injection is affected when at least one sheet would print for it.
        /// </summary>
        public static IEnumerable<IInjection> GetAffectedInjections(
            this IPrintSettings settings,
            IEnumerable<IInjection> injectionList
            )
        {
            return injectionList.Where(inj => settings.GetSheetsToPrint(inj).Any());
        }
        public static IEnumerable<IInjection> GetAffectedInjections(
            this IExportSettings settings,
            IEnumerable<IInjection> injectionList
         )
        {
            // AnDI and GAML export every injection, so the per-sheet filtering is skipped.
            if (settings.ExportResultsToAnDI || settings.ExportResultsToGAML)
                return injectionList;

            // Union of Excel, PDF and text selections, kept in first-seen order with duplicates
            // removed. If no format is enabled the result is empty.
            List<IInjection> listOfAffectedInjections = new List<IInjection>();
            if (settings.ExportResultsToExcel)
            {
                IEnumerable<IInjection> excelInjections = injectionList.Where(inj => settings.ExcelResultParameters.GetSheetsToExport(inj).Any());
                foreach (IInjection excelInjection in excelInjections)
                {
                    if (!listOfAffectedInjections.Contains(excelInjection))
                    {
                        listOfAffectedInjections.Add(excelInjection);
                    }
                }

            }

            if (settings.ExportResultsToPDF)
            {
                IEnumerable<IInjection> pdfInjections = injectionList.Where(inj => ((IResultExportParameters)settings.PDFResultParameters).GetSheetsToExport(inj).Any());
                foreach (IInjection pdfInjection in pdfInjections)
                {
                    if (!listOfAffectedInjections.Contains(pdfInjection))
                    {
                        listOfAffectedInjections.Add(pdfInjection);
                    }
                }
            }

            if (settings.ExportResultsToText)
            {
                IEnumerable<IInjection> txtInjections = injectionList.Where(inj => settings.TextResultParameters.GetSheetsToExport(inj).Any());
                foreach (IInjection txtInjection in txtInjections)
                {
                    if (!listOfAffectedInjections.Contains(txtInjection))
                    {
                        listOfAffectedInjections.Add(txtInjection);
                    }
                }
            }


            return listOfAffectedInjections;
        }

        /// <summary>
        /// Return an export file name from three formulas.
        /// The path formula will be appended with the invariable explicit path from the File Name formula.
        /// </summary>
        public static string InterpretFilePath(string parentFolderFormula, string directoryFormula, string fileNameFormula, string fileExtension, Formula1.IReportObject reportContext)
        {
            // Set to a double backslash when the path is a UNC path. The first segment's leading
            // slashes are trimmed below, so the prefix is put back at the end.
            var networkPrefix = string.Empty;
            char[] directorySeparatorChars = { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };


            // Formula interpretation below runs inside this activation scope.
            using (new FormulaOneSideBySideActivationContextScope())
            {
                // Calculate the parent folder
                if (string.IsNullOrEmpty(parentFolderFormula) || string.IsNullOrWhiteSpace(parentFolderFormula))
                {
                    // If parent folder is empty 

                    if (string.IsNullOrEmpty(directoryFormula.Trim()) && !string.IsNullOrEmpty(fileNameFormula.Trim()) && !string.IsNullOrEmpty(GetDriveLetter(fileNameFormula)))
                    {
                        //The File Name Formula seems to have contained a drive and path. Typically, this is not how the File Name Formula was supposed to be used.
                        //We did not believe this was intended because the first and second formulas are empty
                        //But, it is a valid usage, and we want to support it so that existing jobs don't break when they stop warning about error G1003.

                        var driveLetter = GetDriveLetter(fileNameFormula);

                        // Example: empty parent and directory with file formula "D:reports\x"
                        // gives parent "D:" and file formula "reports\x".
                        parentFolderFormula = driveLetter;
                        fileNameFormula = fileNameFormula.Substring(driveLetter.Length);
                    }
                    else if (fileNameFormula.StartsWith(@"\\"))
                    {
                        networkPrefix = @"\\";
                    }
                    else
                    {
                        // No parent, no drive and no UNC path: fall back to the Documents folder.
                        parentFolderFormula = DefaultExportParentFolder;
                    }
                }
                else if (parentFolderFormula.StartsWith(@"\\"))
                {
                    networkPrefix = @"\\";
                }

                // A rooted folder where the separator is '/' keeps its root (its leading slash is trimmed below, as a drive's is not).
                if (networkPrefix.Length == 0 && System.IO.Path.DirectorySeparatorChar == '/' && parentFolderFormula.StartsWith("/"))
                {
                    networkPrefix = "/";
                }

                if (string.IsNullOrEmpty(fileNameFormula) || string.IsNullOrWhiteSpace(fileNameFormula)) // If the 'Report Name' is null, it now uses a zero length string as the output.  AN 70158
                {
                    // An empty file name would leave the file with no base name, so "_" is used.
                    fileNameFormula = "_";
                }

                // Every segment from all three formulas is collected into one list; the last one
                // becomes the file name.
                IEnumerable<string> splitpathWithoutFileName = SplitDirectoryCharacters(parentFolderFormula);
                var pathFormulae = new List<string>(splitpathWithoutFileName);
                if (!string.IsNullOrEmpty(directoryFormula) && !string.IsNullOrWhiteSpace(directoryFormula))
                {
                    pathFormulae.AddRange(SplitDirectoryCharacters(directoryFormula));
                }

                // Get split fileNameFormula
                pathFormulae.AddRange(SplitDirectoryCharacters(fileNameFormula));

                if (pathFormulae.Count > 0)
                {
                    // pathFormulas keep the split fileNameFormula finally
                    // Replace the whole fileNameFormula with the split fileNameFormula
                    fileNameFormula = pathFormulae[pathFormulae.Count - 1];

                    // Remove the last element
                    pathFormulae.RemoveAt(pathFormulae.Count - 1);
                }
                // Now fileNameFormula has been handled completely.
                List<string> notEmptySplitPath = new List<string>();
                // Only the first non-empty segment may keep a drive colon or a UNC start. Later
                // segments have colons turned into underscores.
                var isFirstSplitFormula = true;
                foreach (string pathFormula in pathFormulae)
                {
                    if (!string.IsNullOrEmpty(pathFormula))
                    {
                        string firstLevelContainingDirectory = CombinedFormulaInterpreter.InterpretFormula(pathFormula, reportContext, new CombinedFormulaInterpreter.InterpretationOptions(false, false)).Trim();
                        if (isFirstSplitFormula)
                        {
                            // The first segment interpreted to empty falls back to the Documents
                            // folder.
                            if (string.IsNullOrEmpty(firstLevelContainingDirectory))
                            {
                                firstLevelContainingDirectory = DefaultExportParentFolder;
                            }
                            else
                            {
                                if (firstLevelContainingDirectory.StartsWith(@"\\"))
                                {
                                    networkPrefix = @"\\";
                                }

                                if (!firstLevelContainingDirectory.EndsWith(
                                        System.IO.Path.DirectorySeparatorChar.ToString(
                                            System.Globalization.CultureInfo.InvariantCulture))
                                    && !firstLevelContainingDirectory.EndsWith(
                                        System.IO.Path.AltDirectorySeparatorChar.ToString(
                                            System.Globalization.CultureInfo.InvariantCulture)))
                                {
                                    // Example: "C:" becomes "C:\", so Path.Combine gives "C:\x"
                                    // and not "C:x", which is relative to the drive's current
                                    // directory.
                                    firstLevelContainingDirectory = firstLevelContainingDirectory + System.IO.Path.DirectorySeparatorChar; // Include last backslash so the file does not get written to the root directory.
                                }
                            }

                            // Trim off all slashes to assure that we don't start with a problematic slash
                            firstLevelContainingDirectory = firstLevelContainingDirectory.TrimStart(directorySeparatorChars);
                            // Cleared only after a non-empty formula, so the first real segment
                            // gets the root handling.
                            isFirstSplitFormula = false;
                        }
                        else
                        {
                            // Slashes inside an interpreted value would add directory levels, and
                            // a colon would start a new volume, so both are removed here.
                            firstLevelContainingDirectory = firstLevelContainingDirectory.Trim(directorySeparatorChars);
                            firstLevelContainingDirectory = firstLevelContainingDirectory.Replace(
                                System.IO.Path.VolumeSeparatorChar.ToString(
                                    System.Globalization.CultureInfo.InvariantCulture), "_");
                            firstLevelContainingDirectory = firstLevelContainingDirectory.Replace(":", "_");
                        }

                        firstLevelContainingDirectory = StringHelper.ReplaceInvalidPathCharsWithUnderscore(firstLevelContainingDirectory);
                        firstLevelContainingDirectory = firstLevelContainingDirectory.Trim();

                        // Segments that end up empty are dropped so Combine does not get empty
                        // parts.
                        if (!string.IsNullOrEmpty(firstLevelContainingDirectory))
                        {
                            notEmptySplitPath.Add(firstLevelContainingDirectory);
                        }
                    }
                }

                // Interpret the file name
                string formulaReportName = CombinedFormulaInterpreter.InterpretFormula(fileNameFormula, reportContext).Trim();

                if (string.IsNullOrEmpty(formulaReportName))  // If the 'Report Name' is null, it now uses a zero length string as the output.  AN 70158
                {
                    formulaReportName = "_";
                }

                // File-name rules are stricter than path rules, so slashes from the interpreted
                // name cannot create folders.
                formulaReportName = StringHelper.ReplaceInvalidFileNameCharsWithUnderscore(formulaReportName);

                string fileName = System.IO.Path.Combine(notEmptySplitPath.ToArray());

                fileName = System.IO.Path.Combine(fileName, formulaReportName);

                // Variables are expanded after interpretation, so %VAR% written in any formula
                // resolves here.
                fileName = Environment.ExpandEnvironmentVariables(fileName);

                fileName = fileName + "." + fileExtension;

                // Example: segments "srv","share" give "srv\share\r.pdf"; with the prefix this
                // becomes "\\srv\share\r.pdf".
                fileName = networkPrefix + fileName;

                return fileName;

            }
        }

        /// <summary>
        ///    Split directory characters
        /// </summary>
        private static IEnumerable<string> SplitDirectoryCharacters(string value)
        {
            var directories = new List<string>();
            char[] combinedPath = { System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar };
            if (string.IsNullOrEmpty(value))
            {
                return directories;
            }

            var position = 0;

            var innerFormula = false;
            // Separators inside {...} belong to a formula expression, not the path, so they do not
            // split; this applies only when both braces are present.
            Boolean result = value.Contains("{") && value.Contains("}");
            for (var i = 0; i < value.Length; i++)
            {
                if (result && value[i].Equals('{'))
                {
                    innerFormula = true;
                }

                if (!innerFormula && combinedPath.Contains(value[i]))
                {
                    directories.Add(value.Substring(position, i - position));
                    position = i + 1;
                }

                if (value[i].Equals('}'))
                {
                    innerFormula = false;
                }

            }

            // Always true, so the text after the last separator is always added, even when empty.
            // Example: "a\b\" gives "a", "b", "".
            if ((value.Length) >= position)
            {
                directories.Add(value.Substring(position, value.Length - position));
            }

            return directories;
        }

        /// <summary>
        /// Get the drive letter from a path.
        /// path: the absolute path whose drive letter is to be extracted form.
        /// </summary>
        /// <returns>This method returns the drive letter as a string containing the drive and colon, if any; otherwise, it returns an empty string.</returns>
        private static string GetDriveLetter(string path)
        {
            // skip this if too short
            if (path != null && path.Length >= 2)
            {
                // From the beginning of the path, see if we have the pattern "<letter>:"
                if (path[1] == System.IO.Path.VolumeSeparatorChar)
                {
                    // The first two characters should be <letter> followed by ":"
                    return path.Substring(0, 2);
                }
            }

            // If we haven't returned by now, then we don't have a drive letter.
            return string.Empty;
        }
    }
}
