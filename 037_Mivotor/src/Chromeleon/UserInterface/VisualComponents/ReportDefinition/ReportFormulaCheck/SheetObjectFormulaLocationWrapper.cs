/*
 * Ties an inner formula location to a sheet and to an object on that sheet, so the same inner
 * location on different sheets or objects stays distinct. Two wrappers are equal when their object
 * ids, sheet ids and base parts match and their inner locations are equal. The display name is
 * prefixed with the sheet name unless the inner location is already sheet-level.
 */
using System;
using System.Globalization;
using Mivotor.Chromeleon.CommonControls.FormulaManager;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.ReportFormulaCheck
{
    /// <summary>
    /// Wrapper allowing to specify the sheet (identified by <see cref="SheetDescriptionLocation.SheetDescriptionId"/>)
    /// and sheet object (identified by <see cref="SheetObjectId"/>) that is referenced by
    /// <see cref="FormulaLocation"/>.
    /// </summary>
    internal class SheetObjectFormulaLocationWrapper : SheetDescriptionLocation, IFormulaLocation, ICloneable
    {
        #region ctor

        /// <summary>
        /// Creates a new wrapper. The sheet id can be obtained via <see cref="ISheetDescription.Id"/>.
        /// </summary>
        /// <param name="sheetDescription"></param>
        /// <param name="sheetObjectId"></param>
        /// <param name="formulaLocation"></param>
        public SheetObjectFormulaLocationWrapper(ISheetDescription sheetDescription, string sheetObjectId, IFormulaLocation formulaLocation)
            : base(sheetDescription)
        {
            SheetObjectId = sheetObjectId;
            FormulaLocation = formulaLocation;
            // The sheet description is kept only for the display name; the cloning constructor
            // does not set it, so a clone's LocationName is empty.
            SheetDescription = sheetDescription;
        }

        /// <summary>
        ///  for cloning
        /// </summary>
        /// <param name="other"></param>
        private SheetObjectFormulaLocationWrapper(SheetObjectFormulaLocationWrapper other)
            : base(other)
        {
            SheetObjectId = other.SheetObjectId;
            // The inner location must implement ICloneable, otherwise this cast throws.
            FormulaLocation = ((ICloneable)other.FormulaLocation).Clone() as IFormulaLocation;
        }

        #endregion

        #region IFormulaLocation Members

        public IFormulaLocation FormulaLocation { get; private set; }

        public string LocationName
        {
            get
            {
                if (SheetDescription == null)
                    return String.Empty;
                // An inner location that is itself sheet-level returns its own name without a
                // sheet prefix.
                var rsl = FormulaLocation as FormulaLocationReportSheet;
                if (rsl != null)
                    return FormulaLocation.LocationName;
                // For sheet "Summary" and inner name "B3" this gives "Summary!B3".
                return String.Format(CultureInfo.CurrentCulture, "{0}!{1}", SheetDescription.Name,FormulaLocation.LocationName);
            }
        }

        public bool IsReadOnly
        {
            // Read-only state comes only from the inner location.
            get { return FormulaLocation.IsReadOnly; }
        }

        public override bool Equals(object obj)
        {
            var other = obj as SheetObjectFormulaLocationWrapper;
            if (other == null)
                return false;
            // SheetObjectId is dereferenced here, so it must not be null.
            if (!SheetObjectId.Equals(other.SheetObjectId))
                return false;
            if (!base.Equals(obj))
                return false;
            return FormulaLocation.Equals(other.FormulaLocation);
        }

        public override int GetHashCode()
        {
            // Uses only fields that Equals also compares, so equal wrappers hash alike; the base
            // hash is left out.
            return SheetObjectId.GetHashCode() ^ FormulaLocation.GetHashCode();
        }

        #endregion

        public string SheetObjectId { get; private set; }


        #region ICloneable Members

        public object Clone()
        {
            return new SheetObjectFormulaLocationWrapper(this);
        }

        #endregion

        private ISheetDescription SheetDescription { get; set; }
    }
}
