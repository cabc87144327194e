/*
 * Derives a database's capacity figures from its total and used megabytes, then picks a message
 * importance, its text and a suggested action. The constructor computes every value once, and the
 * properties cannot be changed afterwards.
 */
using System;
using Mivotor.Chromeleon.Data;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ContainedObjects
{
    public class DatabaseCapacityInfo
    {
        public Guid Id { get; private set; }
        public string HostName { get; private set; }
        public string DatabaseName { get; private set; }
        public bool IsLocal { get; private set; }
        public long TotalSpaceMB { get; private set; }
        public long UsedSpaceMB { get; private set; }

        public long FreeSpaceMB { get; private set; }

        public int UsedSpacePercent { get; private set; }

        public int FreeSpacePercent { get; private set; }

        public MessageImportance MessageImportance { get; private set; }

        public string MessageImportanceText { get; private set; }

        public string PossibleAction { get; private set; }

        public DatabaseCapacityInfo(Guid id, string hostName, string databaseName, bool isLocal, bool isControllerVault,
            long totalSpaceMB, long usedSpaceMB)
        {
            Id = id;
            HostName = hostName;
            DatabaseName = databaseName;
            IsLocal = isLocal;

            TotalSpaceMB = totalSpaceMB;
            UsedSpaceMB = usedSpaceMB;
            // Math.Round rounds halves to even, so 125 MB used of 1000 gives 12.5, which becomes
            // 12.
            UsedSpacePercent = (int)Math.Round(UsedSpaceMB * 100.0 / TotalSpaceMB);
            FreeSpaceMB = TotalSpaceMB - UsedSpaceMB;
            // Taken from the rounded used percent rather than from FreeSpaceMB, so the two
            // percents always add up to 100; the example above gives 88.
            FreeSpacePercent = 100 - UsedSpacePercent;

            // Depends on UsedSpacePercent, so it must come after that value is computed.
            MessageImportance = DatabaseCapacity.GetMessageImportance(UsedSpacePercent);
            MessageImportanceText = DatabaseCapacity.GetMessageImportanceText(MessageImportance);

            // The isControllerVault flag is not stored; it only chooses which resource text is
            // used here.
            PossibleAction = isControllerVault
                ? Properties.Resources.DatabaseSizeLimitReachedPossibleActionControllerVault
                : Properties.Resources.DatabaseSizeLimitReachedPossibleAction;
        }
    }
}
