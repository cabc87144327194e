// Written from its callers in 005 (ShellForm restores a console window's place and state on load and keeps them as it
// closes).
using System;
using System.Drawing;
using System.Globalization;
using Mivotor.Chromeleon.ConsoleFramework;
using Mivotor.Common.Configuration;

namespace Mivotor.Chromeleon.Shell
{
    /// <summary>
    /// The console window's bounds and state, kept as settings of the Windows user.
    /// </summary>
    internal class ConsoleSettings
    {
        private const string SectionName = "Console";

        /// <summary>
        /// Kept as the text "x,y,width,height", written with the invariant culture so it reads back
        /// the same under any locale.
        /// </summary>
        public Rectangle DefaultBounds { get; set; }

        public bool IsMaximized { get; set; }

        public int NavigatorWidth { get; set; }

        public bool IsCategoryBarCollapsed { get; set; }

        public ConsoleCategory SelectedCategory { get; set; } = ConsoleCategory.Data;

        /// <summary>Reads the kept settings; a setting never kept keeps its default.</summary>
        public void Load()
        {
            // Example: "10,20,800,600" becomes Rectangle(10, 20, 800, 600). An empty or unreadable
            // text, or one with other than four parts, leaves DefaultBounds as it was.
            string bounds = CmConfiguration.ReadUserSetting(SectionName, "DefaultBounds", string.Empty);
            string[] parts = bounds.Split(',');
            int x, y, width, height;
            if (parts.Length == 4
                && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out x)
                && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out y)
                && int.TryParse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture, out width)
                && int.TryParse(parts[3], NumberStyles.Integer, CultureInfo.InvariantCulture, out height))
            {
                DefaultBounds = new Rectangle(x, y, width, height);
            }

            // Unlike the bounds, these three are overwritten on every Load, with false, 240 and
            // false when nothing was kept.
            IsMaximized = CmConfiguration.ReadUserSetting(SectionName, "IsMaximized", false);
            NavigatorWidth = CmConfiguration.ReadUserSetting(SectionName, "NavigatorWidth", 240);
            IsCategoryBarCollapsed = CmConfiguration.ReadUserSetting(SectionName, "IsCategoryBarCollapsed", false);
            ConsoleCategory category;
            // A name that does not parse, or UnknownEnumValue, leaves SelectedCategory unchanged,
            // which is Data unless it was set before.
            if (Enum.TryParse(CmConfiguration.ReadUserSetting(SectionName, "SelectedCategory", string.Empty), out category)
                && category != ConsoleCategory.UnknownEnumValue)
            {
                SelectedCategory = category;
            }
        }

        /// <summary>
        /// Writes every setting each time, including values that Load left at their defaults. The
        /// category is kept by its enum name, which Load parses back.
        /// </summary>
        public void Save()
        {
            CmConfiguration.TryWriteUserSetting(SectionName, "DefaultBounds", string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}",
                DefaultBounds.X, DefaultBounds.Y, DefaultBounds.Width, DefaultBounds.Height));
            CmConfiguration.TryWriteUserSetting(SectionName, "IsMaximized", IsMaximized);
            CmConfiguration.TryWriteUserSetting(SectionName, "NavigatorWidth", NavigatorWidth);
            CmConfiguration.TryWriteUserSetting(SectionName, "IsCategoryBarCollapsed", IsCategoryBarCollapsed);
            CmConfiguration.TryWriteUserSetting(SectionName, "SelectedCategory", SelectedCategory.ToString());
        }
    }
}
