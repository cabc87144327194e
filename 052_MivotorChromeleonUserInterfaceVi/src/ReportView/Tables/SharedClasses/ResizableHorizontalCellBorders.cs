/*
 * Captures the outline borders of horizontal bands of cells and reapplies them after the band's
 * left and right limits change. The constructor asks a renderer for one CellBorders per index
 * range over the span from left to right. SetTo, given a possibly different span, first clears
 * each band's outline and then writes back the six saved sides. With the parameterless constructor
 * no ranges are held, so SetTo only performs its null check.
 */
using System;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView.Tables.SharedClasses
{
    internal class ResizableHorizontalCellBorders
    {
        /// <summary>
        /// Each entry pairs one index range with the borders read for it; the array is filled once
        /// in the constructor and never changes.
        /// </summary>
        private readonly Pair<IndexRange, CellBorders>[] m_BorderOfRange;

        public ResizableHorizontalCellBorders()
        {
            m_BorderOfRange = new Pair<IndexRange, CellBorders>[0];
        }

        public ResizableHorizontalCellBorders(ICellRenderer renderer, int left, int right, params IndexRange[] heightRanges)
        {
            if(renderer == null) throw new ArgumentNullException("renderer");
            // An empty heightRanges gives an empty array, so nothing is captured.
            m_BorderOfRange = new Pair<IndexRange, CellBorders>[heightRanges.Length];
            for(int i = 0; i < heightRanges.Length; i++) {
                var indexRange = heightRanges[i];
                CellBorders borders = renderer.GetCellBorderFormat(
                    new CellRange(left, indexRange.FirstIndex, right, indexRange.LastIndex),
                    CellBorder.Outline);
                m_BorderOfRange[i] = Pair.Create(indexRange, borders);
            }
        }

        public void SetTo(ICellRenderer renderer, int left, int right)
        {
            if(renderer == null) throw new ArgumentNullException("renderer");

            // A None-style border format is used to wipe the outline before restoring.
            var removeBorderFormat = new CellBorderFormat(CellBorderStyle.None, CellBorderWeight.Hairline, System.Drawing.Color.Black);

            foreach(var borders in m_BorderOfRange) {
                var indexRange = borders.First;
                var borderFormat = borders.Second;

                var range = new CellRange(left, indexRange.FirstIndex, right, indexRange.LastIndex);
                // Clearing the outline first means the band starts with no outline in the new span
                // before the saved left, right, top, bottom and inside borders are written over
                // it.
                renderer.SetCellBorderFormat(range, removeBorderFormat, CellBorder.Outline);

                renderer.SetCellBorderFormat(range, borderFormat.Left, CellBorder.Left);
                renderer.SetCellBorderFormat(range, borderFormat.Right, CellBorder.Right);
                renderer.SetCellBorderFormat(range, borderFormat.Top, CellBorder.Top);
                renderer.SetCellBorderFormat(range, borderFormat.Bottom, CellBorder.Bottom);
                renderer.SetCellBorderFormat(range, borderFormat.InsideHorizontal, CellBorder.InsideHorizontal);
                renderer.SetCellBorderFormat(range, borderFormat.InsideVertical, CellBorder.InsideVertical);
            }
        }
    }
}
