/*
 * Sorts audit trail message categories into two overlapping groups, where every category that
 * counts as a command also counts as a command or log.
 */
using Mivotor.InstrumentServerInterfaces;

namespace Mivotor.Chromeleon.Evaluation.ReportCategories.AuditTrail
{
    static class AuditTrailMessageCategoryExtensions
    {
        public static bool IsAnyCommandOrLog(this AuditTrailMessageCategory category)
        {
            return category == AuditTrailMessageCategory.LogDir ||
                category == AuditTrailMessageCategory.LogPgm ||
                category == AuditTrailMessageCategory.PropertyWritten ||
                category == AuditTrailMessageCategory.LogCmd ||
                category == AuditTrailMessageCategory.IsSignOnCommand ||
                category == AuditTrailMessageCategory.AnyCommand;
        }

        /// <summary>
        /// Only the three command categories match here; LogDir, LogPgm and PropertyWritten match
        /// only IsAnyCommandOrLog.
        /// </summary>
        public static bool IsAnyCommand(this AuditTrailMessageCategory category)
        {
            return category == AuditTrailMessageCategory.LogCmd ||
                   category == AuditTrailMessageCategory.IsSignOnCommand ||
                   category == AuditTrailMessageCategory.AnyCommand;
        }
    }
}
