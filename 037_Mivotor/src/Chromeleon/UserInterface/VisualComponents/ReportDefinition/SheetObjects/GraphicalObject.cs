/*
 * Keeps a sheet object's placement (a cell range that may be fractional), its shape type, lock
 * flag, outline and fill, and mirrors each of them into the attached renderer once the renderer
 * holds an object under this object's Id; until then the values live only in fields. Property
 * setters mark the object modified and raise status notifications. Execute turns change commands
 * into those setters and pushes each handled command on the undo stack, while MayExecute and
 * QueryStatus answer the command UI from the same fields. Selection is tracked through the
 * renderer's selection event, so the handler has to move whenever the renderer changes and has to
 * be removed in CleanUp. Subclasses supply the drawing, the metafile and the style gallery, and
 * build the gallery from the protected Insert helpers.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Globalization;

using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;

using SpreadsheetControl = Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
    /// <summary>
    /// The objects of a sheet that lie over the cells (images, shapes, plots, charts): the area they cover,
    /// their outline and fill, their order, lock and selection, kept in the sheet's graphical object renderer.
    /// </summary>
    internal abstract class GraphicalObject : SheetObject, IGraphicalObject
    {
        /// <summary>
        /// The five colours of every gallery built by the Insert helpers below, so each helper adds
        /// five items, in this order.
        /// </summary>
        private static readonly Color[] s_StyleColors = { Color.Black, Color.Blue, Color.Red, Color.Green, Color.Orange };

        private IGraphicalObjectRenderer m_Renderer;
        /// <summary>
        /// Cached area, starting at columns 0 to 4 and rows 0 to 8. Once the renderer holds the
        /// object, the renderer's area wins and the getter refreshes this copy from it.
        /// </summary>
        private GraphicalObjectCellRange m_CellCoordinates = new GraphicalObjectCellRange(0, 0, 4, 8);
        private ShapeType m_ShapeType;
        private bool m_Locked;
        /// <summary>
        /// Set from the renderer's selection event and by Select. It is reset to false whenever the
        /// renderer is swapped, because a selection belongs to one renderer.
        /// </summary>
        private bool m_Selected;
        private LineFormat m_Outline = new LineFormat(Color.Black, LineStyle.Solid, 0.75);
        private FillFormat m_Fill = new FillFormat(Color.White, PatternStyle.Solid, Color.White);

        protected GraphicalObject()
        {
        }

        protected GraphicalObject(string id, ShapeType shapeType)
            : base(id)
        {
            m_ShapeType = shapeType;
            // Images and lines start without a fill (empty colours, no pattern); every other shape
            // keeps the white solid fill of the field initializer.
            if (shapeType == ShapeType.Image || shapeType == ShapeType.Line)
            {
                m_Fill = new FillFormat(Color.Empty, PatternStyle.None, Color.Empty);
            }
        }

        /// <summary>Draws the object's picture into its renderer.</summary>
        /// <param name="renderIfChanged">Only if its content changed.</param>
        /// <param name="renderOnlyIfVisible">Only if the object is visible.</param>
        protected abstract void RenderInternal(bool renderIfChanged, bool renderOnlyIfVisible);

        /// <summary>The outline and fill styles offered for the object.</summary>
        protected abstract IList<FormatStyleGalleryItem> CreateFormatStyleGallery();

        public abstract Metafile CreateMetafile();

        #region IGraphicalObject Members

        /// <summary>The object's size in points (from its renderer; 72 points an inch).</summary>
        public Size SizeInPoints
        {
            get
            {
                // Without a renderer the size is estimated from the cell range: the default 4 by 8
                // range gives 4 × 48 = 192 by 8 × 12.75 = 102 points.
                if (m_Renderer == null)
                {
                    return new Size((int)Math.Round(m_CellCoordinates.Width * 48), (int)Math.Round(m_CellCoordinates.Height * 12.75));
                }
                Size pixels = m_Renderer.GetObjectSize(Id);
                // The renderer's size is scaled by 72/96, treating it as pixels at 96 per inch,
                // and rounded to whole points; 200 by 100 becomes 150 by 75.
                return new Size((int)Math.Round(pixels.Width * 72.0 / 96.0), (int)Math.Round(pixels.Height * 72.0 / 96.0));
            }
        }

        public GraphicalObjectCellRange CellCoordinates
        {
            get
            {
                // Refreshing the cache here keeps it in step with moves and resizes made in the
                // renderer, so later reads (serialization, comparison, Move) see the current area.
                if (m_Renderer != null && HasRendererObject)
                {
                    m_CellCoordinates = m_Renderer.GetObjectArea(Id);
                }
                return m_CellCoordinates;
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                m_CellCoordinates = value;
                // The cache is always updated. Only a placed object also pushes the area to the
                // renderer, is marked modified and is re-rendered; an unplaced one just keeps the
                // value for when it is placed.
                if (m_Renderer != null && HasRendererObject)
                {
                    m_Renderer.SetObjectArea(Id, value);
                    IsModified = true;
                    Render();
                }
            }
        }

        public bool Locked
        {
            get { return m_Locked; }
            set
            {
                // Only a real change marks the object modified and raises the lock notification,
                // so setting the same value twice is silent.
                if (m_Locked != value)
                {
                    m_Locked = value;
                    IsModified = true;
                    NotifyStatusChanged("GraphicalObjectLockChanged");
                }
            }
        }

        public ShapeType ShapeType
        {
            get { return m_ShapeType; }
        }

        public void BringToFront()
        {
            // Without a renderer there is no z-order to change, so nothing happens and the object
            // is not marked modified.
            if (m_Renderer != null)
            {
                m_Renderer.BringToFront(Id);
                IsModified = true;
            }
        }

        public void SendToBack()
        {
            if (m_Renderer != null)
            {
                m_Renderer.SendToBack(Id);
                IsModified = true;
            }
        }

        public LineFormat Outline
        {
            get { return m_Outline; }
            set
            {
                m_Outline = value;
                // The field is replaced and the notification raised even for a null or unchanged
                // value. The renderer only receives a non-null outline, and only when it already
                // holds the object.
                if (m_Renderer != null && value != null && HasRendererObject)
                {
                    m_Renderer.SetObjectOutline(Id, value);
                }
                IsModified = true;
                NotifyStatusChanged(GraphicalObjectCommands.StatusChanged_ShapeOutline);
            }
        }

        public FillFormat Fill
        {
            get { return m_Fill; }
            set
            {
                m_Fill = value;
                // As with Outline, the renderer gets the fill only when it is non-null and the
                // object is placed, while the modified flag and the notification always follow.
                if (m_Renderer != null && value != null && HasRendererObject)
                {
                    m_Renderer.SetObjectFill(Id, value);
                }
                IsModified = true;
                NotifyStatusChanged(GraphicalObjectCommands.StatusChanged_ShapeFill);
            }
        }

        /// <summary>The renderer of the sheet the object lies on; the object keeps its selection from it.</summary>
        public IGraphicalObjectRenderer Renderer
        {
            get { return m_Renderer; }
            set
            {
                // Assigning the same renderer again returns early, so the handler is never
                // subscribed twice.
                if (m_Renderer == value)
                {
                    return;
                }
                if (m_Renderer != null)
                {
                    // The old renderer's handler is detached so that its selection events no
                    // longer touch this object.
                    m_Renderer.ObjectSelectionChanged -= OnObjectSelectionChanged;
                }
                m_Renderer = value;
                m_Selected = false;
                if (m_Renderer != null)
                {
                    m_Renderer.ObjectSelectionChanged += OnObjectSelectionChanged;
                }
            }
        }

        public void Move(double column, double row)
        {
            // Move shifts by an offset from the current area: moving (1, 2)-(5, 10) by (3, 1)
            // calls MoveTo(4, 3) and gives the area (4, 3)-(8, 11).
            GraphicalObjectCellRange area = CellCoordinates;
            MoveTo(area.Left + column, area.Top + row);
        }

        public void MoveTo(double column, double row)
        {
            GraphicalObjectCellRange area = CellCoordinates;
            // A target left of column 0 or above row 0 is dropped rather than clamped, so Move(-2,
            // 0) on an object at column 1 leaves it where it is.
            if (column < 0 || row < 0)
            {
                return;
            }
            // Width and height are kept from the current area, and the CellCoordinates setter does
            // the renderer update and the re-render.
            CellCoordinates = new GraphicalObjectCellRange(column, row, column + area.Width, row + area.Height);
        }

        #endregion

        /// <summary>Whether the renderer holds the object (it is placed on the sheet under its id).</summary>
        private bool HasRendererObject
        {
            // Reads m_Renderer directly, so callers check it for null first. Each call fetches the
            // renderer's whole object list and looks for the Id.
            get { return m_Renderer.GetAllObjects().Contains(Id); }
        }

        private void OnObjectSelectionChanged(object sender, SpreadsheetControl.ObjectSelectionChangedEventArgs e)
        {
            // The flag follows whether this Id is among the objects the renderer now reports as
            // selected, so selecting another object clears it.
            m_Selected = e.SelectedObjects.Contains(Id);
        }

        /// <summary>The size of the metafile the object draws: its size in points, at least one point.</summary>
        protected Size GetSizeForMetafile()
        {
            Size size = SizeInPoints;
            // Each side is raised to at least 1, so a size that rounds to 0 by 3 points becomes 1
            // by 3.
            return new Size(Math.Max(1, size.Width), Math.Max(1, size.Height));
        }

        #region SheetObject

        public override bool Selected
        {
            // A hidden object never reports itself selected, even when the renderer has selected
            // it.
            get { return Visible && m_Selected; }
        }

        public override void Select(SelectionType selectionType)
        {
            // The selection type is not used. Without a renderer the call does nothing and the
            // flag stays as it was.
            if (m_Renderer != null)
            {
                m_Renderer.SelectObject(Id);
                m_Selected = true;
            }
        }

        public sealed override void Render(bool sendLinkingEvents)
        {
            // Both render entries are sealed, so subclasses draw only through RenderInternal,
            // which is always asked to skip invisible objects.
            RenderWithLinkingEvents(false, sendLinkingEvents);
        }

        public sealed override void RenderIfChanged(bool sendLinkingEvents)
        {
            RenderWithLinkingEvents(true, sendLinkingEvents);
        }

        private void RenderWithLinkingEvents(bool renderIfChanged, bool sendLinkingEvents)
        {
            // Without a link source there is no event switch to set, so the object is drawn
            // directly.
            if (LinkSourcePresentationObject == null)
            {
                RenderInternal(renderIfChanged, true);
                return;
            }
            // The link source's SendLinkingEvents is set for this render only; the finally block
            // restores the earlier value even when RenderInternal throws.
            bool oldSendLinkingEvents = LinkSourcePresentationObject.SendLinkingEvents;
            LinkSourcePresentationObject.SendLinkingEvents = sendLinkingEvents;
            try
            {
                RenderInternal(renderIfChanged, true);
            }
            finally
            {
                LinkSourcePresentationObject.SendLinkingEvents = oldSendLinkingEvents;
            }
        }

        #endregion

        #region IChangeCommandTarget

        public override void Execute(IChangeCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            // Each handled command applies its change through the property setters and then
            // reaches the undo stack. An unknown id returns before that, so it is neither applied
            // nor recorded.
            switch (command.CommandId)
            {
                case GraphicalObjectCommands.CommandId_BringToFront:
                    BringToFront();
                    break;
                case GraphicalObjectCommands.CommandId_SendToBack:
                    SendToBack();
                    break;
                case GraphicalObjectCommands.CommandId_ShapeOutlineColor:
                    // Picking a colour while the outline is off switches the outline to solid so
                    // the colour shows; a dashed outline keeps its style. The weight is kept
                    // either way.
                    Outline = new LineFormat(((ChangeCommand<Color>)command).Value, m_Outline.LineStyle == LineStyle.None ? LineStyle.Solid : m_Outline.LineStyle, m_Outline.Weight);
                    break;
                case GraphicalObjectCommands.CommandId_NoShapeOutlineColor:
                    // Turning the outline off keeps its colour and weight, so a later style change
                    // brings the old colour back.
                    Outline = new LineFormat(m_Outline.Color, LineStyle.None, m_Outline.Weight);
                    break;
                case GraphicalObjectCommands.CommandId_ShapeOutlineStyle:
                    Outline = new LineFormat(m_Outline.Color, ((ChangeCommand<LineStyle>)command).Value, m_Outline.Weight);
                    break;
                case GraphicalObjectCommands.CommandId_ShapeOutlineWeight:
                    Outline = new LineFormat(m_Outline.Color, m_Outline.LineStyle, ((ChangeCommand<double>)command).Value);
                    break;
                case GraphicalObjectCommands.CommandId_ShapeFillColor:
                    // The chosen colour becomes both the fore and the back colour of a solid fill.
                    Color fillColor = ((ChangeCommand<Color>)command).Value;
                    Fill = new FillFormat(fillColor, PatternStyle.Solid, fillColor);
                    break;
                case GraphicalObjectCommands.CommandId_NoShapeFillColor:
                    Fill = new FillFormat(Color.Empty, PatternStyle.None, Color.Empty);
                    break;
                case GraphicalObjectCommands.CommandId_FormatStyle:
                    FormatStyleCommandValue style = ((ChangeCommand<FormatStyleCommandValue>)command).Value;
                    // A style may carry only one part. A null part leaves that format alone, and
                    // lines never take a fill.
                    if (style.LineFormat != null)
                    {
                        Outline = style.LineFormat;
                    }
                    if (style.FillFormat != null && ShapeType != ShapeType.Line)
                    {
                        Fill = style.FillFormat;
                    }
                    break;
                case GraphicalObjectCommands.CommandId_ChangeObjectFormat:
                    SpreadsheetControl.SavedGraphicalObjectFormats formats = ((ChangeCommand<SpreadsheetControl.SavedGraphicalObjectFormats>)command).Value;
                    FillFormat savedFill;
                    LineFormat savedOutline;
                    // Formats are looked up by this object's Id, as QueryId_CurrentObjectFormat
                    // stores them. An Id missing from a dictionary leaves that format as it is.
                    if (formats.Fills.TryGetValue(Id, out savedFill))
                    {
                        Fill = savedFill;
                    }
                    if (formats.Outlines.TryGetValue(Id, out savedOutline))
                    {
                        Outline = savedOutline;
                    }
                    break;
                default:
                    return;
            }
            // Reached only by handled ids, after the change has been applied.
            AddCommandToUndoStack(command);
        }

        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            switch (command.CommandId)
            {
                case GraphicalObjectCommands.CommandId_BringToFront:
                case GraphicalObjectCommands.CommandId_SendToBack:
                case GraphicalObjectCommands.CommandId_ShapeOutlineColor:
                case GraphicalObjectCommands.CommandId_NoShapeOutlineColor:
                case GraphicalObjectCommands.CommandId_ShapeOutlineStyle:
                case GraphicalObjectCommands.CommandId_ShapeOutlineWeight:
                case GraphicalObjectCommands.CommandId_FormatStyle:
                case GraphicalObjectCommands.CommandId_ChangeObjectFormat:
                    // Outline, order and style commands are shown disabled when there is no
                    // renderer or when the object is locked on a protected sheet.
                    return m_Renderer != null && !IsProtected ? MayExecuteResult.OK : MayExecuteResult.ShowDisabled;
                case GraphicalObjectCommands.CommandId_ShapeFillColor:
                case GraphicalObjectCommands.CommandId_NoShapeFillColor:
                    // Fill commands are hidden for lines, in line with Execute's FormatStyle case,
                    // which never fills a line.
                    if (ShapeType == ShapeType.Line)
                    {
                        return MayExecuteResult.Hide;
                    }
                    return m_Renderer != null && !IsProtected ? MayExecuteResult.OK : MayExecuteResult.ShowDisabled;
            }
            // Ids this object does not handle are hidden.
            return MayExecuteResult.Hide;
        }

        public override object QueryStatus(string statusId, object parameter)
        {
            switch (statusId)
            {
                case GraphicalObjectCommands.QueryId_CurrentFillColor:
                    // The fill colour reported is the fore colour; the back colour is not
                    // reported.
                    return m_Fill.ForeColor;
                case GraphicalObjectCommands.QueryId_CurrentOutlineColor:
                    return m_Outline.Color;
                case GraphicalObjectCommands.QueryId_CurrentNoFillColor:
                    return m_Fill.PatternStyle == PatternStyle.None;
                case GraphicalObjectCommands.QueryId_CurrentNoOutlineColor:
                    return m_Outline.LineStyle == LineStyle.None;
                case GraphicalObjectCommands.QueryId_CurrentShapeOutlineWeight:
                    return m_Outline.Weight;
                case GraphicalObjectCommands.QueryId_CurrentShapeOutlineStyle:
                    return m_Outline.LineStyle;
                case GraphicalObjectCommands.QueryId_CurrentFormatStyleGallery:
                    // The gallery is built anew on each query, with new bitmaps for its pictures.
                    return CreateFormatStyleGallery();
                case GraphicalObjectCommands.QueryId_CurrentObjectFormat:
                    // A single-entry snapshot keyed by Id, in the shape the ChangeObjectFormat
                    // command reads back, so the current formats can be reapplied later.
                    return new SpreadsheetControl.SavedGraphicalObjectFormats(
                        new Dictionary<string, FillFormat> { { Id, m_Fill } },
                        new Dictionary<string, LineFormat> { { Id, m_Outline } });
                case GraphicalObjectCommands.QueryId_MoreOutlineOptionsSupported:
                    return true;
            }
            // Unknown status ids give null.
            return null;
        }

        /// <summary>Whether the sheet protects its graphical objects and this one is locked.</summary>
        private bool IsProtected
        {
            // Both conditions are needed: a locked object on an unprotected sheet, or an unlocked
            // one on a protected sheet, keeps its commands enabled.
            get { return Locked && Parent != null && Parent.Protected; }
        }

        #endregion

        #region Format styles

        /// <summary>Outlines of the style colours, no fill.</summary>
        protected void InsertFormatStylesOutlineNoFill(IList<FormatStyleGalleryItem> gallery)
        {
            foreach (Color color in s_StyleColors)
            {
                AddStyle(gallery, new LineFormat(color, LineStyle.Solid, 0.75), new FillFormat(Color.Empty, PatternStyle.None, Color.Empty));
            }
        }

        /// <summary>Outlines of the style colours, white fill.</summary>
        protected void InsertFormatStylesOutlineFillWhite(IList<FormatStyleGalleryItem> gallery)
        {
            foreach (Color color in s_StyleColors)
            {
                AddStyle(gallery, new LineFormat(color, LineStyle.Solid, 0.75), new FillFormat(Color.White, PatternStyle.Solid, Color.White));
            }
        }

        /// <summary>Outlines of the style colours, filled with a light shade of the colour.</summary>
        protected void InsertFormatStylesOutlineColorFill(IList<FormatStyleGalleryItem> gallery)
        {
            foreach (Color color in s_StyleColors)
            {
                // Each channel moves three quarters of the way to 255, with integer division: blue
                // (0, 0, 255) gives (191, 191, 255), and orange (255, 165, 0) gives (255, 232,
                // 191).
                Color light = Color.FromArgb(color.R + (255 - color.R) * 3 / 4, color.G + (255 - color.G) * 3 / 4, color.B + (255 - color.B) * 3 / 4);
                AddStyle(gallery, new LineFormat(color, LineStyle.Solid, 0.75), new FillFormat(light, PatternStyle.Solid, light));
            }
        }

        private static void AddStyle(IList<FormatStyleGalleryItem> gallery, LineFormat outline, FillFormat fill)
        {
            gallery.Add(new FormatStyleGalleryItem(outline, fill, DrawStyle(outline, fill)));
        }

        /// <summary>A small picture of the style: a rectangle with the outline and fill.</summary>
        private static Image DrawStyle(LineFormat outline, FillFormat fill)
        {
            // The bitmap is handed to the gallery item and is not disposed here; only the Graphics
            // is.
            var bitmap = new Bitmap(32, 24);
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                graphics.Clear(Color.Transparent);
                // A 25 by 17 rectangle inset by 3 pixels, so the 2-pixel pen drawn around it stays
                // inside the 32 by 24 bitmap.
                var rectangle = new Rectangle(3, 3, 25, 17);
                // Only the fore colour is painted, so any pattern other than None draws as a plain
                // solid fill.
                if (fill.PatternStyle != PatternStyle.None)
                {
                    using (var brush = new SolidBrush(fill.ForeColor))
                    {
                        graphics.FillRectangle(brush, rectangle);
                    }
                }
                if (outline.LineStyle != LineStyle.None)
                {
                    using (var pen = new Pen(outline.Color, 2))
                    {
                        graphics.DrawRectangle(pen, rectangle);
                    }
                }
            }
            return bitmap;
        }

        #endregion

        #region Comparison

        /// <summary>Two graphical objects are alike when their sheet objects are and they cover the same area.</summary>
        public static bool CompareGraphicalObject(IGraphicalObject objectA, IGraphicalObject objectB)
        {
            if (objectA == null)
            {
                throw new ArgumentNullException("objectA");
            }
            if (objectB == null)
            {
                throw new ArgumentNullException("objectB");
            }
            // Sheet-object equality is checked first. The area then has to match exactly, as
            // doubles, on all four edges.
            if (!CompareSheetObject(objectA, objectB))
            {
                return false;
            }
            // Reading CellCoordinates may refresh each object's cache from its renderer, so the
            // comparison sees the current placement.
            GraphicalObjectCellRange a = objectA.CellCoordinates;
            GraphicalObjectCellRange b = objectB.CellCoordinates;
            return a.Left == b.Left && a.Top == b.Top && a.Right == b.Right && a.Bottom == b.Bottom;
        }

        #endregion

        #region Serialization

        public override void ReadFrom(ICmSerializationSource source)
        {
            base.ReadFrom(source);
            double left, top, right, bottom;
            // Each group is applied only when all of its values are read. Reading stops at the
            // first missing value, and a partial group leaves the previous value: with Left, Top
            // and Right present but no Bottom, the area stays as it was.
            if (source.ReadDouble("Left", out left, false) && source.ReadDouble("Top", out top, false) &&
                source.ReadDouble("Right", out right, false) && source.ReadDouble("Bottom", out bottom, false))
            {
                m_CellCoordinates = new GraphicalObjectCellRange(left, top, right, bottom);
            }
            int shapeType;
            if (source.ReadInteger("ShapeType", out shapeType, false))
            {
                m_ShapeType = (ShapeType)shapeType;
            }
            source.ReadBoolean("Locked", out m_Locked, false);
            int lineColor, lineStyle, fillStyle, fillFore, fillBack;
            double weight;
            if (source.ReadInteger("OutlineColor", out lineColor, false) && source.ReadInteger("OutlineStyle", out lineStyle, false) &&
                source.ReadDouble("OutlineWeight", out weight, false))
            {
                // Colours are rebuilt from the ARGB integers that WriteTo writes.
                m_Outline = new LineFormat(Color.FromArgb(lineColor), (LineStyle)lineStyle, weight);
            }
            if (source.ReadInteger("FillStyle", out fillStyle, false) && source.ReadInteger("FillForeColor", out fillFore, false) &&
                source.ReadInteger("FillBackColor", out fillBack, false))
            {
                m_Fill = new FillFormat(Color.FromArgb(fillFore), (PatternStyle)fillStyle, Color.FromArgb(fillBack));
            }
        }

        public override void WriteTo(ICmSerializationTarget target)
        {
            base.WriteTo(target);
            // The area is taken through CellCoordinates, so a placed object writes the renderer's
            // current area rather than an older cache.
            GraphicalObjectCellRange area = CellCoordinates;
            target.WriteDouble("Left", area.Left);
            target.WriteDouble("Top", area.Top);
            target.WriteDouble("Right", area.Right);
            target.WriteDouble("Bottom", area.Bottom);
            target.WriteInteger("ShapeType", (int)m_ShapeType);
            target.WriteBoolean("Locked", m_Locked);
            // Colours go out as ARGB integers. An empty colour writes 0 and reads back as
            // transparent black, which is not Color.Empty.
            target.WriteInteger("OutlineColor", m_Outline.Color.ToArgb());
            target.WriteInteger("OutlineStyle", (int)m_Outline.LineStyle);
            target.WriteDouble("OutlineWeight", m_Outline.Weight);
            target.WriteInteger("FillStyle", (int)m_Fill.PatternStyle);
            target.WriteInteger("FillForeColor", m_Fill.ForeColor.ToArgb());
            target.WriteInteger("FillBackColor", m_Fill.BackColor.ToArgb());
        }

        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            // The formatted output lists only the position, with up to two decimals in the current
            // culture: (1, 2.5)-(5, 10.25) gives "1, 2.5 - 5, 10.25" where the decimal mark is a
            // point.
            GraphicalObjectCellRange area = CellCoordinates;
            target.WriteProperty(Resources.GraphicalObject_Position_DisplayName,
                string.Format(CultureInfo.CurrentCulture, "{0:0.##}, {1:0.##} - {2:0.##}, {3:0.##}", area.Left, area.Top, area.Right, area.Bottom));
        }

        #endregion

        protected override void CleanUp()
        {
            // Detaching the handler keeps the renderer's selection events from reaching an object
            // that is being cleaned up.
            if (m_Renderer != null)
            {
                m_Renderer.ObjectSelectionChanged -= OnObjectSelectionChanged;
            }
            base.CleanUp();
        }
    }
}
