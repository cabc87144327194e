/*
 * Marks properties with a display-mode string, and Match decides whether two such attributes
 * agree: equal strings match, and a comma-separated list matches any single mode it contains.
 */
using System;

namespace Brimerel.DataImporter.ImportUI
{
    [AttributeUsage(AttributeTargets.Property)]
    class DisplayModeAttribute : Attribute
    {
        private readonly string Mode;

        public DisplayModeAttribute(string mode)
        {
            // Null becomes empty, so the comparisons and splits in Match never see null.
            Mode = mode ?? string.Empty;
        }

        public override bool Match(object obj)
        {
            var displayMode = obj as DisplayModeAttribute;
            if (displayMode == null)
                return false;
            
            if (displayMode.Mode == Mode)
                return true;

            if (Mode.IndexOf(',') >= 0)
            {
                string[] arr = Mode.Split(',');
                // Parts are not trimmed, so "Edit,View" matches "View" but "Edit, View" does not;
                // two lists match only when the whole strings are equal.
                if (Array.IndexOf(arr, displayMode.Mode) >= 0)
                    return true;
            }
            else
            {
                if (displayMode.Mode.IndexOf(',') >= 0)
                {
                    string[] arr = displayMode.Mode.Split(',');
                    if (Array.IndexOf(arr, Mode) >= 0)
                        return true;
                }
            }
            return false;
        }
    }
}
