/*
 * Defines the three-letter operation codes carried by history entries and the five group ids that
 * sort them for display, and maps both to localized names from the assembly's Resources. Three
 * private static dictionaries back the lookups, and each is built on the first call that needs it,
 * so every public method and property first runs the matching Build method and then reads its
 * dictionary. One dictionary maps operation codes to display text, one maps group ids to display
 * text, and one maps group ids to lists of member codes. Each of the 40 codes sits in exactly one
 * of the five groups. An unknown code falls back to itself and null falls back to an empty string,
 * so any OperationId read from a history entry can be shown.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Mivotor.Chromeleon.Common;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess.Properties;

namespace Mivotor.Chromeleon.Data.Chromeleon6DataAccess
{
    /// <summary>
    /// Static so that GetOperationDisplayName can be an extension method on ICm6HistoryEntry. Its
    /// only state is the three dictionaries below, each filled once and reused for the lifetime of
    /// the process.
    /// </summary>
    public static class Cm6HistoryConstants
    {
        /// <summary>
        /// Three-letter codes of the history operations
        /// </summary>
        public static string OPERATION_CREATED = "cre";
        /// <summary>
        /// These fields are static but not const, and the dictionaries below copy their current
        /// values as keys when first built. Every code must stay distinct from the others, because
        /// a duplicate key makes the collection initializer throw ArgumentException on the first
        /// lookup.
        /// </summary>
        public static string OPERATION_CREATED_SAVE_AS = "crs";  // Save Datasource As
        public static string OPERATION_CHANGED = "chg";
        public static string OPERATION_COPIED = "cpy";
        public static string OPERATION_MOVED = "mov";
        public static string OPERATION_DELETED = "del";
        public static string OPERATION_RENAMED = "ren";
        /// <summary>
        /// Codes are matched exactly and case-sensitively by the default string comparer of the
        /// dictionaries, so "sam" and "SAM" would be different operations.
        /// </summary>
        public static string OPERATION_SAVE_MANIPULATIONS = "sam";    // Save Manipulations
        public static string OPERATION_DELETE_MANIPULATIONS = "dem";  // Delete Manipulations
        public static string OPERATION_START_BATCH = "stb";
        public static string OPERATION_END_BATCH = "enb";
        public static string OPERATION_ABORT_BATCH = "abb";
        public static string OPERATION_PRINT_BATCH = "prb";
        public static string OPERATION_EXPORT_BATCH = "exb";
        public static string OPERATION_SAVE_RESULTS_TO_DB = "sdb";
        public static string OPERATION_SAVE_CALIBRATION = "sca";
        /// <summary>
        /// The digit at the end separates the disable and enable variants, for example "hs0" and
        /// "hs1". The digit is part of the code and not a flag parsed anywhere in this class.
        /// </summary>
        public static string OPERATION_DISABLE_HISTORY = "hs0";
        public static string OPERATION_ENABLE_HISTORY = "hs1";
        public static string OPERATION_LOCK_DIR = "ld1";
        public static string OPERATION_UNLOCK_DIR = "ld0";
        public static string OPERATION_CHANGE_ACCESS = "cha";
        public static string OPERATION_BACKUP = "bck";
        public static string OPERATION_RESTORE = "rst";
        /// <summary>
        /// The display lookup and the group table treat this as a third independent code, so it
        /// appears beside "hs1" in the data source and directory group.
        /// </summary>
        public static string OPERATION_ENABLE_HISTORY_NOCOMMENT = "hs2"; // Enable With No Comment
        public static string OPERATION_CHANGED_UDC = "chu"; // UDC Value Changed

        /// <summary>
        /// The two peak identification codes are grouped with the chromatogram operations below,
        /// not with the general ones.
        /// </summary>
        public static string OPERATION_SAVE_PEAK_IDENTIFICATION = "spi";
        public static string OPERATION_DELETE_PEAK_IDENTIFICATION = "dpi";

        /// <summary>
        /// The sign and undo sign pair ("sr1" and "sr0") is listed under the miscellaneous group,
        /// not with the chromatogram operations.
        /// </summary>
        public static string OPERATION_SIGN_RESULTS = "sr1";
        public static string OPERATION_UNDO_SIGN_RESULTS = "sr0"; // Undo Sign Results
        public static string OPERATION_CHANGE_AVAILABILITY = "avl";
        public static string OPERATION_CHANGE_SIGN_REQUIREMENTS = "csr";
        public static string OPERATION_CHANGE_MULTIPLE = "cmt";
        public static string OPERATION_RESTORE_VERIFIED = "rsv";
        public static string OPERATION_OVERWRITTEN = "ovw";
        public static string OPERATION_DELETED_CONTENT = "dct";  // Deleted Daily Contents
        public static string OPERATION_SIGN_PGM_ERROR = "spe";   // Sign Program Error

        /// <summary>
        /// The last four codes were appended after the others. Each of them still needs a Resources
        /// entry in the name dictionary and a place in one group list; otherwise it is shown as its
        /// raw code and no group returns it.
        /// </summary>
        public static string OPERATION_CREATE_SMP_GUID_COL = "uid";  // Create SMP GUID column
        public static string OPERATION_PROTECT_DATASOURCE = "pds"; // Protect Data Source
        public static string OPERATION_START_DIAGNOSTICS = "sdg";
        public static string OPERATION_END_DIAGNOSTICS = "edg";


        /// <summary>
        /// Null until BuildLocalizedHistoryOperationNamesDictionary first runs. After that it holds
        /// one entry per operation code, 40 in all, and is never rebuilt.
        /// </summary>
        private static Dictionary<string, string> m_LocalizedHistoryOperationNames;
        /// <summary>
        /// Creates the code-to-display-name dictionary once. Every later call returns at the null
        /// check, so repeated lookups cost only that test.
        /// </summary>
        private static void BuildLocalizedHistoryOperationNamesDictionary()
        {
            // This guard makes the method idempotent, so every public entry point can call it
            // unconditionally before touching the field.
            if (m_LocalizedHistoryOperationNames != null)
                return;

            // Resource strings are read here, once, so the text follows the UI culture in effect
            // at the first lookup. A later culture change does not rebuild the dictionary.
            m_LocalizedHistoryOperationNames = new Dictionary<string, string>
                                               {
                                                   {OPERATION_CREATED, Resources.HISTORY_OPERATION_CREATED},
                                                   {OPERATION_CREATED_SAVE_AS, Resources.HISTORY_OPERATION_CREATED_SAVE_AS},
                                                   {OPERATION_CHANGED, Resources.HISTORY_OPERATION_CHANGED},
                                                   {OPERATION_COPIED, Resources.HISTORY_OPERATION_COPIED},
                                                   {OPERATION_MOVED, Resources.HISTORY_OPERATION_MOVED},
                                                   {OPERATION_DELETED, Resources.HISTORY_OPERATION_DELETED},
                                                   {OPERATION_RENAMED, Resources.HISTORY_OPERATION_RENAMED},
                                                   {OPERATION_SAVE_MANIPULATIONS, Resources.HISTORY_OPERATION_SAVE_MANIPULATIONS},
                                                   {OPERATION_DELETE_MANIPULATIONS, Resources.HISTORY_OPERATION_DELETE_MANIPULATIONS},
                                                   {OPERATION_START_BATCH, Resources.HISTORY_OPERATION_START_BATCH},
                                                   {OPERATION_END_BATCH, Resources.HISTORY_OPERATION_END_BATCH},
                                                   {OPERATION_ABORT_BATCH, Resources.HISTORY_OPERATION_ABORT_BATCH},
                                                   {OPERATION_PRINT_BATCH, Resources.HISTORY_OPERATION_PRINT_BATCH},
                                                   {OPERATION_EXPORT_BATCH, Resources.HISTORY_OPERATION_EXPORT_BATCH},
                                                   {OPERATION_SAVE_RESULTS_TO_DB, Resources.HISTORY_OPERATION_SAVE_RESULTS_TO_DB},
                                                   {OPERATION_SAVE_CALIBRATION, Resources.HISTORY_OPERATION_SAVE_CALIBRATION},
                                                   {OPERATION_DISABLE_HISTORY, Resources.HISTORY_OPERATION_DISABLE_HISTORY},
                                                   {OPERATION_ENABLE_HISTORY, Resources.HISTORY_OPERATION_ENABLE_HISTORY},
                                                   {OPERATION_LOCK_DIR, Resources.HISTORY_OPERATION_LOCK_DIR},
                                                   {OPERATION_UNLOCK_DIR, Resources.HISTORY_OPERATION_UNLOCK_DIR},
                                                   {OPERATION_CHANGE_ACCESS, Resources.HISTORY_OPERATION_CHANGE_ACCESS},
                                                   {OPERATION_BACKUP, Resources.HISTORY_OPERATION_BACKUP},
                                                   {OPERATION_RESTORE, Resources.HISTORY_OPERATION_RESTORE},
                                                   {OPERATION_ENABLE_HISTORY_NOCOMMENT, Resources.HISTORY_OPERATION_ENABLE_HISTORY_NOCOMMENT},
                                                   {OPERATION_CHANGED_UDC, Resources.HISTORY_OPERATION_CHANGED_UDC},
                                                   {OPERATION_SAVE_PEAK_IDENTIFICATION, Resources.HISTORY_OPERATION_SAVE_PEAK_IDENTIFICATION},
                                                   {OPERATION_DELETE_PEAK_IDENTIFICATION, Resources.HISTORY_OPERATION_DELETE_PEAK_IDENTIFICATION},
                                                   {OPERATION_SIGN_RESULTS, Resources.HISTORY_OPERATION_SIGN_RESULTS},
                                                   {OPERATION_UNDO_SIGN_RESULTS, Resources.HISTORY_OPERATION_UNDO_SIGN_RESULTS},
                                                   {OPERATION_CHANGE_AVAILABILITY, Resources.HISTORY_OPERATION_CHANGE_AVAILABILITY},
                                                   {OPERATION_CHANGE_SIGN_REQUIREMENTS, Resources.HISTORY_OPERATION_CHANGE_SIGN_REQUIREMENTS},
                                                   {OPERATION_CHANGE_MULTIPLE, Resources.HISTORY_OPERATION_CHANGE_MULTIPLE},
                                                   {OPERATION_RESTORE_VERIFIED, Resources.HISTORY_OPERATION_RESTORE_VERIFIED},
                                                   {OPERATION_OVERWRITTEN, Resources.HISTORY_OPERATION_OVERWRITTEN},
                                                   {OPERATION_DELETED_CONTENT, Resources.HISTORY_OPERATION_DELETED_CONTENT},
                                                   {OPERATION_SIGN_PGM_ERROR, Resources.HISTORY_OPERATION_SIGN_PGM_ERROR },
                                                   {OPERATION_CREATE_SMP_GUID_COL, Resources.HISTORY_OPERATION_CREATE_SMP_GUID_COL },
                                                   {OPERATION_PROTECT_DATASOURCE, Resources.HISTORY_OPERATION_PROTECT_DATASOURCE },
                                                   {OPERATION_START_DIAGNOSTICS, Resources.HISTORY_OPERATION_START_DIAGNOSTICS },
                                                   {OPERATION_END_DIAGNOSTICS, Resources.HISTORY_OPERATION_END_DIAGNOSTICS },
                                               };
        }

        /// <summary>
        /// Retrieves a localized display name for the specified entry
        /// </summary>
        /// <param name="operation">The operation to get the name for</param>
        /// <returns>The display name for this entry, or the original id if not found</returns>
        public static string GetLocalizedOperationName(string operation)
        {
            // The build must run before TryGetValue below, or the field would still be null on the
            // first call.
            BuildLocalizedHistoryOperationNamesDictionary();
            // Filled by TryGetValue only when the code is found; otherwise the original argument
            // is returned.
            string result;
            // The null check comes first because Dictionary.TryGetValue throws
            // ArgumentNullException for a null key. For example, "chg" returns the localized
            // "changed" text, "xyz" returns "xyz", and null returns an empty string.
            if (operation != null && m_LocalizedHistoryOperationNames.TryGetValue(operation, out result))
                return result;
            else
                return operation ?? string.Empty;
        }

        /// <summary>
        /// Identifiers of pseudo-operations grouping similar operations
        /// </summary>
        public const string OPERATIONGROUP_GENERAL = "group_general";
        /// <summary>
        /// Unlike the operation codes, the group ids are const. They are compile-time literals that
        /// are never stored in history records; they serve only as keys for the two group
        /// dictionaries.
        /// </summary>
        public const string OPERATIONGROUP_CHROMATOGRAM = "group_chromatogram";
        public const string OPERATIONGROUP_DATASOURCE_DIRECTORY = "group_datasource_directory";
        public const string OPERATIONGROUP_BATCH = "group_batch";
        public const string OPERATIONGROUP_MISCELLANEOUS = "group_miscellaneous";

        /// <summary>
        /// Null until BuildLocalizedHistoryGroupNamesDictionary first runs. After that it holds
        /// exactly the five group ids and their resource texts.
        /// </summary>
        private static Dictionary<string, string> m_LocalizedHistoryOperationGroupNames;

        /// <summary>
        /// Same lazy, build-once pattern as the operation name dictionary, used by
        /// GetLocalizedOperationGroupName and AllHistoryOperationGroups.
        /// </summary>
        private static void BuildLocalizedHistoryGroupNamesDictionary()
        {
            // Once the dictionary exists, this returns without reading Resources again.
            if (m_LocalizedHistoryOperationGroupNames != null)
                return;

            // Each group id must appear only once, or the initializer throws ArgumentException on
            // first use.
            m_LocalizedHistoryOperationGroupNames = new Dictionary<string, string>()
                                                    {
                                                        {
                                                            OPERATIONGROUP_GENERAL,
                                                            Resources.HISTORY_OPERATIONGROUP_GENERAL
                                                        },
                                                        {
                                                            OPERATIONGROUP_CHROMATOGRAM,
                                                            Resources.
                                                                HISTORY_OPERATIONGROUP_CHROMATOGRAM
                                                        },
                                                        {
                                                            OPERATIONGROUP_DATASOURCE_DIRECTORY,
                                                            Resources.
                                                                HISTORY_OPERATIONGROUP_DATASOURCE_DIRECTORY
                                                        },
                                                        {
                                                            OPERATIONGROUP_BATCH,
                                                            Resources.HISTORY_OPERATIONGROUP_BATCH
                                                        },
                                                        {
                                                            OPERATIONGROUP_MISCELLANEOUS,
                                                            Resources.HISTORY_OPERATIONGROUP_MISCELLANEOUS
                                                        }
                                                    };
        }

        /// <summary>
        /// Retrieves a localized display name for the specified entry
        /// </summary>
        /// <param name="group">The operation to get the name for</param>
        /// <returns>The display name for this entry, or the original id if not found</returns>
        public static string GetLocalizedOperationGroupName(string group)
        {
            // Builds the group name dictionary if needed, so this method may be called before any
            // other member.
            BuildLocalizedHistoryGroupNamesDictionary();
            string result;
            // Works the same way as GetLocalizedOperationName: a known id gives its resource text,
            // an unknown id gives itself back, and null gives an empty string.
            if (group != null && m_LocalizedHistoryOperationGroupNames.TryGetValue(group, out result))
                return result;
            else
                return group ?? string.Empty;
        }

        /// <summary>
        /// Maps each group id to the list of operation codes shown under it. The same List
        /// instances are handed to callers, who see them typed as IEnumerable&lt;string&gt;.
        /// </summary>
        private static Dictionary<string, List<string>> m_HistoryOperationGroupMembers;

        /// <summary>
        /// Builds the membership table once. Its five keys match the keys of the group name
        /// dictionary, and its 40 members match the keys of the operation name dictionary, each
        /// used once.
        /// </summary>
        private static void BuildHistoryOperationGroupMemberDictionary()
        {
            // Returns early after the first build, so the member lists keep their identity across
            // calls.
            if (m_HistoryOperationGroupMembers != null)
                return;

            // Order inside each list follows the array literal, and callers enumerating a group
            // get codes in this order. For example, the batch group yields "stb", "enb", "abb",
            // "sdg", "edg".
            m_HistoryOperationGroupMembers = new Dictionary<string, List<string>>
                                             {
                                                 {
                                                     OPERATIONGROUP_GENERAL,
                                                     new List<string>(new[]
                                                     {
                                                         OPERATION_CREATED,
                                                         OPERATION_CREATED_SAVE_AS,
                                                         OPERATION_CHANGED,
                                                         OPERATION_COPIED,
                                                         OPERATION_MOVED,
                                                         OPERATION_DELETED,
                                                         OPERATION_RENAMED,
                                                         OPERATION_OVERWRITTEN,
                                                         OPERATION_DELETED_CONTENT
                                                     })
                                                     },
                                                 {
                                                     OPERATIONGROUP_CHROMATOGRAM,
                                                     new List<string>(new[]
                                                     {
                                                         OPERATION_SAVE_MANIPULATIONS,
                                                         OPERATION_DELETE_MANIPULATIONS,
                                                         OPERATION_SAVE_PEAK_IDENTIFICATION,
                                                         OPERATION_DELETE_PEAK_IDENTIFICATION,
                                                         OPERATION_SAVE_RESULTS_TO_DB,
                                                         OPERATION_SAVE_CALIBRATION
                                                     })
                                                     },
                                                 {
                                                     OPERATIONGROUP_DATASOURCE_DIRECTORY,
                                                     new List<string>(new[]
                                                     {
                                                         OPERATION_DISABLE_HISTORY,
                                                         OPERATION_ENABLE_HISTORY,
                                                         OPERATION_ENABLE_HISTORY_NOCOMMENT,
                                                         OPERATION_LOCK_DIR,
                                                         OPERATION_UNLOCK_DIR,
                                                         OPERATION_CHANGE_ACCESS,
                                                         OPERATION_CREATE_SMP_GUID_COL,
                                                         OPERATION_PROTECT_DATASOURCE,
                                                         OPERATION_CHANGED_UDC,
                                                         OPERATION_CHANGE_AVAILABILITY,
                                                         OPERATION_CHANGE_MULTIPLE
                                                     })
                                                     },
                                                 {
                                                     OPERATIONGROUP_BATCH,
                                                     new List<string>(new[]
                                                     {
                                                         OPERATION_START_BATCH,
                                                         OPERATION_END_BATCH,
                                                         OPERATION_ABORT_BATCH,
                                                         OPERATION_START_DIAGNOSTICS,
                                                         OPERATION_END_DIAGNOSTICS
                                                     })
                                                     },
                                                 {
                                                     OPERATIONGROUP_MISCELLANEOUS,
                                                     new List<string>(new[]
                                                     {
                                                         OPERATION_PRINT_BATCH,
                                                         OPERATION_EXPORT_BATCH,
                                                         OPERATION_CHANGE_SIGN_REQUIREMENTS,
                                                         OPERATION_RESTORE_VERIFIED,
                                                         OPERATION_SIGN_PGM_ERROR,
                                                         OPERATION_BACKUP,
                                                         OPERATION_RESTORE,
                                                         OPERATION_SIGN_RESULTS,
                                                         OPERATION_UNDO_SIGN_RESULTS
                                                     })
                                                     }
                                             };
        }

        /// <summary>
        /// Retrieves the member types of a specific operation group
        /// </summary>
        /// <param name="group">The group of operations for which to find members. One of the OPERATIONGROUP_* constants.</param>
        /// <returns>An enumerable list of operation ids that are part of this operation group.</returns>
        public static IEnumerable<string> GetOperationGroupMembers(string group)
        {
            // The membership table must exist before ContainsKey is called.
            BuildHistoryOperationGroupMemberDictionary();
            // A null group makes ContainsKey throw ArgumentNullException, unlike the name lookups,
            // which tolerate null.
            if (m_HistoryOperationGroupMembers.ContainsKey(group))
                return m_HistoryOperationGroupMembers[group];

            // An unknown group id gives null, not an empty sequence, so callers must check the
            // result before enumerating it.
            return null;
        }

        /// <summary>
        /// Extension method that turns a history entry's OperationId into display text through
        /// GetLocalizedOperationName.
        /// </summary>
        public static string GetOperationDisplayName(this ICm6HistoryEntry entry)
        {
            // A null entry throws NullReferenceException explicitly, so calling the extension on
            // null fails here rather than inside the lookup.
            if (entry == null)
                throw new System.NullReferenceException();

            // A null OperationId on a non-null entry is allowed and ends up as an empty string.
            string operationId = entry.OperationId;

            // Unknown codes come back unchanged, so any code an entry carries still has a
            // displayable name.
            return GetLocalizedOperationName(operationId);
        }

        /// <summary>
        /// Retrieves all possible history operations from the entire range of display groups
        /// </summary>
        public static IEnumerable<string> AllHistoryOperations
        {
            // Builds the operation name dictionary on first access, so the key set is never read
            // from a null field.
            get
            {
                // Without this call, reading AllHistoryOperations before any name lookup would
                // dereference a null dictionary.
                BuildLocalizedHistoryOperationNamesDictionary();
                // Returns the live KeyCollection of the name dictionary, so enumeration order is
                // the dictionary's own order, not a sorted one.
                return m_LocalizedHistoryOperationNames.Keys;
            }
        }

        /// <summary>
        /// Retrieves all history operations groups used to create display names. These do not have to be part of the actual history records.
        /// </summary>
        public static IEnumerable<string> AllHistoryOperationGroups
        {
            // Builds the group name dictionary lazily before its keys are exposed.
            get
            {
                // Ensures the group dictionary exists even if no group name has been looked up
                // yet.
                BuildLocalizedHistoryGroupNamesDictionary();
                // Yields the five OPERATIONGROUP_* ids as keys of the live dictionary.
                return m_LocalizedHistoryOperationGroupNames.Keys;
            }
        }
    }
}
