namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    /// <summary>
    /// Command definitions to set formats to cells.
    /// </summary>
    public static class FormatCommands
    {
        /// <summary>
        /// Command definition prefix.
        /// </summary>
        internal const string CommandPrefix = "Format";

        #region Command Ids

        /// <summary>
        /// Command id for set the cell alignment.
        /// </summary>
        public const string CommandId_VerticalAlignment = "FormatVerticalAlignment";

        /// <summary>
        /// Command id for set the cell alignment.
        /// </summary>
        public const string CommandId_HorizontalAlignment = "FormatHorizontalAlignment";

        /// <summary>
        /// Command id for the word wrap
        /// </summary>
        public const string CommandId_WordWrap = "FormatWordWrap";

        /// <summary>
        /// Command id for increasing the indent of cells.
        /// </summary>
        public const string CommandId_IncreaseIndent = "FormatIncreaseIndent";

        /// <summary>
        /// Command id for decreasing the idnet of cells.
        /// </summary>
        public const string CommandId_DecreaseIndent = "FormatDecreaseIndent";

        /// <summary>
        /// Command id for the cell border.
        /// </summary>
        public const string CommandId_CellBorder = "FormatCellBorder";

        /// <summary>
        /// Command id for the font color.
        /// </summary>
        public const string CommandId_FontColor = "FormatFontColor";
        
        /// <summary>
        /// Command id for the back color.
        /// </summary>
        public const string CommandId_BackColor = "FormatBackColor";

        /// <summary>
        /// Command id for the number format type.
        /// </summary>
        public const string CommandId_NumberFormatType = "FormatNumberFormatType";

        /// <summary>
        /// Command id for the number format.
        /// </summary>
        public const string CommandId_NumberFormat = "FormatNumberFormat";

        /// <summary>
        /// Command id for increasing the decimals of cells.
        /// </summary>
        public const string CommandId_IncreaseDecimals = "FormatIncreaseDecimals";

        /// <summary>
        /// Command id for decreasing the decimals of cells.
        /// </summary>
        public const string CommandId_DecreaseDecimals = "FormatDecreaseDecimals";

        /// <summary>
        /// Command id to set the font.
        /// </summary>
        public const string CommandId_Font = "FormatFont";

        /// <summary>
        /// Command id to apply Auto format to tables.
        /// </summary>
        public const string CommandId_ApplyAutoFormatTable = "FormatApplyAutoFormatTable";

        /// <summary>
        /// Command id to apply table format defined in template to tables.
        /// </summary>
        public const string CommandId_ApplyTableFormat = "FormatApplyTableFormat";

        /// <summary>
        /// Command id to switch on and off the use of a thousands separator.
        /// </summary>
        public const string CommandId_UseThousandsSeparator = "FormatUseThousandsSeparator";
        #endregion

        #region Query Ids

        /// <summary>
        /// Query id for the current vertical alignment.
        /// </summary>
        public const string QueryId_VerticalAlignment = "FormatCurrentVerticalAlignment";

        /// <summary>
        /// Query id for the current vertical alignment.
        /// </summary>
        public const string QueryId_HorizontalAlignment = "FormatCurrentHorizontalAlignment";

        /// <summary>
        /// Query id for the current word wrap.
        /// </summary>
        public const string QueryId_WordWrap = "FormatCurrentWordWrap";
        
        /// <summary>
        /// Query id for the current cell border format.
        /// </summary>
        public const string QueryId_CellBorderFormat = "FormatCurrentCellBorderFormat";

        /// <summary>
        /// Query id for the current font color.
        /// </summary>
        public const string QueryId_FontColor = "FormatCurrentFontColor";
        
        /// <summary>
        /// Query id for the current back color.
        /// </summary>
        public const string QueryId_BackColor = "FormatCurrentBackColor";

        /// <summary>
        /// Query id for the current number format type.
        /// </summary>
        public const string QueryId_NumberFormatType = "FormatCurrentNumberFormatType";

        /// <summary>
        /// Query id for the current number format.
        /// </summary>
        public const string QueryId_NumberFormat = "FormatNumberFormat";

        /// <summary>
        /// Query id for the current font.
        /// </summary>
        public const string QueryId_Font = "FormatCurrentFont";

        /// <summary>
        /// Query id for the current thousands separator setting.
        /// </summary>
        public const string QueryId_UseThousandsSeparator = "FormatCurrentUseThousandsSeparator";
        
        /// <summary>
        /// Query id to get the cell alignment of the selected cells. 
        /// </summary>
        public const string QueryId_SelectedCellAlignment = "FormatSelectedCellAlignment";

        /// <summary>
        /// Querey id to get the font attributes of the selected cells.
        /// </summary>
        public const string QueryId_SelectedFontAttributes = "FormatSelectedFontAttributes";

        /// <summary>
        /// Querey id to get the number format of the selected cells.
        /// </summary>
        public const string QueryId_SelectedNumberFormat = "FormatSelectedNumberFormat";
        #endregion

        #region status ids

        /// <summary>
        /// Status change for horizontal alignment.
        /// </summary>
        public const string StatusChanged_HorizontalAlign = "HorizontalAlignChanged";

        /// <summary>
        /// Status change for vertical alignment.
        /// </summary>
        public const string StatusChanged_VerticalAlign = "VerticalAlignChanged";

        /// <summary>
        /// Status change for font.
        /// </summary>
        public const string StatusChanged_Font = "FontChanged";

        /// <summary>
        /// Status change for number format.
        /// </summary>
        public const string StatusChanged_NumberFormat = "NumberFormatChanged";

        /// <summary>
        /// Status change for word wrap.
        /// </summary>
        public const string StatusChanged_WordWrap = "WordWrapChanged";

        /// <summary>
        /// Status change for number of digits.
        /// </summary>
        public const string StatusChanged_NumberOfDigits = "NumberOfDigits";

        #endregion
    }
}
