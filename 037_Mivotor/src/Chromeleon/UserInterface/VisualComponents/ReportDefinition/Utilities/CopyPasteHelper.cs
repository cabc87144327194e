using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Controls;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities
{
    /// <summary>
    /// The clipboard of report sheets in this process: the cells of a copied range (taken from the sheet they
    /// were copied on when they are pasted) with copies of the sheet objects on that range, or a whole copied
    /// sheet; and the duplication of a range with its objects (auto-repeat areas). Text and pictures of other
    /// programs are on the system clipboard.
    /// </summary>
    internal sealed class CopyPasteHelper
    {
        private const string ClipboardCondition = "ClipboardSerializationCondition";

        private static readonly CopyPasteHelper s_Instance = new CopyPasteHelper();

        private ICellRenderer m_SourceRenderer;
        private CellRange m_CopySelection;
        private List<ISheetObject> m_CopiedObjects = new List<ISheetObject>();
        private ISheetDescription m_CopiedSheet;

        private CopyPasteHelper()
        {
        }

        public static CopyPasteHelper Instance
        {
            get { return s_Instance; }
        }

        public void ClearClipboard()
        {
            m_SourceRenderer = null;
            m_CopySelection = null;
            m_CopiedObjects = new List<ISheetObject>();
            m_CopiedSheet = null;
        }

        public bool ContainsSheet()
        {
            return m_CopiedSheet != null;
        }

        /// <summary>Whether there is anything a sheet can paste: copied cells, text or a picture.</summary>
        public bool ContainsSupportedObjects()
        {
            return m_CopySelection != null || ContainsText() || ContainsEnhancedMetafile();
        }

        public static bool ContainsEnhancedMetafile()
        {
            try
            {
                return Clipboard.ContainsData(DataFormats.EnhancedMetafile);
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool ContainsText()
        {
            try
            {
                return Clipboard.ContainsText();
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>Copies the whole sheet (its used cells and all its objects).</summary>
        public void CopySheetToClipboard(ISheetDescription sheet)
        {
            ClearClipboard();
            m_CopiedSheet = sheet;
            CellRange usedRange = UsedRange(sheet);
            if (usedRange != null)
            {
                Copy(sheet, usedRange);
            }
        }

        /// <summary>Copies the cells of the range and the sheet objects on it; gives those objects (which a cut removes).</summary>
        public IList<ISheetObject> CopySheetObjectsToClipboard(ISheetDescription sheet, CellRange range)
        {
            ClearClipboard();
            return Copy(sheet, range);
        }

        private IList<ISheetObject> Copy(ISheetDescription sheet, CellRange range)
        {
            m_SourceRenderer = sheet.Renderer.CellRenderer;
            m_CopySelection = new CellRange(range);
            IList<ISheetObject> objects = ObjectsOnRange(sheet, range);
            m_CopiedObjects = objects.Select(CloneObject).Where(o => o != null).ToList();
            return objects;
        }

        public CellRange GetCopySelectionFromClipboard()
        {
            return m_CopySelection;
        }

        /// <summary>Whether copied cells can be pasted on the selection (they are on this clipboard).</summary>
        public bool TryPasteFromClipboard(ISheetDescription sheet, CellRange selection)
        {
            return m_CopySelection != null && m_SourceRenderer != null && selection != null;
        }

        /// <summary>
        /// Pastes the copied cells (what the option names) with their top left cell at the selection's, and
        /// copies of the copied objects; the selection becomes the pasted range. Gives the pasted objects.
        /// </summary>
        public IList<ISheetObject> PasteFromClipboard(PasteOption option, ISheetDescription sheet, ref CellRange selection)
        {
            var pasted = new List<ISheetObject>();
            if (m_CopySelection == null || m_SourceRenderer == null || selection == null)
            {
                return pasted;
            }
            var target = new CellRange(selection.Left, selection.Top, selection.Left + m_CopySelection.Width - 1, selection.Top + m_CopySelection.Height - 1);
            CellRangeContent content = m_SourceRenderer.SaveCellContents(m_CopySelection, ToContentOption(option), false);
            sheet.Renderer.CellRenderer.RestoreCellContents(content, target);
            if ((option & PasteOption.Values) != 0 || option == PasteOption.PasteObjectsInSheetObjectList)
            {
                pasted.AddRange(InsertCopies(sheet, m_CopiedObjects, target.Left - m_CopySelection.Left, target.Top - m_CopySelection.Top, true));
            }
            selection = target;
            return pasted;
        }

        /// <summary>Pastes the copied sheet on the sheet: its used cells at the same places, and its objects.</summary>
        public void PasteSheetFromClipboard(PasteOption option, ISheetDescription sheet)
        {
            if (m_CopiedSheet == null || m_CopySelection == null)
            {
                return;
            }
            CellRange selection = m_CopySelection;
            PasteFromClipboard(option | PasteOption.Values, sheet, ref selection);
        }

        /// <summary>
        /// Copies the cells of the range onto the new range of the same sheet, with copies of the sheet objects
        /// on the range moved along; the copies take the sheet's environment when <paramref name="useSheetEnvironment"/>
        /// (else their caller gives them theirs). Gives the copies.
        /// </summary>
        public static IList<ISheetObject> DuplicateSheetObjects(ISheetDescription sheet, CellRange range, CellRange newRange, bool useSheetEnvironment)
        {
            sheet.Renderer.CellRenderer.CopyRange(range, newRange);
            IList<ISheetObject> copies = ObjectsOnRange(sheet, range).Select(CloneObject).Where(o => o != null).ToList();
            IList<ISheetObject> inserted = InsertCopies(sheet, copies, newRange.Left - range.Left, newRange.Top - range.Top, false);
            if (useSheetEnvironment)
            {
                foreach (IEnvironmentSettingObject copy in inserted.OfType<IEnvironmentSettingObject>())
                {
                    copy.SetEnvironment(sheet.Environment);
                }
            }
            return inserted;
        }

        private static IList<ISheetObject> InsertCopies(ISheetDescription sheet, IEnumerable<ISheetObject> objects, int columnOffset, int rowOffset, bool cloneAgain)
        {
            var inserted = new List<ISheetObject>();
            var sheetDescription = (SheetDescription)sheet;
            foreach (ISheetObject original in objects)
            {
                ISheetObject copy = cloneAgain ? CloneObject(original) : original;
                if (copy == null)
                {
                    continue;
                }
                var cellObject = copy as CellObject;
                if (cellObject != null)
                {
                    CellRange range = cellObject.Range;
                    cellObject.Range = new CellRange(range.Left + columnOffset, range.Top + rowOffset, range.Right + columnOffset, range.Bottom + rowOffset);
                }
                var graphicalObject = copy as GraphicalObject;
                if (graphicalObject != null)
                {
                    GraphicalObjectCellRange area = graphicalObject.CellCoordinates;
                    graphicalObject.CellCoordinates = new GraphicalObjectCellRange(area.Left + columnOffset, area.Top + rowOffset, area.Right + columnOffset, area.Bottom + rowOffset);
                }
                sheetDescription.InsertSheetObject(copy, SheetDescription.InsertObjectOperationType.MakeCopyOperation);
                inserted.Add(copy);
            }
            return inserted;
        }

        /// <summary>The sheet objects on the range: cell objects inside it, graphical objects whose cells meet it.</summary>
        private static IList<ISheetObject> ObjectsOnRange(ISheetDescription sheet, CellRange range)
        {
            var objects = new List<ISheetObject>();
            foreach (ISheetObject sheetObject in sheet.SheetObjectCollection)
            {
                var cellObject = sheetObject as ICellObject;
                if (cellObject != null && cellObject.IsIncludedByRange(range))
                {
                    objects.Add(sheetObject);
                    continue;
                }
                var graphicalObject = sheetObject as IGraphicalObject;
                if (graphicalObject != null && graphicalObject.CellCoordinates.ConvertToCellRange().Intersect(range) != null)
                {
                    objects.Add(sheetObject);
                }
            }
            return objects;
        }

        /// <summary>A copy of the object, not on any sheet, through its serialization (as the clipboard writes it: no undo ids).</summary>
        private static ISheetObject CloneObject(ISheetObject sheetObject)
        {
            var writer = new CmDataWriter();
            writer.Conditions.AddDefine(ClipboardCondition, ClipboardCondition);
            writer.Conditions.AddDefine("IncludeGraphicalRendererData", "IncludeGraphicalRendererData");
            writer.Target.WriteObject("SheetObject", sheetObject);
            var reader = new CmDataReader(writer.XmlDocument, new[] { sheetObject.GetType() });
            reader.Conditions.AddDefine(ClipboardCondition, ClipboardCondition);
            reader.Conditions.AddDefine("IncludeGraphicalRendererData", "IncludeGraphicalRendererData");
            return reader.Source.ReadKnownObject<ISheetObject>("SheetObject", false);
        }

        private static CellRange UsedRange(ISheetDescription sheet)
        {
            ISheet renderer = sheet.Renderer;
            if (renderer == null || renderer.LastRow < 0 || renderer.LastColumn < 0)
            {
                return null;
            }
            return new CellRange(renderer.CellRenderer.MinimumColumn, renderer.CellRenderer.MinimumRow, renderer.LastColumn, renderer.LastRow);
        }

        private static ContentOption ToContentOption(PasteOption option)
        {
            ContentOption content = ContentOption.WithoutContent;
            if ((option & PasteOption.Values) != 0)
            {
                content |= ContentOption.Values;
            }
            if ((option & PasteOption.Formulas) != 0)
            {
                content |= ContentOption.Formula;
            }
            if ((option & PasteOption.Formats) != 0)
            {
                content |= ContentOption.Format;
            }
            return content;
        }
    }
}
