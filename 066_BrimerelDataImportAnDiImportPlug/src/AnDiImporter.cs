/*
 * Imports AnDi files by converting each one to temporary GAML files, loading a sequence from each,
 * and folding them all into the first sequence that loads. Each injection that repeats the
 * previous one (same inject time, name, position and type) has its signals and results merged into
 * that previous injection; any other injection is moved into the target sequence. After the loop,
 * blank injection names are filled in and every injection shares the first injection's processing
 * method, whose component list is widened with the others' components. PreImport groups files by
 * folder and sorts each group using GetDateTime and GetAdditionalInfo, which run their own
 * conversions and delete the temporary outputs they read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mivotor.Chromeleon.Common.UserManagement.Logon;
using Mivotor.Chromeleon.Data;
using Brimerel.DataImport.AnDiImportPlugin.Properties;
using Brimerel.DataImport.Utilities;
using Brimerel.ImportFramework.ResultsObjectModel;

namespace Brimerel.DataImport.AnDiImportPlugin
{
    internal class AnDiImporter : ImportPluginBase
    {
        /// <summary>
        ///     Converts one or more AnDi format files to a Chromeleon Sequence.
        /// </summary>
        /// <param name="files">The array of AnDi format input files.</param>
        /// <param name="parent">The parent item where the imported data are to be stored into the database.</param>
        /// <param name="requiresLock">
        ///     When the importer returns without performing its task and the host should be allowed to
        ///     try again later, <c>requiresLock</c> is set true. The host should wait the short amount of time that typically
        ///     might be needed for the operation to succeed and repeat the call. After a certain number of repetitions the
        ///     host will abort the process and report an error.
        /// </param>
        /// <returns>The sequence object created from the AnDi format.</returns>
        protected override IDataItem Import(IEnumerable<FileInfo> files, IParentItem parent, out bool requiresLock)
        {
            // The code shown never sets this to true, so the host is never asked to retry.
            requiresLock = false;

            // Without this privilege, an error event is raised and nothing is imported.
            if (!LogonData.HasPrivilege("ImportNonChromeleonData"))
            {
                ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralError(Utilities.Properties.Resources.NoPrivilege_NonCMBX));
                return null;
            }

            var fileInfos = files.ToArray();
            // Files that fail to convert are reported by the converter and left out, so this list
            // can be shorter or longer than the input, because one AnDi file may yield several
            // GAML files.
            var gamlConvertedFiles = AnDiToGamlConverter.Convert(fileInfos);

            ISequence seq = null;
            IInjection inj = null;
            var fileCount = 0;
            foreach (var file in gamlConvertedFiles)
            {
                var fileName = file.FullName;
                // A null result skips the merge, but the temporary file is still deleted below.
                var gamlFile = GamlShared.GamlFile.Load(fileName);
                if (gamlFile != null)
                {
                    // An injection whose time equals DateTime.MaxValue at zero offset counts as
                    // having no date and is never merged.
                    var noDateTimeOffset = new DateTimeOffset(DateTime.MaxValue, new TimeSpan());
                    var result = gamlFile.Sequence;
                    // The first sequence that loads becomes the target, and every later injection
                    // is reparented into it.
                    if (seq == null)
                    {
                        seq = result;
                    }

                    // The loop walks a copy because each injection's Parent is reassigned while
                    // the list is walked.
                    var tmpinjes = new List<IInjection>(result.Injections);
                    foreach (var injectionItem in tmpinjes)
                    {
                        var inje = (Injection)injectionItem;
                        // inj is the last injection kept or merged into, and it carries over
                        // across files. For example, two GAML files from one AnDi run with the
                        // same time, name, position and type become one injection holding both
                        // files' signals.
                        if (inj != null && inje.InjectTime.Value.HasValue &&
                            !inje.InjectTime.Value.Value.Equals(noDateTimeOffset) &&
                            (inj.InjectTime.Value.Equals(inje.InjectTime.Value) && inj.Name.Equals(inje.Name) &&
                             inj.Position.Equals(inje.Position) && inj.Type.Equals(inje.Type)))
                        {
                            // If adding signals or merging results throws
                            // InvalidOperationException, the injection is kept as a separate one
                            // instead.
                            try
                            {
                                for (var i = 0; i < inje.Signals.Count; i++)
                                {
                                    inj.Signals.Add(inje.Signals[i]);
                                }
                                ImportedResultsHelper.MergeInjectionResults(ref inj, inje);
                                continue;
                            }
                            catch (InvalidOperationException)
                            {
                                inj = SetInjectionParentAndProcMethod(inje, seq);
                                continue;
                            }
                        }
                        // A new injection
                        inj = SetInjectionParentAndProcMethod(inje, seq);
                        // fileCount counts the GAML files that loaded, and the fallback time comes
                        // from the input file at that index. The bound check skips the fallback
                        // once the count reaches the number of inputs. The warning reports a
                        // 1-based position in the sequence.
                        if (!inj.InjectTime.Value.HasValue && fileInfos.Count() > fileCount)
                        {
                            var tmpInfo = fileInfos[fileCount];
                            inj.InjectTime.Value = tmpInfo.LastWriteTimeUtc.ToUniversalTime();
                            ImportHelper.RaiseImportEvent(this, ImportEventArgs.GeneralWarning(string.Format(
                                Resources.AnDiImporter_InvalidInjectionDateTimeValue,
                                seq.Injections.IndexOf(inj) + 1)));
                        }
                    }
                    fileCount++;
                }
                // Each temporary GAML file is deleted whether or not it loaded, and a failed
                // delete is only reported.
                try
                {
                    file.Delete();
                }
                catch (Exception ex)
                {
                    ImportHelper.RaiseImportEvent(this, ImportEventArgs.ErrorOccurred(ex));
                }
            }
            if (seq != null)
            {
                var injections = seq.Injections;
                for (var i = 0; i < injections.Count; i++)
                {
                    var item = injections[i];
                    // A blank name is replaced by its 1-based position, so the third injection is
                    // formatted with 3.
                    if (string.IsNullOrWhiteSpace(item.Name))
                    {
                        item.Name = string.Format(Resources.AnDiImporter_InjectionNameFormat, i + 1);
                    }
                }

                if (injections.Count > 0)
                {
                    // The first injection's processing method becomes the shared one. For example,
                    // if it holds components A and B and another method holds B and C, C is added
                    // (matched by Name.Value), giving A, B, C.
                    var method = injections[0].ProcessingMethod;
                    for (var i = 1; i < injections.Count; i++)
                    {
                        var injection = injections[i];

                        // Methods that are null or already the shared instance are not merged.
                        if (injection.ProcessingMethod != null && !ReferenceEquals(injection.ProcessingMethod, method))
                        {
                            foreach (var comp in injection.ProcessingMethod.Components)
                            {
                                var comp1 = comp;
                                var tmp = method.Components.Where(p => p.Name.Value.Equals(comp1.Name.Value));
                                if (!tmp.Any())
                                {
                                    method.Components.Add(comp);
                                }
                            }
                            // The replaced method is detached from its parent before the injection
                            // is pointed at the shared method.
                            injection.ProcessingMethod.Parent = null;
                        }
                        injection.ProcessingMethod = method;
                    }
                }

                // Both flags mark the returned sequence as imported data.
                seq.DisplayingImportedResults = true;
                seq.Imported = true;
                return seq;
            }
            return null;
        }

        /// <summary>
        /// Moves the injection into the target sequence, and also moves its processing method when
        /// that method belongs to another sequence. It returns the same injection, which then
        /// becomes the merge candidate for the next injection.
        /// </summary>
        private static IInjection SetInjectionParentAndProcMethod(Injection injection,
            ISequence result)
        {
            var pm = injection.ProcessingMethod;
            injection.Parent = result;

            if (pm != null)
            {
                if (pm.Sequence != result)
                {
                    pm.Parent = result;
                }
            }
            return injection;
        }

        /// <summary>
        /// Sorts input files by Date, Sample Name, Position and Type
        /// All these parameters will be taken from GAML converted file.
        ///
        /// This parameters sorting is mandatory for AIA AnDi files.
        /// During conversion one AnDi file -> few GAML files and
        /// all of them has the same original file Date.
        /// For comparison isn't enough atribute Date.
        /// </summary>
        /// <param name="allFiles"> Files for sorting.</param>
        /// <returns>Sorted input files grouped by folder</returns>
        public override IEnumerable<KeyValuePair<string, IEnumerable<FileInfo>>> PreImport(IEnumerable<FileInfo> allFiles)
        {
            // Files are grouped by folder, and each group is sorted on its own.
            var files = ImportHelper.GroupByFolder(allFiles).ToDictionary(k => k.Key, v => v.Value);

            foreach (var folder in files.Keys)
            {
                IEnumerable<FileInfo> value = files[folder].ToArray();
                value = SortByDateExtended(value);
                yield return new KeyValuePair<string, IEnumerable<FileInfo>>(folder, value);
            }
        }

        /// <summary>
        /// Holds one file's sort keys, in the order they are compared.
        /// </summary>
        struct ExtendedInfo
        {
            public DateTime ExtInfoDateTime;
            public string ExtInfoSampleName;
            public string ExtInfoSamplePosition;
            public string ExtInfoSampleType;
        }

        /// <summary>
        /// Keys are stored by the upper-invariant full path, so paths that differ only in case
        /// share an entry. If reading any key throws, the file gets DateTime.MaxValue and empty
        /// strings, so it sorts after dated files.
        /// </summary>
        public IEnumerable<FileInfo> SortByDateExtended(IEnumerable<FileInfo> files)
        {
            IDictionary<string, ExtendedInfo> fileInfos = new Dictionary<string, ExtendedInfo>();
            var f = files.ToList();
            foreach (var file in f)
            {
                var upperInv = file.FullName.ToUpperInvariant();
                try
                {
                    ExtendedInfo extInf;
                    extInf.ExtInfoDateTime = GetDateTime(file);
                    GetAdditionalInfo(file, out extInf.ExtInfoSampleName, out extInf.ExtInfoSamplePosition, out extInf.ExtInfoSampleType);
                    fileInfos.Add(upperInv, extInf);
                }
                catch
                {
                    fileInfos.Add(upperInv, new ExtendedInfo { ExtInfoDateTime = DateTime.MaxValue, ExtInfoSampleName = string.Empty, ExtInfoSamplePosition = string.Empty, ExtInfoSampleType = string.Empty });
                }
            }
            // Files are ordered by date, then by sample name, position and type, and finally by
            // path, all compared ordinally. For example, two files with the same date named S1 and
            // S2 sort S1 first, and two identical key sets still get a fixed order from their
            // paths.
            f.Sort((a, b) =>
            {
                var result = 0;
                var upperA = a.FullName.ToUpperInvariant();
                var upperB = b.FullName.ToUpperInvariant();
                var found = fileInfos.TryGetValue(upperA, out var infoA);
                found &= fileInfos.TryGetValue(upperB, out var infoB);

                if (found)
                {
                    result = infoA.ExtInfoDateTime.CompareTo(infoB.ExtInfoDateTime);
                }
                if (result == 0)
                {
                    if (found)
                    {
                        result = string.CompareOrdinal(infoA.ExtInfoSampleName, infoB.ExtInfoSampleName);
                        if (result == 0)
                        {
                            result = string.CompareOrdinal(infoA.ExtInfoSamplePosition, infoB.ExtInfoSamplePosition);
                            if (result == 0)
                            {
                                result = string.CompareOrdinal(infoA.ExtInfoSampleType, infoB.ExtInfoSampleType);
                                if (result == 0)
                                {
                                    result = string.CompareOrdinal(upperA, upperB);
                                }
                            }
                        }
                    }
                }
                return result;
            });
            return f;
        }

        public override DateTime GetDateTime(FileInfo file)
        {
            // The default DateTime marks "not found yet".
            var dateTime = new DateTime();
            var gamlConvertedFiles = AnDiToGamlConverter.Convert(new[] { file }).ToArray();
            // Converted files are read in turn until one yields a non-default date, and each file
            // read is deleted right after.
            foreach (var singleFile in gamlConvertedFiles)
            {
                GamlShared.GamlHelper.GetDateTime(singleFile, ref dateTime);
                singleFile.Delete();

                if (dateTime != new DateTime())
                {
                    break;
                }
            }

            // If no GAML date is found, the input's last write time is used; if that throws,
            // MaxValue pushes the file to the end of the sort.
            if (dateTime == new DateTime())
            {
                try
                {
                    dateTime = file.LastWriteTimeUtc.ToUniversalTime();
                }
                catch
                {
                    dateTime = DateTime.MaxValue;
                }
            }
            return dateTime;
        }

        public override void GetAdditionalInfo(FileInfo file, out string sampleName, out string samplePosition,
            out string sampleType)
        {
            // All three values stay null if conversion yields no files.
            sampleName = null;
            samplePosition = null;
            sampleType = null;
            var gamlConvertedFiles = AnDiToGamlConverter.Convert(new[] { file }).ToArray();
            foreach (var singleFile in gamlConvertedFiles)
            {
                GamlShared.GamlHelper.GetAdditionalInfo(singleFile, out sampleName, out samplePosition, out sampleType);
                singleFile.Delete();
                // Reading stops at the first GAML file with a non-empty sample name; otherwise the
                // values from the last file read remain.
                if (!string.IsNullOrEmpty(sampleName))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Grouping and multi-file import are enabled, matching PreImport's per-folder groups and
        /// Import's merge of several files into one sequence.
        /// </summary>
        public override bool SupportsGrouping => true;

        public override bool SupportsMultiFileImport => true;
    }
}
