/*
 * Identifies a formula object on a report sheet by its id and reads its cell range, address and
 * protection state from the live object. Equality and hashing use only the id, so a clone, which
 * keeps the id but not the object, equals its source while reporting no range, an empty name and
 * not read-only.
 */
using System;
using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects;
using Mivotor.Common.Controls;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    internal class ReportFormulaObjectLocation : IFormulaLocation, ICloneable
    {
        #region ctor
        /// <summary>
        /// Location of the given report formula object.
        /// </summary>
        /// <param name="formulaObject"></param>
        public ReportFormulaObjectLocation(IReportFormulaObject formulaObject)
        {
            m_ReportFormulaObject = formulaObject;
            // The id is copied now so that equality does not depend on the object; formulaObject
            // must not be null.
            m_ReportFormulaObjectId = formulaObject.Id;
        }

        /// <summary>
        /// For cloning.
        /// </summary>
        /// <param name="other"></param>
        private ReportFormulaObjectLocation(ReportFormulaObjectLocation other)
        {
            // Only the id is carried over; the object reference stays null in the clone.
            m_ReportFormulaObjectId = other.m_ReportFormulaObjectId;
        }
        #endregion

        #region IFormulaLocation Members

        private readonly IReportFormulaObject m_ReportFormulaObject;
        private readonly string m_ReportFormulaObjectId;


        public CellRange Range
        {
            get
            {
                if (m_ReportFormulaObject == null)
                    return null;
                return m_ReportFormulaObject.Range;
            }
        }

        public string LocationName
        {
            get
            {
                if (Range == null)
                    return String.Empty;
                return Range.Adress;
            }
        }

        /// <summary>
        ///   <para>
        /// True if the ReportFormulaObject is read-only. This is always the case
        ///   if the underlying sheet is protected.</para>
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                // Without the object there is nothing to check, so the location is treated as
                // editable.
                if (m_ReportFormulaObject == null)
                    return false;
                var sheet = m_ReportFormulaObject.Renderer.Sheet;
                // The range counts as read-only when the renderer's sheet protects it.
                return sheet.IsCellRangeProtected(Range);
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as ReportFormulaObjectLocation;
            if (other == null)
                return false;
            if (m_ReportFormulaObjectId != other.m_ReportFormulaObjectId)
                return false;
            return true;
        }

        public override int GetHashCode()
        {
            // The id must be non-null here; equal ids give equal hashes, as Equals requires.
            return m_ReportFormulaObjectId.GetHashCode();
        }
        #endregion


        #region ICloneable Members

        public object Clone()
        {
            return new ReportFormulaObjectLocation(this);
        }

        #endregion

    }
}
