using System;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    /// <summary>
    /// Provides access to all information about a single Sheet of an ERD that is displayed
    /// in a ListView-based control.
    /// </summary>
    internal class SheetListBoxItem : ICheckedListBoxItem
    {
        #region Private fields

        /// <summary>
        /// Name and image index are fixed at construction; only IsChecked can change afterwards.
        /// </summary>
        private readonly string m_SheetName;
        private readonly int m_ImageIndex;

        #endregion // Private fields


        #region Construction

        //----------------------------------------------------------------
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sheetName">the Name of the Sheet</param>
        /// <param name="imageIndex">the Index of the icon of the sheet</param>
        public SheetListBoxItem (string sheetName, int imageIndex)
        {
            m_SheetName = sheetName;
            m_ImageIndex = imageIndex;
        }
        #endregion // Construction


        #region ICheckedListBoxItem implementation

        /// <summary>
        /// Gets or sets a value indicating whether the item is checked.
        /// </summary>
        public Boolean IsChecked
        {
            get;
            set;
        }
        #endregion // ICheckedListBoxItem implementation


        #region IListBoxItem implementation
        /// <summary>
        /// Gets the image index of the item.
        /// <remarks>The index refers to an image stored in an instance of <see cref="ImageList"/>
        /// that is associated with providing instance of <see cref="ListBoxSelfPaint"/>.</remarks>
        /// </summary>
        public int ImageIndex
        {
            get { return m_ImageIndex; }
        }

        /// <summary>
        /// Gets the item's text.
        /// </summary>
        public string Text
        {
            // The display text is always the sheet name, so a null name gives null text.
            get { return SheetName; }
        }

        /// <summary>
        /// Gets the tooltip of the item.
        /// </summary>
        public string ToolTipText
        {
            // The tooltip repeats the text, so it always shows the sheet name.
            get { return Text; }
        }
        #endregion // IListBoxItem implementation


        #region Public properties

        public string SheetName
        {
            get { return m_SheetName; }
        }
        #endregion // Public properties
    }
}
