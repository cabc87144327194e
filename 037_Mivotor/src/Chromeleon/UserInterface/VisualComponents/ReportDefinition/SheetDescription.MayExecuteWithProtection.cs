/*
 * Decides whether a change command may run on this sheet, given the sheet's protection and, for
 * formatting commands, the protection of the current selection.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Mivotor.Chromeleon.CommonControls.FormulaManager;
using Mivotor.Common.Controls.SpreadsheetControl;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    /// <summary>
    /// this class describes a sheet containing report element
    /// </summary>
    internal partial class SheetDescription : ISheetDescription, IChangeCommandTarget, Mivotor.Common.Serialization.Cm6Legacy.ICM6Deserializable, ICloneable, ICmSerializable, IDisposable, BatchReportSettings.IEnvironmentObject, ICmFormattedSerializable, IFormulaCheckObject, IFormulaSupportObject, IRequiresSpreadsheetSerializationPreparation
    {
        /// <summary>
        /// Returns true if the sheet is unprotected, if the command is in a fixed allowed set, or
        /// if it is a Format command and the current selection is not protected.
        /// </summary>
        private bool MayExecuteWithProtection(IChangeCommand command)
        {
            if (!Protected)
            {
                return true; // not protected
            }

            // Ids are compared exactly and case-sensitively, so these commands pass even on a
            // protected sheet.
            if (command.CommandId == "SheetProtection" || command.CommandId == "SheetCopy" || // always allow to protect and copy
                command.CommandId == "SheetSetSelection" || command.CommandId == "SheetLockCell" ||
                command.CommandId == "SheetLockGraphicalObject" || command.CommandId == "AutorepeatAreaShowAutorepeatArea")
            {
                return true;
            }

            // for cell formatting command allow only, if the current selection is not protected
            if (command.CommandId.StartsWith("Format", StringComparison.Ordinal))
            {
                // After the first lookup the flag stays set, so later Format commands reuse the
                // stored result; with no Renderer, the previously stored value is used.
                if (!m_CheckedCurrentSelectionProtected && Renderer != null)
                {
                    m_IsCurrentSelectionProtected = Renderer.CellRenderer.GetCellProtection();
                    m_CheckedCurrentSelectionProtected = true;
                }

                if (!m_IsCurrentSelectionProtected)
                {
                    return true;
                }
            }

            // Any other command on a protected sheet is refused, as is a Format command on a
            // protected selection.
            return false;
        }
    }
}
