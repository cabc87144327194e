/*
 * Translates query-rule variables into the names used in report formulas. Two hand-filled tables
 * map report names to SQL column names, one for injections and one for sequences. Two inverse
 * tables are derived from them for the SQL-to-report lookups that the public methods make. All
 * four dictionaries are created on first access under one shared lock object. The inverse getters
 * read the forward tables while holding that lock, which works because .NET locks can be
 * re-entered by the same thread.
 */
using System;
using System.Collections.Generic;

namespace Mivotor.Chromeleon.Common.InjectionQuery
{
    internal class InjectionSqlReportMapper
    {
        /// <summary>
        /// Each is built on first use by the property that owns it and is not rebuilt afterwards;
        /// all four share s_SyncObject.
        /// </summary>
        private static Dictionary<string, string> s_InjectionSqlReportMapping;
        private static Dictionary<string, string> s_InjectionReportSqlMapping;
        private static Dictionary<string, string> s_SequenceSqlToReportMapping;
        private static Dictionary<string, string> s_SequenceReportSqlMapper;
        private static object s_SyncObject = new object();

        /// <summary>
        /// Custom variables become injection.customVar("short name"). Standard variables are looked
        /// up, so injname gives injection.name, while an unknown name such as abc is returned
        /// unchanged.
        /// </summary>
        public static string ToInjectionReportFormula(IInjectionQueryRule rule)
        {
            if (rule.CustomVariable != null)
            {
                return String.Format("injection.customVar(\"{0}\")", rule.CustomVariable.ShortName);
            }
            else
            {
                return MapOrDefault(InjectionSqlReportMapping, rule.Variable);
            }
        }

        /// <summary>
        /// Works like the injection version, using the sequence table; for example, seqfolder gives
        /// seq.directory.
        /// </summary>
        public static string ToSequenceReportVariable(IInjectionQueryRule rule)
        {
            if (rule.CustomVariable != null)
            {
                return String.Format("seq.customVar(\"{0}\")", rule.CustomVariable.ShortName);
            }
            else
            {
                return MapOrDefault(SequenceSqlToReportMapping, rule.Variable);
            }
        }

        /// <summary>
        /// An absent key returns the key itself rather than null; a null key makes TryGetValue
        /// throw.
        /// </summary>
        private static string MapOrDefault(IDictionary<string, string> dictionary, string key)
        {
            string value;
            return dictionary.TryGetValue(key, out value) ? value : key;
        }

        /// <summary>
        /// Swaps keys and values into a new dictionary that uses the given comparer. Add throws on
        /// a repeated value, so each forward table's values must stay distinct; the tables shown
        /// meet this.
        /// </summary>
        private static Dictionary<string, string> CreateInverseMapping(IDictionary<string, string> source, StringComparer comparer)
        {
            var ret = new Dictionary<string, string>(comparer);

            foreach (var item in source)
            {
                ret.Add(item.Value, item.Key);
            }

            return ret;
        }

        /// <summary>
        /// The inverse compares ordinally while its source ignores case, so injname matches but
        /// INJNAME does not and is returned as it is.
        /// </summary>
        internal static IDictionary<string, string> InjectionSqlReportMapping
        {
            get
            {
                lock (s_SyncObject)
                {
                    if (s_InjectionSqlReportMapping == null)
                        s_InjectionSqlReportMapping = CreateInverseMapping(InjectionReportSqlMapping, StringComparer.Ordinal);

                    return s_InjectionSqlReportMapping;
                }
            }
        }

