/*
 * Extends a sheet-level formula location, built from a sheet description's renderer, with that
 * description's id. Two locations on the same renderer but with different description ids are
 * therefore not equal.
 */
using System;
using Mivotor.Chromeleon.CommonControls.FormulaManager;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    internal class SheetDescriptionLocation : FormulaLocationReportSheet
    {
        #region ctor and methods

        protected SheetDescriptionLocation(ISheetDescription sheetDescription)
            : base(sheetDescription.Renderer)
        {
            SheetDescriptionId = sheetDescription.Id;
        }

        protected SheetDescriptionLocation(SheetDescriptionLocation other)
            : base(other)
        {
            SheetDescriptionId = other.SheetDescriptionId;
        }

        public string SheetDescriptionId { get; private set; }


        public override bool Equals(object obj)
        {
            var other = obj as SheetDescriptionLocation;
            if (other == null)
                return false;
            // Ids are compared with string ==, which is ordinal and accepts null; the base
            // comparison must then also hold.
            if (SheetDescriptionId != other.SheetDescriptionId)
                return false;
            return base.Equals(obj);
        }

        public override int GetHashCode()
        {
            // SheetDescriptionId must be non-null to compute the hash.
            return SheetDescriptionId.GetHashCode() ^ base.GetHashCode();
        }
        #endregion
    }
}
