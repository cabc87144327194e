/*
 * Renders and edits a grid cell that holds an injection's concentration level, as an editable
 * combo box. The list comes from the level collection of the injection's processing method, plus
 * one extra entry that creates a new level. Picking that entry runs an add-level command at once,
 * and picking an existing name applies a set command right after the base list handling. A typed
 * name is checked in OnValidate, which may store a rename or set command in m_Command for
 * OnSaveChanges to run through the grouping control's command target. OnActivated records the
 * starting text in m_OldName, which validation and list selection both compare against. Editing
 * starts only when the injection uses levels and F2, an open dropdown or a queued re-edit after
 * creating a level allows it.
 */
namespace Mivotor.Chromeleon.SequenceEditorControl.CellTypes
{
    using Mivotor.Chromeleon;
    using Mivotor.Common.Controls;
    using Mivotor.Chromeleon.Common.DataTypes;
    using Mivotor.Common.LogicUtil.Commands;
    using Mivotor.Chromeleon.SequenceEditorControl.Properties;
    using Mivotor.Chromeleon.Data;
    using Mivotor.Chromeleon.Functionality.DataItemUtilities;
    using Syncfusion.Grouping;
    using Syncfusion.Windows.Forms;
    using Syncfusion.Windows.Forms.Grid;
    using Syncfusion.Windows.Forms.Grid.Grouping;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    internal class ConcentrationLevelCellRenderer : TypedCellRenderer
    {
        /// <summary>
        /// The grid, cast once in the constructor; the current-injection lookup and the command
        /// target both go through it, and it is never null after construction.
        /// </summary>
        private readonly GridTableControl m_GridTableControl;
        /// <summary>
        /// Command prepared by OnValidate for a typed name change. It is cleared on activation and
        /// at the start of each validation, and is set back to null when ExecuteCommand runs it
        /// from OnSaveChanges.
        /// </summary>
        private IChangeCommand m_Command;

        /// <summary>
        /// Upper limit on the trimmed length of a typed level name, checked in OnValidate.
        /// </summary>
        private readonly int m_MaxNameLength;
        /// <summary>
        /// Level name the cell showed when activated, or the last name applied by selection or
        /// validation. OnValidate looks the level up by this name, and ListBoxMouseUp compares
        /// against it to decide whether a set command is needed.
        /// </summary>
        private string m_OldName;

        /// <summary>
        /// Apparently Syncfusion's GridTableCellControl class only supports EditMode for one row and only
        /// one cell. Because Syncfusion removes focus from the grid each time execution reaches
        /// ComboBoxPopupListBoxMouseUp, the reference MoveCoveringControlIfNeededBeforeDropDown
        /// (which is still set in ComboTextBoxPopupListBoxMouseUp) to the current grid editor fails
        /// and Syncfusion throws an exception that says "the grid cannot be in edit mode for multiple
        /// cells at the same time".
        /// We don't need to open the dropdown each time we want to edit the level name. This instance
        /// variable serves as a workaround for Syncfusion's behavior.
        /// </summary>
        private bool m_AllowEditing;

        /// <summary>
        /// If we're currently showing the dropdown we want to remain in edit mode after the current
        /// selection is completed.
        /// </summary>
        private bool m_IsShowingDropDown;

        /// <summary>
        /// true if the current user's selection is the combo box, else false.
        /// </summary>
        private bool m_IsComboBoxSelectedName;

        /// <summary>
        /// If we create a new level a command is executed and the grid is updated, which for
        /// unknown reason causes Syncfusion to begin editing on a subsequent cell.
        /// The other odd thing is that the new cell is in editing mode but there is no dropdownlist.
        /// We want to be able to workaround this once by remembering the current cell and reopen the
        /// dropdown as soon as the command execution is finished.
        /// </summary>
        private bool m_RemainInEditingMode;

        /// <summary>
        /// Throws ArgumentException unless the grid is a GridTableControl. Turning sorting off
        /// keeps the list in the order built by SetLevelNamesDataSource, so the create entry stays
        /// last.
        /// </summary>
        public ConcentrationLevelCellRenderer(GridControlBase grid, GridCellModelBase cellModel, int maxConcentrationLevelLength)
            : base(grid, cellModel)
        {
            m_GridTableControl = grid as GridTableControl;
            if (m_GridTableControl == null)
            {
                throw new ArgumentException("grid type " + grid.GetType().FullName + " is not " + typeof(GridTableControl).FullName);
            }

            m_MaxNameLength = maxConcentrationLevelLength;
            ListBoxPart.Sorted = false;
        }

        /// <summary>
        /// Ignores writes while the control shows the create-level menu text, so that entry never
        /// reaches the editing text box.
        /// </summary>
        protected override string TextBoxText
        {
            get { return base.TextBoxText; }
            set
            {
                if (ControlText != Resources.MenuTextCreateConcentrationLevel)
                {
                    base.TextBoxText = value;
                }
            }
        }

        /// <summary>
        /// A writable grid and cell get the editable combo box; a read-only grid or cell falls back
        /// to the plain text box.
        /// </summary>
        protected override void ApplyStyle()
        {
            if (!Grid.Model.ReadOnly && !CurrentStyle.ReadOnly)
            {
                var value = CurrentTypedValue;
                ApplyListBoxStyle(value);
            }
            else
            {
                ApplyTextBoxStyle();
            }
        }

        /// <summary>
        /// Sets the editable combo state and rebuilds the list each time the style is applied. The
        /// passed value is not used, because the names come from the current injection's processing
        /// method.
        /// </summary>
        protected override void ApplyListBoxStyle(IValue value)
        {
            m_State = CellState.EditableComboBox;
            Model.ButtonBarSize = m_ButtonBarSize;
            RemoveButton(m_TempButton);
            if (m_TempButton != null)
            {
                AddButton(m_TempButton);
            }

            SupportsFocusControl = true;

            SetLevelNamesDataSource();
        }

        /// <summary>
        /// True only when the current cell belongs to an injection whose type uses levels and which
        /// names a processing method. Otherwise both the dropdown and editing are refused.
        /// </summary>
        private bool UsesLevel()
        {
            var injection = GetCurrentInjection();
            if (injection == null) return false;
            var usesLevel = SequenceEditorHelper.InjectionTypeUsesLevels(injection)
                && !string.IsNullOrEmpty(injection.ProcessingMethodName);
            return usesLevel;
        }

        /// <summary>
        /// Marks the dropdown as showing before the base opens it, so that OnStartEditing accepts
        /// edit mode while the list is open.
        /// </summary>
        protected override void OnShowDropDown()
        {
            if (!UsesLevel()) return;
            m_IsShowingDropDown = true;
            base.OnShowDropDown();
        }

        /// <summary>
        /// The flag is cleared only after the base close handling, so anything that runs while
        /// closing still sees the dropdown as open.
        /// </summary>
        protected override void OnCloseDropDown(PopupCloseType reason)
        {
            base.OnCloseDropDown(reason);
            m_IsShowingDropDown = false;
        }

        /// <summary>
        /// Turns on auto complete and auto suggest for typing. Only F2 sets m_AllowEditing; any
        /// other key clears it, so a key press alone does not start editing.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            this.StyleInfo.AutoCompleteInEditMode = GridComboSelectionOptions.AutoComplete | GridComboSelectionOptions.AutoSuggest;
            m_AllowEditing = e.KeyCode == Keys.F2;
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Resets per-cell state: the starting text becomes the old name, any pending command is
        /// dropped and the selection flag is cleared.
        /// </summary>
        protected override void OnActivated()
        {
            m_OldName = this.ControlText;
            m_Command = null;
            m_IsComboBoxSelectedName = false;
            base.OnActivated();
        }

        /// <summary>
        /// Refuses to edit when the injection does not use levels. Otherwise the base must agree,
        /// and either F2, a queued re-edit or an open dropdown must have set a flag.
        /// </summary>
        protected override bool OnStartEditing()
        {
            if (!UsesLevel()) return false;
            return base.OnStartEditing() && (m_AllowEditing || m_IsShowingDropDown);
        }

        /// <summary>
        /// When the text is the create entry, nothing is saved and true is returned. Otherwise any
        /// command prepared in OnValidate runs before the base saves the text.
        /// </summary>
        protected override bool OnSaveChanges()
        {
            if (ControlText != Resources.MenuTextCreateConcentrationLevel)
            {
                if (m_Command != null)
                {
                    ExecuteCommand();
                }
                return base.OnSaveChanges();
            }
            return true;
        }

        /// <summary>
        /// m_AllowEditing takes the value of m_RemainInEditingMode so that the queued BeginEdit
        /// passes OnStartEditing. BeginInvoke defers it until the current end-edit has returned,
        /// and the flag is cleared first so the re-edit happens once per created level.
        /// </summary>
        protected override void OnEndEdit()
        {
            m_AllowEditing = m_RemainInEditingMode;
            base.OnEndEdit();
            if (m_RemainInEditingMode)
            {
                m_RemainInEditingMode = false;
                Grid.BeginInvoke((Action)(() => Grid.CurrentCell.BeginEdit(true)));
            }
        }

        /// <summary>
        /// Builds the list from the sorted short names of the current injection's levels, followed
        /// by the create entry, which is always last. Example: levels L1 and L2 give [L1, L2,
        /// create text]; without an injection or a level collection, the list holds only the create
        /// entry.
        /// </summary>
        private void SetLevelNamesDataSource()
        {
            List<string> list = new List<string>();
            var injection = GetCurrentInjection();
            if (injection != null)
            {
                var concentrationLevelCollection = GetConcentrationLevels(injection);
                if (concentrationLevelCollection != null)
                {
                    var levels = concentrationLevelCollection.GetSortedLevels();
                    list.AddRange(levels.Select(item => item.ShortName));
                }
            }
            list.Add(Resources.MenuTextCreateConcentrationLevel);
            ListBoxPart.DataSource = list;
        }

        /// <summary>
        /// Handles a click in the list. The create entry adds a level immediately and selects it;
        /// any other entry goes to the base handler and is then applied with a set command if it
        /// differs from the old name.
        /// </summary>
        protected override void ListBoxMouseUp(object sender, MouseEventArgs e)
        {
            string selectedItem = ListBoxPart.SelectedItem as string;
            bool isTheNewLevelButton = selectedItem == Resources.MenuTextCreateConcentrationLevel;
            if (isTheNewLevelButton)
            {
                // The cell's stored value before the click. It is the name passed to the add
                // command and the fallback selection if no level is created.
                string currentLevel = StyleInfo.CellValue as string;
                string newLevelName = null;
                try
                {
                    // m_OldName takes the generated name so that later validation looks up the new
                    // level. m_RemainInEditingMode asks OnEndEdit to reopen editing after the grid
                    // update the command causes.
                    newLevelName = ExecuteAddConcentrationLevelCommand(currentLevel);
                    m_OldName = newLevelName;
                    m_RemainInEditingMode = true;
                }
                catch (Exception ex)
                {
                    ChromeleonExceptionHandler.ReportError(ex);
                }
                // The list is rebuilt so the new name is present. The new level is selected if one
                // was made; otherwise the previous level is selected again.
                SetLevelNamesDataSource();
                if (!string.IsNullOrEmpty(newLevelName) )
                {
                    ListBoxPart.SelectedIndex = ListBoxPart.Items.IndexOf(newLevelName);
                }
                else if (!string.IsNullOrEmpty(currentLevel))
                {
                    ListBoxPart.SelectedIndex = ListBoxPart.Items.IndexOf(currentLevel);
                }
            }

            // Set only while the base handler runs. OnValidate returns early when it is set, so
            // the picked name is applied below instead of through m_Command; finally clears it
            // even if the base throws.
            m_IsComboBoxSelectedName = true;
            try
            {
                base.ListBoxMouseUp(sender, e);
            }
            finally
            {
                m_IsComboBoxSelectedName = false;
            }

            // For an existing entry, m_OldName moves to the selection first. A set command from
            // the old name to the new one then runs only when NamesAreEqual reports the names
            // differ.
            if (!isTheNewLevelButton)
            {
                string originalLevelName = m_OldName;
                string newLevelName = this.ControlText;
                m_OldName = newLevelName;
                if (!ConcentrationLevel.NamesAreEqual(originalLevelName, newLevelName))
                {
                    try
                    {
                        ExecuteSetConcentrationLevelCommand(originalLevelName, newLevelName);
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Maps the grid's current cell to its style info, display element and parent record, and
        /// returns the record's data as an IInjection. Any missing step, or data of another type,
        /// gives null.
        /// </summary>
        private IInjection GetCurrentInjection()
        {
            GridCurrentCell currentCell = m_GridTableControl.CurrentCell;
            if (currentCell == null) return null;
            GridTableCellStyleInfo styleInfo = m_GridTableControl.GetTableViewStyleInfo(currentCell.RowIndex, currentCell.ColIndex);
            if (styleInfo == null) return null;
            Element element = styleInfo.TableCellIdentity?.DisplayElement;
            Record injectionRecord = element?.ParentRecord;
            if (injectionRecord == null) return null;
            IInjection injection = injectionRecord.GetData() as IInjection;
            return injection;
        }

        /// <summary>
        /// Throws ArgumentNullException for a null injection. Returns null when the injection has
        /// no processing method or the method has no component list.
        /// </summary>
        private static IConcentrationLevelCollection GetConcentrationLevels(IInjection injection)
        {
            if (injection == null) throw new ArgumentNullException("injection");
            IProcessingMethod procmethod = injection.TryGetProcessingMethod();
            if (procmethod == null) return null;
            IComponentList componentList = procmethod.Components;
            IConcentrationLevelCollection concentrationLevelCollection = componentList?.ConcentrationLevelCollection;
            return concentrationLevelCollection;
        }

        /// <summary>
        /// Null or empty text clears both the error message and the exception. Otherwise the
        /// message is set and wrapped in a new exception with the same text.
        /// </summary>
        private void SetCurrentCellError(string errText)
        {
            if (string.IsNullOrEmpty(errText))
            {
                this.CurrentCell.Exception = null;
                this.CurrentCell.ErrorMessage = null;
                return;
            }
            this.CurrentCell.ErrorMessage = errText;
            this.CurrentCell.Exception = new Exception(this.CurrentCell.ErrorMessage);
        }

        /// <summary>
        /// Checks, in order: base validation, empty text, trimming (written back to the control),
        /// the length limit, the create entry, then the early return for list selections. Each
        /// failure sets a cell error and returns false. A typed change of an existing level stores
        /// a command in m_Command.
        /// </summary>
        protected override bool OnValidate()
        {
            m_Command = null;
            if (!base.OnValidate())
            {
                return false;
            }

            string level = this.m_OldName;
            string newLevelName = this.ControlText;

            if (string.IsNullOrEmpty(newLevelName))
            {
                SetCurrentCellError(Resources.CellTextHasNoValue);
                return false;
            }

            // Example: "  L3 " becomes "L3" and the control shows the trimmed text before the
            // length check.
            newLevelName = newLevelName.Trim();
            this.ControlText = newLevelName;

            if (newLevelName.Length > m_MaxNameLength)
            {
                SetCurrentCellError(Resources.CellTextExceedsMaximumLength);
                return false;
            }

            if (newLevelName == Resources.MenuTextCreateConcentrationLevel)
            {
                SetCurrentCellError(Resources.CellTextValueIsInvalid);
                return false;
            }

            // base.OnValidate calls ListBoxMouseUp if the item selected by hitting the enter key is from
            // the current levels, return immediately
            if (m_IsComboBoxSelectedName)
            {
                return true;
            }

            try
            {
                var injection = GetCurrentInjection();
                if (injection == null)
                {
                    SetCurrentCellError(Resources.CannotFindSelectedInjection);
                    return false;
                }
                var procmethod = injection.TryGetProcessingMethod();
                if (procmethod == null)
                {
                    SetCurrentCellError(Resources.InjectionHasNoProcessingMethod);
                    return false;
                }
                // If the old name belongs to an existing level, the typed name renames that level
                // or points the cell at another level. If it does not, the typed name must already
                // be a level, and the cell is simply set to it.
                var levels = procmethod.Components.ConcentrationLevelCollection;
                string errText = null;
                if (levels.IsShortNameUsed(level, out errText))
                {
                    var field = levels.GetByShortName(level);
                    if (field == null)
                    {
                        SetCurrentCellError(errText);
                        return false;
                    }
                    var modifiedLevel = field as ConcentrationLevel;

                    var newName = newLevelName;
                    // When the typed text finds a level whose stored short name equals that text
                    // exactly, a set command points the cell at that level. When the stored short
                    // name differs from the typed text, the typed text is kept and the code falls
                    // through to a rename of the old level.
                    var duplicateField = levels.GetByShortName(newLevelName);
                    if (duplicateField != null)
                    {
                        newLevelName = duplicateField.ShortName;
                    }

                    if (levels.IsShortNameUsed(newLevelName, out errText))
                    {
                        if (duplicateField == null)
                        {
                            // user has just entered a duplicate name
                            SetCurrentCellError(errText);
                            return false;
                        }
                        if (newName == newLevelName)
                        {
                            m_Command = CreateSetConcentrationLevelCommand(injection, level, newLevelName);
                            return true;
                        }

                        // user wants to retype in the old level name, allow it
                        newLevelName = newName;
                    }

                    // use the mapping name in case its the name was duplicate (ni11.x188)
                    var value = new ConcentrationLevelCommandValue(
                        injection, modifiedLevel.MappingName, level, newLevelName);
                    // The command built here replaces any earlier one and runs only when
                    // OnSaveChanges follows.
                    m_Command = SequenceEditorCommandBuilder.BuildRenameConcentrationLevelCommand(value);
                }
                else
                {
                    // if the value is an existing level, the new name has been set
                    if (!levels.IsShortNameUsed(newLevelName, out errText))
                    {
                        SetCurrentCellError(Resources.NewLevelMustBeCreatedFirst);
                        return false;
                    }
                    // The cell text is replaced by the level's stored short name and remembered as
                    // m_OldName. No command is prepared, so the base save just writes that text.
                    var field = levels.GetByShortName(newLevelName);
                    if (field == null)
                    {
                        SetCurrentCellError(errText);
                        return false;
                    }
                    this.ControlText = field.ShortName;
                    m_OldName = this.ControlText;
                }
            }
            catch (Exception exception)
            {
                SetCurrentCellError(exception.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Asks the collection to generate a new level name and runs the add command at once,
        /// returning the generated name. Returns null without a level collection; throws
        /// InvalidOperationException without a current injection.
        /// </summary>
        private string ExecuteAddConcentrationLevelCommand(string name)
        {
            var injection = GetCurrentInjection();
            if (injection == null) throw new InvalidOperationException(Resources.CannotFindSelectedInjection);

            var concentrationLevelCollection = GetConcentrationLevels(injection);

            if (concentrationLevelCollection == null)
            {
                return null;
            }

            var newLevelName = concentrationLevelCollection.CreateConcentrationLevelName();
            var value = new ConcentrationLevelCommandValue(
                injection, null, name, newLevelName);
            var command = SequenceEditorCommandBuilder.BuildAddConcentrationLevelCommand(value);
            this.ExecuteCommand(command);
            return newLevelName;
        }

        /// <summary>
        /// Builds, but does not run, a command that moves the injection from name to newName, with
        /// no mapping name.
        /// </summary>
        private IChangeCommand CreateSetConcentrationLevelCommand(IInjection injection, string name, string newName)
        {
            var value = new ConcentrationLevelCommandValue(
                injection, null, name, newName);
            var command = SequenceEditorCommandBuilder.BuildSetConcentrationLevelCommand(value);
            return command;
        }

        /// <summary>
        /// Used by list selection, which applies the change immediately instead of waiting for
        /// OnSaveChanges.
        /// </summary>
        private void ExecuteSetConcentrationLevelCommand(string name, string newName)
        {
            var injection = GetCurrentInjection();
            if (injection == null) throw new InvalidOperationException(Resources.CannotFindSelectedInjection);

            var command = CreateSetConcentrationLevelCommand(injection, name, newName);
            ExecuteCommand(command);
        }

        /// <summary>
        /// m_Command is cleared before the command runs, so a prepared command runs at most once
        /// even if saving is repeated.
        /// </summary>
        private void ExecuteCommand()
        {
            var cmd = m_Command;
            if (cmd != null)
            {
                m_Command = null;
                ExecuteCommand(cmd);
            }
        }

        /// <summary>
        /// Every command goes to the ChangeCommandTarget of the grid's grouping control, reached
        /// through a cast to SequenceEditorGridGroupingControl.
        /// </summary>
        private void ExecuteCommand(IChangeCommand command)
        {
            var changeCommandTarget = ((SequenceEditorGridGroupingControl)m_GridTableControl.GroupingControl).ChangeCommandTarget;
            changeCommandTarget.TryExecuteCommand(command);
        }
    }
}
