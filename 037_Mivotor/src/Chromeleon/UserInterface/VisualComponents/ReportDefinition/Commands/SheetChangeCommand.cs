using System.Diagnostics.CodeAnalysis;
using Mivotor.Common.LogicUtil.Commands;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Commands
{
  /// <summary>
  /// A change command operating on a sheet.
  /// </summary>
  /// <typeparam name="TValue">
  /// The type of the stored value.
  /// </typeparam>
  /// <typeparam name="TInverseValue">
  /// The type of the stored inverse value.
  /// </typeparam>
  public class SheetChangeCommand<TValue, TInverseValue> : ChangeCommand<TValue, TInverseValue>, ISheetChangeCommand
  {
    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="SheetChangeCommand&lt;TValue, TInverseValue&gt;"/> class.
    /// </summary>
    /// <param name="sheet">
    /// The sheet the command operates on.
    /// </param>
    /// <param name="commandId">
    /// The unique identifier of the command.
    /// </param>
    /// <param name="inverseCommandId">
    /// The unique identifier of the command's inverse.
    /// </param>
    /// <param name="name">
    /// The user-visible name of the command.
    /// </param>
    /// <param name="inverseName">
    /// The user-visible name of the command's inverse.
    /// </param>
    /// <param name="value">
    /// The value stored in the command.
    /// </param>
    /// <param name="inverseValue">
    /// The value stored in the command's  inverse.
    /// </param>
    public SheetChangeCommand(ISheetDescription sheet, string commandId, string inverseCommandId, string name, string inverseName,
      TValue value, TInverseValue inverseValue)
      : base(commandId, inverseCommandId, name, inverseName, value, inverseValue)
    {
      // Only the sheet's id is stored, not the sheet itself, so the command still finds its target
      // by id after the sheet object has been replaced.
      SheetId = sheet.Id;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SheetChangeCommand&lt;TValue, TInverseValue&gt;"/> class.
    /// </summary>
    /// <param name="changeCommandType">
    /// The type of the command.
    /// </param>
    /// <param name="sheet">
    /// The sheet the command operates on.
    /// </param>
    /// <param name="commandId">
    /// The unique identifier of the command.
    /// </param>
    /// <param name="inverseCommandId">
    /// The unique identifier of the command's inverse.
    /// </param>
    /// <param name="name">
    /// The user-visible name of the command.
    /// </param>
    /// <param name="inverseName">
    /// The user-visible name of the command's inverse.
    /// </param>
    /// <param name="value">
    /// The value stored in the command.
    /// </param>
    /// <param name="inverseValue">
    /// The value stored in the command's  inverse.
    /// </param>
    public SheetChangeCommand(ChangeCommandType changeCommandType, ISheetDescription sheet, string commandId, string inverseCommandId,
      string name, string inverseName, TValue value, TInverseValue inverseValue)
      : base(changeCommandType, commandId, inverseCommandId, name, inverseName, value, inverseValue)
    {
      SheetId = sheet.Id;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SheetChangeCommand&lt;TValue, TInverseValue&gt;"/> class.
    /// </summary>
    /// <param name="sheetId">
    /// The ID of the sheet the command operates on.
    /// </param>
    /// <param name="commandId">
    /// The unique identifier of the command.
    /// </param>
    /// <param name="inverseCommandId">
    /// The unique identifier of the command's inverse.
    /// </param>
    /// <param name="name">
    /// The user-visible name of the command.
    /// </param>
    /// <param name="inverseName">
    /// The user-visible name of the command's inverse.
    /// </param>
    /// <param name="value">
    /// The value stored in the command.
    /// </param>
    /// <param name="inverseValue">
    /// The value stored in the command's  inverse.
    /// </param>
    /// <param name="inverseCommand">
    /// The inverse of the command.
    /// </param>
    protected SheetChangeCommand(string sheetId, string commandId, string inverseCommandId, string name, string inverseName,
      TValue value, TInverseValue inverseValue, SheetChangeCommand<TInverseValue, TValue> inverseCommand)
      : base(
      commandId, inverseCommandId, name, inverseName, value, inverseValue, inverseCommand)
    {
      // Used only for building the inverse, which receives the id directly because it has no sheet
      // description.
      SheetId = sheetId;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Creates the inverse of this command.
    /// </summary>
    /// <returns>
    /// The inverse of this command.
    /// </returns>
    protected override ChangeCommand<TInverseValue, TValue> CreateInverseCommand()
    {
      // The command ids, names and values are swapped to build the inverse, while the sheet id
      // stays the same. This instance is passed in as the inverse's own inverse, so undoing and
      // redoing alternate between the same two objects.
      return new SheetChangeCommand<TInverseValue, TValue>(SheetId, InverseCommandId, CommandId, InverseName, Name,
        InverseValue, Value, this);
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the ID of the sheet the command operates on.
    /// </summary>
    /// <value>
    /// The sheet id.
    /// </value>
    public string SheetId { get; private set; }

    #endregion
  }
}
