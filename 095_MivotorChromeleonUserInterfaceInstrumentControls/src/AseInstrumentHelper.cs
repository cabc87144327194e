// Written from the callers in 038 and 039 (the sequence editor's extraction view, the sequence wizard's
// extraction page) and 038's AseSequenceHelper.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Mivotor.Chromeleon.Common.DataTypes;
using Mivotor.Chromeleon.Common.Symbols.Interfaces;
using Mivotor.Common.LogicUtil.TrayLayout;

namespace Mivotor.Chromeleon.UserInterface.InstrumentControls
{
    /// <summary>
    /// Positions of an extraction system (ASE): an extraction takes the sample from a cell and collects into a
    /// vial; its position is written "cell:vial" (both numbers). The extractor publishes the ranges of its cells
    /// and vials as the numeric properties CellPosition and VialPosition of its inject device.
    /// </summary>
    public static class AseInstrumentHelper
    {
        private const string CellPositionName = "CellPosition";
        private const string VialPositionName = "VialPosition";

        /// <summary>The cells and vials used when the instrument does not tell its own.</summary>
        public const int MinimumCellPosition = 1;
        public const int MaximumCellPosition = 24;
        public const int MinimumVialPosition = 1;
        public const int MaximumVialPosition = 24;

        /// <summary>The table layout sequences of an extraction system are created with; empty: the default layout.</summary>
        public static string SequenceLayout { get; set; }

        /// <summary>Whether the instrument is an extraction system: one of its inject devices publishes cell and vial positions.</summary>
        public static bool IsAseModel(ISymbolTable symbolTable)
        {
            return FindAseDevice(symbolTable) != null;
        }

        /// <summary>The cell and vial of a position "cell:vial"; false when it is not written so.</summary>
        public static bool TryGetPosition(string position, out int cellPosition, out int vialPosition)
        {
            vialPosition = 0;
            string[] parts = (position ?? string.Empty).SplitPosition();
            return int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out cellPosition)
                   & int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out vialPosition);
        }

        public static string CreatePositionName(int cellPosition, int vialPosition)
        {
            return new RackPosition(cellPosition.ToString(CultureInfo.InvariantCulture), vialPosition.ToString(CultureInfo.InvariantCulture)).ToString();
        }

        /// <summary>The range of the extractor's cells; false when the symbol table gives none.</summary>
        public static bool TryGetCellRange(ISymbolTable symbolTable, out int minimum, out int maximum)
        {
            return TryGetRange(symbolTable, CellPositionName, out minimum, out maximum);
        }

        /// <summary>The range of the extractor's vials; false when the symbol table gives none.</summary>
        public static bool TryGetVialRange(ISymbolTable symbolTable, out int minimum, out int maximum)
        {
            return TryGetRange(symbolTable, VialPositionName, out minimum, out maximum);
        }

        /// <summary>Every position of the default cells and vials, cell by cell.</summary>
        public static IEnumerable<RackPosition> GetPositions()
        {
            return GetPositions(MinimumCellPosition, MaximumCellPosition, MinimumVialPosition, MaximumVialPosition);
        }

        /// <summary>Every position of the instrument's cells and vials, cell by cell; none when it is no extraction system.</summary>
        public static IEnumerable<RackPosition> GetPositions(ISymbolTable symbolTable)
        {
            int minimumCell, maximumCell, minimumVial, maximumVial;
            if (!TryGetCellRange(symbolTable, out minimumCell, out maximumCell) || !TryGetVialRange(symbolTable, out minimumVial, out maximumVial))
                return Enumerable.Empty<RackPosition>();
            return GetPositions(minimumCell, maximumCell, minimumVial, maximumVial);
        }

        private static IEnumerable<RackPosition> GetPositions(int minimumCell, int maximumCell, int minimumVial, int maximumVial)
        {
            var positions = new List<RackPosition>();
            for (int cell = minimumCell; cell <= maximumCell; cell++)
            {
                for (int vial = minimumVial; vial <= maximumVial; vial++)
                {
                    positions.Add(new RackPosition(cell.ToString(CultureInfo.InvariantCulture), vial.ToString(CultureInfo.InvariantCulture)));
                }
            }
            return positions;
        }

        private static IDevice FindAseDevice(ISymbolTable symbolTable)
        {
            return symbolTable == null ? null
                : symbolTable.GetInjectDevices().FirstOrDefault(device => device.Child(CellPositionName) != null && device.Child(VialPositionName) != null);
        }

        private static bool TryGetRange(ISymbolTable symbolTable, string propertyName, out int minimum, out int maximum)
        {
            minimum = 0;
            maximum = 0;
            IDevice device = FindAseDevice(symbolTable);
            var property = device == null ? null : device.Child(propertyName) as IProperty;
            var type = property == null ? null : property.ValueType as ITypeNumeric;
            if (type == null || type.Range == null)
                return false;
            minimum = (int)System.Math.Ceiling(type.Range.Minimum);
            maximum = (int)System.Math.Floor(type.Range.Maximum);
            return maximum >= minimum;
        }
    }
}
