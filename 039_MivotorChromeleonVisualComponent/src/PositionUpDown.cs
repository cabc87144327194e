/*
 * Adds typed-text stepping to DomainUpDown: once the user has edited the text, the up and down
 * buttons move from the item matching it, ignoring case, and set SelectedIndex. HandleUpDown
 * returns false when it changed nothing, and the button then falls back to the base stepping.
 */
using System;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.VisualComponents
{
    /// <summary>
    /// This class is used in rack view editor of autosampler to allow strings like "A1", "A2"
    /// </summary>
    public class PositionUpDown : DomainUpDown
    {
        private enum Direction
        {
            Up,
            Down
        };

        /// <summary>
        /// Returns the position of the first item whose string equals the text ignoring case, or -1
        /// when none does.
        /// </summary>
        private int MatchIndex(string text)
        {
            int match = -1;

            int index = 0;

            foreach (object itemText in Items)
            {
                string itemString = itemText.ToString();

                if (String.Equals(text, itemString, StringComparison.OrdinalIgnoreCase))
                {
                    match = index;
                    break;
                }
                index++;
            }

            return match;
        }

        private bool HandleUpDown(Direction direction)
        {
            bool retval = false;

            if (Items.Count > 0 && UserEdit)
            {
                int Index = MatchIndex(Text);

                switch (direction)
                {
                    case Direction.Up:
                        // Stops at the first item rather than wrapping.
                        if (Index > 0) Index--;
                        break;

                    case Direction.Down:
                        // No match gives -1, which Down turns into 0 and so selects the first
                        // item; Up leaves -1 and falls back to the base.
                        if (Index < Items.Count - 1) Index = Index + 1;
                        break;
                }

                if (Index > -1)
                {
                    SelectedIndex = Index;
                    retval = true;
                }
            }

            return retval;
        }

        public override void UpButton()
        {
            if (!HandleUpDown(Direction.Up))
            {
                base.UpButton();
            }
        }

        public override void DownButton()
        {
            if (!HandleUpDown(Direction.Down))
            {
                base.DownButton();
            }
        }
    }
}
