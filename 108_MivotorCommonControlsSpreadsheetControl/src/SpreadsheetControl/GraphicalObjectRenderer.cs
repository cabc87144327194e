/*
 * Exposes the graphical objects of one sheet, stored in the engine's Objects list, through
 * identifier-based calls. The list order is the stacking order: BringToFront moves an object to
 * the end and SendToBack moves it to the start. Markers and the selection live only in this class,
 * keyed by identifier. Every lookup goes through Find, which throws for an unknown identifier, and
 * each visible change invalidates the owner so it repaints.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using FormulaOneLib;

namespace Mivotor.Common.Controls.SpreadsheetControl
{
    /// <summary>The graphical objects of a <see cref="Sheet"/>, kept in the engine's sheet.</summary>
    internal sealed class GraphicalObjectRenderer : IGraphicalObjectRenderer
    {
        private readonly Sheet m_Sheet;
        private readonly Dictionary<string, Color> m_Markers = new Dictionary<string, Color>();

        public GraphicalObjectRenderer(Sheet sheet)
        {
            m_Sheet = sheet;
        }

        public ISheet Sheet
        {
            get { return m_Sheet; }
        }

        /// <summary>
        /// Throws ArgumentException naming the id when no object matches, so public methods fail
        /// before changing anything.
        /// </summary>
        private F1Object Find(string id)
        {
            F1Object obj = m_Sheet.Engine.Objects.FirstOrDefault(o => o.Id == id);
            if (obj == null)
                throw new ArgumentException(string.Format("The sheet has no graphical object '{0}'.", id), "id");
            return obj;
        }

        /// <summary>Places an empty picture over the area; returns its identifier.</summary>
        public string CreatePicture(GraphicalObjectCellRange area)
        {
            // The object starts without a picture; UpdatePicture supplies one later.
            var obj = new F1Object
            {
                Kind = F1ObjectKind.Picture,
                Left = area.Left,
                Top = area.Top,
                Right = area.Right,
                Bottom = area.Bottom,
            };
            m_Sheet.Engine.Objects.Add(obj);
            m_Sheet.Owner.Invalidate();
            return obj.Id;
        }

        public void UpdatePicture(string id, Image picture, int width, int height)
        {
            F1Object obj = Find(id);
            // Copies the image scaled to the given size, each side at least 1 pixel since a bitmap
            // cannot be empty; for example, width 0 and height 40 give a 1×40 bitmap. A null image
            // clears the picture.
            obj.Picture = picture == null ? null : new Bitmap(picture, Math.Max(1, width), Math.Max(1, height));
            m_Sheet.Owner.Invalidate();
        }

        public void UpdatePicture(string id, Image picture)
        {
            // Uses the object's current on-screen size so the picture fills its area.
            Size size = GetObjectSize(id);
            UpdatePicture(id, picture, size.Width, size.Height);
        }

        public GraphicalObjectCellRange GetObjectArea(string id)
        {
            F1Object obj = Find(id);
            return new GraphicalObjectCellRange(obj.Left, obj.Top, obj.Right, obj.Bottom);
        }

        public void SetObjectArea(string id, GraphicalObjectCellRange area)
        {
            F1Object obj = Find(id);
            obj.Left = area.Left;
            obj.Top = area.Top;
            obj.Right = area.Right;
            obj.Bottom = area.Bottom;
            m_Sheet.Owner.Invalidate();
        }

        public void BringToFront(string id)
        {
            F1Object obj = Find(id);
            // Removing and then adding at the end moves the object to the top of the stacking
            // order without duplicating it.
            m_Sheet.Engine.Objects.Remove(obj);
            m_Sheet.Engine.Objects.Add(obj);
            m_Sheet.Owner.Invalidate();
        }

        public void SendToBack(string id)
        {
            F1Object obj = Find(id);
            m_Sheet.Engine.Objects.Remove(obj);
            m_Sheet.Engine.Objects.Insert(0, obj);
            m_Sheet.Owner.Invalidate();
        }

        /// <summary>The object's size in pixels of the screen.</summary>
        public Size GetObjectSize(string id)
        {
            F1Object obj = Find(id);
            // Passes zero offsets and a scale of 96/72. Width and height are then rounded with
            // Math.Round's to-even rule, so 10.5 gives 10 and 11.5 gives 12.
            RectangleF bounds = F1Painter.ObjectBounds(m_Sheet.Engine, obj, 0, 0, 0, 0, 96f / 72f);
            return new Size((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
        }

        public void SetObjectName(string name, string id)
        {
            Find(id).Name = name ?? string.Empty;
        }

        public void SetObjectFill(string id, FillFormat fill)
        {
            F1Object obj = Find(id);
            // Every pattern style other than None maps to 1, so only whether a fill exists is
            // kept, not which pattern.
            obj.FillPattern = fill.PatternStyle == PatternStyle.None ? 0 : 1;
            obj.FillForeColor = fill.ForeColor;
            obj.FillBackColor = fill.BackColor;
            m_Sheet.Owner.Invalidate();
        }

        public void SetObjectOutline(string id, LineFormat outline)
        {
            F1Object obj = Find(id);
            obj.LineStyle = outline.LineStyle == LineStyle.None ? 0 : 1;
            obj.LineColor = outline.Color;
            obj.LineWeight = outline.Weight;
            m_Sheet.Owner.Invalidate();
        }

        public void SetMarkers(string id, MarkerType markerType, Color color)
        {
            // Only the colour is stored; all marker types other than None are treated alike.
            if (markerType == MarkerType.None)
                m_Markers.Remove(id);
            else
                m_Markers[id] = color;
            m_Sheet.Owner.Invalidate();
        }

        public string AddShape(ShapeType shapeType, GraphicalObjectCellRange area)
        {
            // Images go through CreatePicture; lines become line objects, and every other shape
            // type becomes a rectangle.
            if (shapeType == ShapeType.Image)
                return CreatePicture(area);
            var obj = new F1Object
            {
                Kind = shapeType == ShapeType.Line ? F1ObjectKind.Line : F1ObjectKind.Rectangle,
                Left = area.Left,
                Top = area.Top,
                Right = area.Right,
                Bottom = area.Bottom,
            };
            m_Sheet.Engine.Objects.Add(obj);
            m_Sheet.Owner.Invalidate();
            return obj.Id;
        }

        public string RegisterObjectAfterPasteOperation(string id)
        {
            F1Object obj = Find(id);
            // Gives the pasted object a fresh 32-digit hexadecimal identifier. Callers must use
            // the returned value, since the old one no longer resolves.
            obj.Id = Guid.NewGuid().ToString("N");
            return obj.Id;
        }

        public void SelectObject(string id)
        {
            // Called only for its check, so an unknown id throws before the selection is cleared.
            Find(id);
            m_Selected.Clear();
            m_Selected.Add(id);
            // Handlers get a copy, so they cannot change m_Selected through the event.
            OnSelected(m_Selected.ToList());
            m_Sheet.Owner.Invalidate();
        }

        private readonly List<string> m_Selected = new List<string>();

        /// <summary>The selected objects (for the object format dialog).</summary>
        internal IList<string> Selected
        {
            // Skips identifiers whose objects are no longer in the engine's list.
            get { return m_Selected.Where(id => m_Sheet.Engine.Objects.Any(o => o.Id == id)).ToList(); }
        }

        public IList<string> GetAllObjects()
        {
            return m_Sheet.Engine.Objects.Select(o => o.Id).ToList();
        }

        public void RemoveObject(string id, bool raiseEvent)
        {
            F1Object obj = Find(id);
            m_Sheet.Engine.Objects.Remove(obj);
            m_Selected.Remove(id);
            // Both branches drop the marker, because OnRemoved removes it before raising
            // ObjectRemoved.
            if (raiseEvent)
                OnRemoved(new List<string> { id });
            else
                m_Markers.Remove(id);
            m_Sheet.Owner.Invalidate();
        }

        internal void OnRemoved(IList<string> ids)
        {
            foreach (string id in ids)
                m_Markers.Remove(id);
            // Reads the handler into a local first, so an unsubscribe between the null check and
            // the call cannot lead to a null call.
            EventHandler<ObjectRemovedEventArgs> handler = ObjectRemoved;
            if (handler != null)
                handler(this, new ObjectRemovedEventArgs(ids));
        }

        internal void OnDoubleClicked(string id)
        {
            EventHandler<ObjectClickEventArgs> handler = ObjectDoubleClicked;
            if (handler != null)
                handler(this, new ObjectClickEventArgs(id));
        }

        internal void OnSelected(IList<string> ids)
        {
            EventHandler<ObjectSelectionChangedEventArgs> handler = ObjectSelectionChanged;
            if (handler != null)
                handler(this, new ObjectSelectionChangedEventArgs(ids));
        }

        public event EventHandler<ObjectSelectionChangedEventArgs> ObjectSelectionChanged;

        public event EventHandler<ObjectRemovedEventArgs> ObjectRemoved;

        public event EventHandler<ObjectResizedEventArgs> ObjectMouseUp;

        public event EventHandler<ObjectClickEventArgs> ObjectDoubleClicked;
    }
}
