namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
    /// <summary>
    /// Command definitions for graphical objects.
    /// </summary>
    public static class GraphicalObjectCommands
    {
        #region Command Ids
        /// <summary>
        /// Command id for the BringToFront command.
        /// </summary>
        public const string CommandId_BringToFront = "BringToFront";

        /// <summary>
        /// Command id for the SendToBack command.
        /// </summary>
        public const string CommandId_SendToBack = "SendToBack";

        /// <summary>
        /// Command id for the ShapeOutlineColor command.
        /// </summary>
        public const string CommandId_ShapeOutlineColor = "ShapeOutlineColor";

        /// <summary>
        /// Command id for the ShapeFillColor command.
        /// </summary>
        public const string CommandId_ShapeFillColor = "ShapeFillColor";

        /// <summary>
        /// Command id for the NoShapeOutlineColor command.
        /// </summary>
        public const string CommandId_NoShapeOutlineColor = "NoShapeOutlineColor";

        /// <summary>
        /// Command id for the NoShapeFillColor command.
        /// </summary>
        public const string CommandId_NoShapeFillColor = "NoShapeFillColor";

        /// <summary>
        /// Command id for the ShapeOutlineWeight command.
        /// </summary>
        public const string CommandId_ShapeOutlineWeight = "ShapeOutlineWeight";

        /// <summary>
        /// Command id for the ShapeOutlineStyle command.
        /// </summary>
        public const string CommandId_ShapeOutlineStyle = "ShapeOutlineStyle";

        /// <summary>
        /// Command id for the FormatStyle command.
        /// </summary>
        public const string CommandId_FormatStyle = "FormatStyle";

        /// <summary>
        /// Command id for changing the object format.
        /// </summary>
        public const string CommandId_ChangeObjectFormat = "ChangeObjectFormat";
        #endregion

        #region Query Ids
        /// <summary>
        /// Query id for the CurrentFillColor command.
        /// </summary>
        public const string QueryId_CurrentFillColor = "CurrentFillColor";

        /// <summary>
        /// Query id for the CurrentOutlineColor command.
        /// </summary>
        public const string QueryId_CurrentOutlineColor = "CurrentOutlineColor";

        /// <summary>
        /// Query id for the CurrentNoFillColor command.
        /// </summary>
        public const string QueryId_CurrentNoFillColor = "CurrentNoFillColor";

        /// <summary>
        /// Query id for the CurrentNoOutlineColor command.
        /// </summary>
        public const string QueryId_CurrentNoOutlineColor = "CurrentNoOutlineColor";

        /// <summary>
        /// Query id for the CurrentShapeOutlineWeight command.
        /// </summary>
        public const string QueryId_CurrentShapeOutlineWeight = "CurrentShapeOutlineWeight";

        /// <summary>
        /// Query id for the CurrentShapeOutlineStyle command.
        /// </summary>
        public const string QueryId_CurrentShapeOutlineStyle = "CurrentShapeOutlineStyle";

        /// <summary>
        /// Query id for the CurrentFormatStyleGallery command.
        /// </summary>
        public const string QueryId_CurrentFormatStyleGallery = "CurrentFormatStyleGallery";

        /// <summary>
        /// Query id for the CurrentObjectFormat command.
        /// </summary>
        public const string QueryId_CurrentObjectFormat = "CurrentObjectFormat";

        /// <summary>
        /// Query id for the MoreOutlineOptionsSupported command.
        /// </summary>
        public const string QueryId_MoreOutlineOptionsSupported = "MoreOutlineOptionsSupported";
        #endregion

        #region Status Ids

        /// <summary>
        /// Id for the shape outline changed id.
        /// </summary>
        public const string StatusChanged_ShapeOutline = "ShapeOutlineColorChanged";

        /// <summary>
        /// Id for the shape fill changed id.
        /// </summary>
        public const string StatusChanged_ShapeFill = "ShapeFillColorChanged";

        #endregion
    }
}