        /// <summary>
        /// Keys ignore case, so INJECTION.NAME finds injname. The table is filled while the lock is
        /// held, so a reader going through this getter gets it only once it is complete.
        /// </summary>
        internal static IDictionary<string, string> InjectionReportSqlMapping
        {
            get
            {
                lock (s_SyncObject)
                {
                    if (s_InjectionReportSqlMapping == null)
                    {
                        s_InjectionReportSqlMapping = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                        s_InjectionReportSqlMapping.Add("injection.comment", "injcomment");
                        s_InjectionReportSqlMapping.Add("injection.calLevel", "injconcentrationlevel");
                        s_InjectionReportSqlMapping.Add("injection.dilution_factor", "injdilfact");
                        s_InjectionReportSqlMapping.Add("injection.guid", "guid");
                        s_InjectionReportSqlMapping.Add("injection.program", "injinstmet");
                        s_InjectionReportSqlMapping.Add("injection.amount", "injistamount");
                        s_InjectionReportSqlMapping.Add("injection.lockStatus", "injlocked");
                        s_InjectionReportSqlMapping.Add("injection.name", "injname");
                        s_InjectionReportSqlMapping.Add("injection.number", "injnumber");
                        s_InjectionReportSqlMapping.Add("injection.position", "injpos");
                        s_InjectionReportSqlMapping.Add("injection.method", "injprocmet");
                        s_InjectionReportSqlMapping.Add("injection.replicate", "injreplid");
                        s_InjectionReportSqlMapping.Add("injection.spike_group", "injspikegroup");
                        s_InjectionReportSqlMapping.Add("injection.status", "injstatus");
                        s_InjectionReportSqlMapping.Add("injection.time", "injtime");
                        s_InjectionReportSqlMapping.Add("injection.type", "injtype");
                        s_InjectionReportSqlMapping.Add("injection.inject_volume", "injvol");
                        s_InjectionReportSqlMapping.Add("injection.weight", "injweight");
                        s_InjectionReportSqlMapping.Add("injection.sst_numreinjects", "injnumreinjects");
                    }

                    return s_InjectionReportSqlMapping;
                }
            }
        }

        /// <summary>
        /// Built from SequenceReportToSqlMapping, whose getter takes the same lock again while this
        /// one still holds it.
        /// </summary>
        internal static IDictionary<string, string> SequenceSqlToReportMapping
        {
            get
            {
                lock (s_SyncObject)
                {
                    if (s_SequenceSqlToReportMapping == null)
                        s_SequenceSqlToReportMapping = CreateInverseMapping(SequenceReportToSqlMapping, StringComparer.Ordinal);
                }

                return s_SequenceSqlToReportMapping;
            }
        }

        /// <summary>
        /// Keys ignore case, as in the injection table. seqfolder and seqprefreport here are the
        /// variables that the query builder's GetSqlTextValue passes through GetCm6FolderPath.
        /// </summary>
        internal static IDictionary<string, string> SequenceReportToSqlMapping
        {
            get
            {
                lock (s_SyncObject)
                {
                    if (s_SequenceReportSqlMapper == null)
                    {
                        s_SequenceReportSqlMapper = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                        s_SequenceReportSqlMapper.Add("seq.approveTime", "seqapprovedate");
                        s_SequenceReportSqlMapper.Add("seq.approveOperator", "seqapproveuser");
                        s_SequenceReportSqlMapper.Add("seq.creation_time", "seqcreatedate");
                        s_SequenceReportSqlMapper.Add("seq.creation_operator", "seqcreateoperator");
                        s_SequenceReportSqlMapper.Add("seq.defaultViewSettings", "seqdefviewsett");
                        s_SequenceReportSqlMapper.Add("seq.signatureSteps", "seqdesignatedsignstatus");
                        s_SequenceReportSqlMapper.Add("seq.directory", "seqfolder");
                        s_SequenceReportSqlMapper.Add("seq.instrument", "seqinst");
                        s_SequenceReportSqlMapper.Add("seq.update_time", "seqlastupdate");
                        s_SequenceReportSqlMapper.Add("seq.update_operator", "seqlastupdateoperator");
                        s_SequenceReportSqlMapper.Add("seq.name", "seqname");
                        s_SequenceReportSqlMapper.Add("seq.eWorkflowName", "seqoriginalprocedure");
                        s_SequenceReportSqlMapper.Add("seq.defaultChannel", "seqprefchannel");
                        s_SequenceReportSqlMapper.Add("seq.defaultReportDefinition", "seqprefreport");
                        s_SequenceReportSqlMapper.Add("seq.reviewTime", "seqreviewdate");
                        s_SequenceReportSqlMapper.Add("seq.reviewOperator", "seqreviewuser");
                        s_SequenceReportSqlMapper.Add("seq.signStatus", "seqsignstatus");
                        s_SequenceReportSqlMapper.Add("seq.submitTime", "seqsubmitdate");
                        s_SequenceReportSqlMapper.Add("seq.submitOperator", "seqsubmituser");
                        s_SequenceReportSqlMapper.Add("seq.comment", "seqtitle");
                    }

                    return s_SequenceReportSqlMapper;
                }
            }
        }
    }
}
