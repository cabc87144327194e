/*
 * Defines the fixed set of audit trail action names as string constants. The static constructor
 * reads their attributes by reflection, once, into lookup tables for category, severity level and
 * localized text. Initialize walks the public static string fields, keeps only those marked with
 * AuditTrailActionAttribute whose value equals the field name, and fills every map in that one
 * pass. The public static methods then only read those maps, so every lookup answers from data
 * fixed at type initialization. A new action needs a constant, its attribute and a matching
 * resource entry.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;

namespace Mivotor.Chromeleon.Common.Scheduler.AuditTrail
{
    /// <summary>
    /// Strings that identifies actions that need to be added to audit trail.
    /// Localization of strings will be done via resource files. There entries need to follow a pattern in terms of naming.
    /// If the string is declared e. g. as above as "ActionProgressInfo" it needs a corresponding entry in AuditTrailResources.resx file
    /// called "AuditTrailAction_ActionProgressInfo". The prefix matches the static property "ResourceNamePrefix" and then the declared constant name in this class. 
    /// </summary>
    public class AuditTrailAction
    {
        #region Constants

        /// <summary>
        /// Marks a constant as an audit trail action, and Initialize reads Category and Level from
        /// it. Level starts as Info, so actions that set only Category get Info.
        /// </summary>
        internal class AuditTrailActionAttribute : Attribute
        {
            private AuditTrailEntryLevel m_Level = AuditTrailEntryLevel.Info;
            public string Category { get; set; }
            public AuditTrailEntryLevel Level
            {
                get { return m_Level; }
                set { m_Level = value; }
            }
        }

        /// <summary>
        /// Joined with the constant's value to form the resource name, so ActionCopy is looked up
        /// as AuditTrailAction_ActionCopy.
        /// </summary>
        private const string ResourceNamePrefix = "AuditTrailAction_";

        /// <summary>
        /// These category names carry no AuditTrailActionAttribute, so Initialize skips them and
        /// they never appear in AllActions, even though they are public string constants like the
        /// actions.
        /// </summary>
        public const string CategoryService = "CategoryService";
        public const string CategoryTaskInstance = "CategoryTaskInstance";
        public const string CategoryTaskInstanceDetails = "CategoryTaskInstanceDetails";

        [AuditTrailActionAttribute(Category = CategoryTaskInstanceDetails)]
        public const string TaskInstanceStarted = "TaskInstanceStarted";
        [AuditTrailActionAttribute(Category = CategoryTaskInstance)]
        public const string TaskInstanceFinished = "TaskInstanceFinished";
        /// <summary>
        /// Aborted is the only action in the task-instance category that sets a level other than
        /// the default Info.
        /// </summary>
        [AuditTrailActionAttribute(Category = CategoryTaskInstance, Level = AuditTrailEntryLevel.Warning)]
        public const string TaskInstanceAborted = "TaskInstanceAborted";
        [AuditTrailActionAttribute(Category = CategoryTaskInstance)]
        public const string TaskListEntryAdded = "TaskListEntryAdded";
        [AuditTrailActionAttribute(Category = CategoryTaskInstance)]
        public const string TaskListEntryDeleted = "TaskListEntryDeleted";
        [AuditTrailActionAttribute(Category = CategoryTaskInstance)]
        public const string TaskListEntryUpdated = "TaskListEntryUpdated";
        [AuditTrailActionAttribute(Category = CategoryTaskInstanceDetails)]
        public const string ActionProgressInfo = "ActionProgressInfo";
        [AuditTrailActionAttribute(Category = CategoryTaskInstanceDetails)]
        public const string ActionGeneric = "ActionGeneric";
        [AuditTrailActionAttribute(Category = CategoryTaskInstanceDetails)]
        public const string ActionCopy = "ActionCopy";
        [AuditTrailActionAttribute(Category = CategoryTaskInstanceDetails)]
        public const string ActionMove = "ActionMove";
        [AuditTrailActionAttribute(Category = CategoryTaskInstanceDetails)]
        public const string ActionExternalProgram = "ActionExternalProgram";
        [AuditTrailActionAttribute(Category = CategoryTaskInstanceDetails)]
        public const string ActionDownload = "ActionDownload";
        [AuditTrailActionAttribute(Category = CategoryTaskInstanceDetails)]
        public const string ActionSynchronize = "ActionSynchronize";
        [AuditTrailActionAttribute(Category = CategoryTaskInstanceDetails)]
        public const string ActionUpload = "ActionUpload";
        [AuditTrailActionAttribute(Category = CategoryTaskInstanceDetails)]
        public const string ActionCopySingleItem = "ActionCopySingleItem";
        [AuditTrailActionAttribute(Category = CategoryTaskInstanceDetails)]
        public const string ActionCleanupDownload = "ActionCleanupDownload";
        [AuditTrailActionAttribute(Category = CategoryTaskInstanceDetails)]
        public const string ActionCustomizedSynchronization = "ActionCustomizedSynchronization";

        [AuditTrailActionAttribute(Category = CategoryService)]
        public const string SchedulerServiceStarting = "SchedulerServiceStarting";
        [AuditTrailActionAttribute(Category = CategoryService, Level = AuditTrailEntryLevel.ServiceStarted)]
        public const string SchedulerServiceStarted = "SchedulerServiceStarted";
        [AuditTrailActionAttribute(Category = CategoryService, Level = AuditTrailEntryLevel.ServiceStopped)]
        public const string SchedulerServiceStopped = "SchedulerServiceStopped";
        [AuditTrailActionAttribute(Category = CategoryService, Level = AuditTrailEntryLevel.FatalError)]
        public const string SchedulerServiceFaulted = "SchedulerServiceFaulted";
        /// <summary>
        /// Level = Info here repeats the attribute default, so this action behaves the same as the
        /// actions that omit Level.
        /// </summary>
        [AuditTrailActionAttribute(Category = CategoryService, Level = AuditTrailEntryLevel.Info)]
        public const string SchedulerServiceDetails = "SchedulerServiceDetails";

        [AuditTrailActionAttribute(Category = CategoryService)]
        public const string TaskCreated = "TaskCreated";
        [AuditTrailActionAttribute(Category = CategoryService)]
        public const string TaskDeleted = "TaskDeleted";
        [AuditTrailActionAttribute(Category = CategoryService)]
        public const string TaskDisabled = "TaskDisabled";
        [AuditTrailActionAttribute(Category = CategoryService)]
        public const string TaskEnabled = "TaskEnabled";
        [AuditTrailActionAttribute(Category = CategoryService)]
        public const string TaskUpdated = "TaskUpdated";

        #endregion
        #region Static Members

        private static readonly AuditTrailAction s_Instance = new AuditTrailAction();
        private static readonly Object s_Sync = new Object();
        /// <summary>
        /// Filled once by Initialize from the static constructor and only read afterwards; the maps
        /// below share that lifetime.
        /// </summary>
        private static List<string> s_AllActions;
        private static Dictionary<string, string> s_ActionToCategoryMap;
        private static Dictionary<string, string> s_LocalizationMap;
        private static Dictionary<string, AuditTrailEntryLevel> s_ActionToLevelMap;
        /// <summary>
        /// Each category key holds the actions found in that category, in the order GetFields
        /// returned them.
        /// </summary>
        private static Dictionary<string, List<string>> s_CategoryToActionsMap;

        static AuditTrailAction()
        {
            Initialize();
        }

        private AuditTrailAction()
        {
        }

        /// <summary>
        /// Returns the stored list, not a copy; its order is the order in which reflection returned
        /// the fields.
        /// </summary>
        public static IEnumerable<string> AllActions
        {
            get
            {
                return s_AllActions;
            }
        }

        /// <summary>
        /// Only categories used by at least one registered action appear here, because keys are
        /// added while actions are registered.
        /// </summary>
        public static IEnumerable<string> AllActionCategories
        {
            get
            {
                return s_CategoryToActionsMap.Keys;
            }
        }


        /// <summary>
        /// Returns string.Empty for an unknown action; a null action makes ContainsKey throw
        /// ArgumentNullException.
        /// </summary>
        public static string GetActionCategory(string action)
        {
            if (s_ActionToCategoryMap.ContainsKey(action))
            {
                return s_ActionToCategoryMap[action];
            }

            return string.Empty;
        }

        /// <summary>
        /// A known category returns the stored list itself, so casting the result back to a list
        /// and changing it would change the shared map. An unknown category gets a fresh empty
        /// list, and a null category throws from ContainsKey.
        /// </summary>
        public static IEnumerable<string> GetAllActionsInCategory(string category)
        {
            var retVals = new List<string>();
            if (s_CategoryToActionsMap.ContainsKey(category))
            {
                retVals = s_CategoryToActionsMap[category];
            }

            return retVals;
        }

        /// <summary>
        /// Null or empty input is handed back unchanged. For an unknown action, TryGetValue
        /// overwrites retVal with null, so the result is null rather than the string.Empty it was
        /// initialised to.
        /// </summary>
        public static string ToLocalizedString(string action)
        {
            if (string.IsNullOrEmpty(action))
            {
                return action;
            }

            var retVal = string.Empty;
            s_LocalizationMap.TryGetValue(action, out retVal);
            return retVal;
        }

        /// <summary>
        /// Unknown actions fall back to Info, the same level the attribute uses when none is set; a
        /// null action throws from TryGetValue.
        /// </summary>
        public static AuditTrailEntryLevel GetAuditTrailEntryLevel(string action)
        {
            AuditTrailEntryLevel retVal;
            if (s_ActionToLevelMap.TryGetValue(action, out retVal))
            {
                return retVal;
            }
            return AuditTrailEntryLevel.Info;
        }

        /// <summary>
        /// Runs once from the static constructor. Const fields are public static literal fields, so
        /// GetFields returns them and GetValue(null) yields their value without an instance.
        /// </summary>
        private static void Initialize()
        {
            var type = typeof(AuditTrailAction);
            s_AllActions = new List<string>();
            s_ActionToCategoryMap = new Dictionary<string, string>();
            s_CategoryToActionsMap = new Dictionary<string, List<string>>();
            s_LocalizationMap = new Dictionary<string, string>();
            s_ActionToLevelMap = new Dictionary<string, AuditTrailEntryLevel>();
            // Resources are looked up in the assembly that defines this class, under the base name
            // given here.
            var rm = new ResourceManager("Mivotor.Chromeleon.Common.Scheduler.AuditTrail.AuditTrailResources", typeof(AuditTrailAction).Assembly);
            var fields = type.GetFields(BindingFlags.Static | BindingFlags.Public);
            foreach (var field in fields)
            {
                if (field.FieldType != typeof(string))
                {
                    continue;
                }
                var attr = GetAttribute<AuditTrailActionAttribute>(field);
                if (attr == null)
                {
                    continue;
                }
                var value = (string)field.GetValue(null);
                // Only constants whose value equals their own name are registered, which lets the
                // value double as the map key and as part of the resource name. A constant that
                // has the attribute but a different value is left out without notice.
                if (value == field.Name)
                {
                    s_AllActions.Add(value);

                    var category = attr.Category;
                    // Indexer assignment, not Add, so a repeated value overwrites the earlier
                    // entry instead of throwing.
                    s_ActionToCategoryMap[value] = category;
                    if (s_CategoryToActionsMap.ContainsKey(category))
                    {
                        s_CategoryToActionsMap[category].Add(value);
                    }
                    else
                    {
                        var newActionList = new List<string> { value };
                        s_CategoryToActionsMap.Add(category, newActionList);
                    }
                    // If GetString throws, the action name itself becomes the text. If the
                    // resource name is not found, GetString returns null, which is stored and
                    // later handed out by ToLocalizedString. The finally writes the map entry in
                    // both cases.
                    var localizedString = string.Empty;
                    try
                    {
                        var resName = ResourceNamePrefix + value;
                        localizedString = rm.GetString(resName);
                    }
                    catch (Exception)
                    {
                        localizedString = value;
                    }
                    finally
                    {
                        s_LocalizationMap[value] = localizedString;
                    }
                    s_ActionToLevelMap[value] = attr.Level;
                }
            }
        }

        /// <summary>
        /// A null field yields null. Attributes are read with inherit set to false, and the first
        /// one of type TAttribute wins.
        /// </summary>
        private static TAttribute GetAttribute<TAttribute>(FieldInfo fieldInfo)
                where TAttribute : Attribute
        {
            if (fieldInfo == null)
            {
                return null;
            }
            var attribute = fieldInfo.GetCustomAttributes(typeof(TAttribute), false);
            return GetAttribute<TAttribute>(attribute);
        }

        /// <summary>
        /// Returns the first element that casts to TAttribute, so a derived attribute type also
        /// matches; a null array or no match gives null.
        /// </summary>
        private static TAttribute GetAttribute<TAttribute>(Object[] attributeList)
                where TAttribute : Attribute
        {
            if (attributeList == null)
            {
                return null;
            }
            foreach (var attr in attributeList)
            {
                var myAttr = attr as TAttribute;
                if (myAttr != null)
                {
                    return myAttr;
                }
            }
            return null;
        }
        #endregion
    }
}
