using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;

using CDF = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using CRD = Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties.Resources;

using SpreadsheetControl = Mivotor.Common.Controls.SpreadsheetControl;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
    /// <summary>
    /// Represent all objects in a spreadsheet that are associated with a <see cref="CellRange"/>.
    /// </summary>
    [CmDataContract(KnownTypes = "GetKnownTypes")]
    internal abstract class CellObject : SheetObject, ICellObject
    {
        /// <summary>
        /// The range of this cell object.
        /// </summary>
        [CmDataMember(MemberName = "Range")]
        private CellRange m_Range;

        /// <summary>
        /// The list of types of all serializable types in this namespace
        /// </summary>
        private static List<Type> s_KnownTypeList;

        /// <summary>
        /// Render the visual representation of the cell object.
        /// </summary>
        /// <param name="renderIfChanged">If set to true, render only if contents are changed.</param>
        protected abstract void RenderInternal(bool renderIfChanged);

        /// <summary>
        /// Gets the data presentation environment.
        /// </summary>
        /// <value>The data presentation environment.</value>
        public abstract CDF.IDataPresentationEnvironment Environment { get; }

        /// <summary>
        /// Gets or sets the cell range renderer.
        /// </summary>
        /// <value>The cell range renderer.</value>
        public abstract ICellRangeRenderer Renderer { get; set; }

        /// <summary>
        /// Creates a new object that is a copy of the current instance.
        /// </summary>
        /// <returns>A new object that is a copy of this instance.</returns>
        public abstract object Clone();

        #region Constructor

        /// <summary>
        /// Default constructor to create serializable object.
        /// </summary>
        protected CellObject()
        {
            // Do nothing.
        }

        /// <summary>
        /// Constructs and returns a new instance of a CellObject with default properties.
        /// </summary>
        /// <param name="id">The id.</param>
        protected CellObject(string id)
            : base(id)
        {
            // Do nothing.
        }

        /// <summary>
        /// Constructs and returns a new instance of a CellObject with the same properties as the given CellObject.
        /// </summary>
        /// <param name="cellObject">The cell object to be copied.</param>
        protected CellObject(ICellObject cellObject)
            : base(cellObject)
        {
            // The range is copied so that moving the copy does not move the source; the renderer
            // reference is shared with the source.
            m_Range = new CellRange(cellObject.Range);
            Renderer = cellObject.Renderer;
        }

        #endregion Constructor

        /// <summary>
        /// Gets a value indicating whether it should show formulas or values in the spreadsheet.
        /// </summary>
        /// <returns>Returns true if displaying formulas, false if displaying values.</returns>
        protected bool ShowFormulas
        {
            get
            {
                // Formulas are shown only when both parent levels exist and the top one asks for
                // them; otherwise values are shown.
                if (Parent != null && Parent.Parent != null && Parent.Parent.ShowFormulas)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether it should show workbook markers in the spreadsheet.
        /// </summary>
        /// <returns>Returns true if marking workbook objects in the spreadsheet.</returns>
        protected bool ShowMarkers
        {
            get
            {
                if (Parent != null)
                {
                    ReportDefinition reportDefinition = Parent.Parent as ReportDefinition;
                    if(reportDefinition != null)
                    {
                        return reportDefinition.ShowSheetObjectMarkers;
                    }
                }
                // With no report definition above the parent, markers are shown by default.
                return true;
            }
        }

        #region Protected methods

        /// <summary>
        /// Gets a value indicating whether the cell object is selected.
        /// </summary>
        public sealed override bool Selected
        {
            get
            {
                // A hidden object never counts as selected, even if the selection covers its
                // cells.
                if (!Visible)
                {
                    return false;
                }

                CellRange selection = Parent.Renderer.CellRenderer.Selection;

                // Any overlap with the selection counts, not full containment.
                if ((selection != null) && this.IntersectsWithRange(selection))
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Selects this cell object.
        /// </summary>
        /// <param name="selectionType">Replace or extend selection.</param>
        public override void Select(SelectionType selectionType)
        {
            CellRange oldSelection = Parent.Renderer.CellRenderer.Selection;
            IList<CellRange> newRanges = new List<CellRange>();
            // Extending rebuilds the old selection from its sub-ranges so a multi-part selection
            // stays split into its parts.
            if (selectionType == SelectionType.ExtendSelection)
            {
                if (oldSelection != null)
                {
                    if (oldSelection.NumberOfSubRanges > 0)
                    {
                        foreach (var range in oldSelection.SubRanges)
                        {
                            newRanges.Add(range);
                        }
                    }
                    else
                    {
                        newRanges.Add(oldSelection);
                    }
                }
                newRanges.Add(Range);
            }
            else
            {
                // Replacing selects exactly this object's range and drops the previous selection.
                newRanges.Add(Range);
            }

            // Now create a new selection range from the ranges
            Parent.Renderer.CellRenderer.Selection = new CellRange(newRanges);
        }

        /// <summary>
        /// Indicates whether one or all cell objects in a selection are chosen for processing.
        /// </summary>
        public override bool ShowGroupMarkers
        {
            get
            {
                return base.ShowGroupMarkers;
            }
            set
            {
                // Markers are redrawn only on a real change, so setting the same value twice does
                // no rendering work.
                if(ShowGroupMarkers != value)
                {
                    base.ShowGroupMarkers = value;
                    // The flag is still stored when markers are hidden or no renderer exists; it
                    // is applied when the range is next set.
                    if (this.ShowMarkers && Renderer != null)
                    {
                        if (value)
                        {
                            Renderer.SetMarkers(Range, SpreadsheetControl.MarkerType.AllGroupMarkers, SheetObject.GroupMarkerColor);
                        }
                        else
                        {
                            Renderer.SetMarkers(Range, SpreadsheetControl.MarkerType.All, SheetObject.ObjectMarkerColor);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Render the visual representation of the sheet object. In addition, update all possible links.
        /// </summary>
        /// <param name="sendLinkingEvents">Indicates whether to send linking events to all connected sheet objects.</param>
        public sealed override void Render(bool sendLinkingEvents)
        {
            this.RenderInternal(false, sendLinkingEvents);
        }

        /// <summary>
        /// Renders the visual representation of the sheet object, if it is changed. In addition, update all possible links.
        /// </summary>
        /// <param name="sendLinkingEvents">Indicates whether to send linking events to all connected sheet objects.</param>
        public sealed override void RenderIfChanged(bool sendLinkingEvents)
        {
            this.RenderInternal(true, sendLinkingEvents);
        }

        /// <summary>
        /// Renders the visual representation of the spreadsheet object.
        /// </summary>
        /// <param name="renderIfChanged">If set to true, render only if contents are changed.</param>
        /// <param name="sendLinkingEvents">Indicates whether to send linking events to all connected sheet objects.</param>
        private void RenderInternal(bool renderIfChanged, bool sendLinkingEvents)
        {
            // Without a link source there is no flag to switch, so the render runs directly.
            if (this.LinkSourcePresentationObject == null)
            {
                this.RenderInternal(renderIfChanged);
            }
            else
            {
                // The link source's flag is switched only for the duration of this render and
                // restored in finally, so an exception while rendering cannot leave linking events
                // switched on or off for later callers.
                bool oldSendLinkingEvents = this.LinkSourcePresentationObject.SendLinkingEvents;

                this.LinkSourcePresentationObject.SendLinkingEvents = sendLinkingEvents;
                try
                {
                    this.RenderInternal(renderIfChanged);
                }
                finally
                {
                    this.LinkSourcePresentationObject.SendLinkingEvents = oldSendLinkingEvents;
                }
            }
        }

        #endregion Protected methods

        #region Public methods

        /// <summary>
        /// Create a snapshot of the current state of the range of the CellObject. This is done
        /// to prevent Adorners for being set when they are created despite that they are not 
        /// displayed in the spreadsheet.
        /// </summary>
        /// <param name="renderer">The CellRange to create</param>
        protected void CreateRange(ICellRangeRenderer renderer)
        {
            // With a null renderer the previous range is kept unchanged.
            if (renderer != null)
            {
                // A new range is built from the four bounds so the stored snapshot does not follow
                // later changes to the renderer's range.
                m_Range = new CellRange(
                    renderer.Range.Left,
                    renderer.Range.Top,
                    renderer.Range.Right,
                    renderer.Range.Bottom);
            }
        }

        /// <summary>
        /// Gets or sets the CellRange for this instance. 
        /// </summary>
        public virtual CellRange Range
        {
            get
            {
                // While a renderer is attached it owns the range and the stored field is only a
                // fallback, so the two can differ until the setter or CreateRange runs.
                if (this.Renderer != null)
                {
                    return this.Renderer.Range;
                }

                return m_Range;
            }
            internal set
            {
                if (this.Renderer != null)
                {
                    // Markers are cleared on the old range before the renderer moves, otherwise
                    // they would stay behind on cells the object no longer covers.
                    this.Renderer.SetMarkers(Range, SpreadsheetControl.MarkerType.None, Color.Empty);
                    this.Renderer.Range = value;

                    // Markers are redrawn on the new range in the same style the ShowGroupMarkers
                    // setter uses, so a move keeps group or object marking as it was.
                    if (this.ShowMarkers)
                    {
                        if (this.ShowGroupMarkers)
                        {
                            Renderer.SetMarkers(Range, SpreadsheetControl.MarkerType.AllGroupMarkers, SheetObject.GroupMarkerColor);
                        }
                        else
                        {
                            Renderer.SetMarkers(Range, SpreadsheetControl.MarkerType.All, SheetObject.ObjectMarkerColor);
                        }
                    }
                }
                // The field is updated even with a renderer attached, so the stored range survives
                // if the renderer is later removed.
                m_Range = value;
            }
        }

        /// <summary>
        /// Returns a value indicating whether any object of this instance intersects with the given
        /// range.
        /// </summary>
        /// <param name="range">The <see cref="T:Mivotor.Common.Controls.CellRange"/> to compare.</param>
        /// <returns>Returns true if this instance intersects with the given range.</returns>
        public bool IntersectsWithRange(CellRange range)
        {
            if (this.Range.Intersect(range) != null)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns a value indicating whether all objects of this instance intersect with the given
        /// range.
        /// </summary>
        /// <param name="range">The <see cref="T:Mivotor.Common.Controls.CellRange"/> to compare.</param>
        /// <returns>Returns true if this instance intersects with the specified range.</returns>
        public bool IsIncludedByRange(CellRange range)
        {
            CellRange intersectionRange = this.Range.Intersect(range);

            if (intersectionRange == null)
            {
                return false;
            }

            // Inclusion means the overlap is the whole object range, e.g. an object on A1:B2 is
            // included by A1:C3 but not by B1:C3.
            if (intersectionRange.Equals(this.Range))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Move the spreadsheet object by a relative column and row. 
        /// </summary>
        /// <param name="column">The relative column position</param>
        /// <param name="row">The relative row position</param>
        public void Move(int column, int row)
        {
            // Relative offsets are turned into an absolute target, e.g. an object at column 3
            // moved by -1 is sent to column 2.
            int left = this.Range.Left + column;
            int top = this.Range.Top + row;

            this.MoveTo(left, top);
        }

        /// <summary>
        /// Move the spreadsheet object to an absolute column and row.
        /// </summary>
        /// <param name="column">The absolute column position</param>
        /// <param name="row">The absolute row position</param>
        public void MoveTo(int column, int row)
        {
            int left = column;
            int top = row;
            // Width and height are kept, e.g. left 5 with width 3 gives right 7.
            int right = left + this.Range.Width - 1;
            int bottom = top + this.Range.Height - 1;

            bool withinLimits = false;
            if (this.Parent != null)
            {
                // The whole moved range must stay within the renderer's minimum and maximum; an
                // out-of-bounds target is ignored silently rather than clamped.
                if (left >= this.Parent.Renderer.CellRenderer.MinimumColumn && top >= this.Parent.Renderer.CellRenderer.MinimumRow && right <= this.Parent.Renderer.CellRenderer.MaximumColumn && bottom <= this.Parent.Renderer.CellRenderer.MaximumRow)
                {
                    withinLimits = true;
                }
            }
            else {
                withinLimits = true; // Since parent can be null, we should not assume we are outside limits.
            }
            if (withinLimits)
            {
                CellRange newRange = new CellRange(left, top, right, bottom);

                // Setting an equal range is skipped so markers are not cleared and redrawn for
                // nothing.
                if (!this.Range.Equals(newRange))
                {
                    this.Range = new CellRange(left, top, right, bottom);
                }
            }
        }

        /// <summary>
        /// Try to move the spreadsheet object to an absolute column and row and return whether it worked or not.
        /// </summary>
        /// <param name="column">The absolute column position</param>
        /// <param name="row">The absolute row position</param>
        /// <param name="cellObjects">The list of cell objects.</param>
        /// <returns>Returns true if the move is successful.</returns>
        public virtual bool TryMove(int column, int row, IList<ICellObject> cellObjects)
        {
            // Unlike MoveTo, the column and row here are offsets from the current position, and
            // nothing is moved; only feasibility is reported.
            if (cellObjects == null)
            {
                throw new ArgumentNullException("cellObjects");
            }
            int left = this.Range.Left + column;
            int top = this.Range.Top + row;
            int right = left + this.Range.Width - 1;
            int bottom = top + this.Range.Height - 1;

            // test wether is new position is inside or outside visible spread
            if (left < this.Parent.Renderer.CellRenderer.MinimumColumn
                || top < this.Parent.Renderer.CellRenderer.MinimumRow
                || right > this.Parent.Renderer.CellRenderer.MaximumColumn
                || bottom > this.Parent.Renderer.CellRenderer.MaximumRow)
            {
                return false;
            }

            // test wether there is overlapping with existing cell objects
            CellRange newRange = new CellRange(left, top, right, bottom);

            // The object itself is skipped so its current cells do not block a move that overlaps
            // its old position.
            foreach (ICellObject cellObject in cellObjects)
                if ((cellObject != this) && cellObject.IntersectsWithRange(newRange))
                    return false;

            return true;
        }

        #endregion Public methods

        #region Static methods

        /// <summary>
        /// Compares the cell objects.
        /// </summary>
        /// <param name="cellObjectA">The cell object A.</param>
        /// <param name="cellObjectB">The cell object B.</param>
        /// <returns>Returns true if the CellObjects are equal.</returns>
        public static bool CompareCellObject(ICellObject cellObjectA, ICellObject cellObjectB)
        {
            if (cellObjectA == null)
            {
                throw new ArgumentNullException("cellObjectA");
            }
            if (cellObjectB == null)
            {
                throw new ArgumentNullException("cellObjectB");
            }

            // Objects are equal only when the sheet-object comparison passes and the ranges match.
            if (CompareSheetObject(cellObjectA, cellObjectB))
            {
                if (cellObjectA.Range.Equals(cellObjectB.Range))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion Static methods

        #region Serialization Support

        /// <summary>
        /// Gets known types.
        /// </summary>
        /// <returns> list of known types. </returns>
        private static IEnumerable<Type> GetKnownTypes()
        {
            // The list is built lazily once and then shared by all serializations.
            if (s_KnownTypeList == null)
            {
                s_KnownTypeList = new List<Type>();

                // Add all child types.
                s_KnownTypeList.Add(typeof(Mivotor.Common.Controls.CellRange));
            }

            return s_KnownTypeList;
        }

        /// <summary>
        /// (overridden virtual method)
        /// </summary>
        public override void WriteTo(ICmFormattedSerializationTarget target)
        {
            // The range is written using the current Range value, so a renderer's range takes
            // precedence over the stored field.
            target.WriteProperty(CRD.CellObject_Range_DisplayName, this.Range.ToString());
        }

        #endregion Serialization Support
    }
}
