using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Utilities;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.CustomFormulas
{
  /// <summary>
  /// Manages the custom formulas and possible sources in one application.
  /// </summary>
  public class CustomFormulaBroker : CustomFormulaSourceManager, IChangeCommandTarget
  {
    #region Constants

    /// <summary>
    /// The identifier of the <code>AddCustomFormula</code> command.
    /// </summary>
    public const string CommandIdAddCustomFormula = "AddCustomFormula";

    /// <summary>
    /// The identifier of the <code>RemoveCustomFormula</code> command.
    /// </summary>
    public const string CommandIdRemoveCustomFormula = "RemoveCustomFormula";

    /// <summary>
    /// The identifier of the <code>UpdateCustomFormula</code> command.
    /// </summary>
    public const string CommandIdUpdateCustomFormula = "UpdateCustomFormula";

    #endregion

    #region Fields

    /// <summary>
    /// A lazy cache keyed by formula name; null means stale and is rebuilt on the next query. Every
    /// change to a formula or a source sets it back to null.
    /// </summary>
    private Dictionary<string, ICustomFormulaInformation> m_CustomFormulaInformations;
    private bool m_Disposed = false;

    #endregion

    #region Properties

    /// <summary>
    /// Gets or sets the current <see cref="IUndoRedo"/> object.
    /// </summary>
    /// <value>The current UndoRedo object.</value>
    public IUndoRedo UndoRedo { get; set; }

    /// <summary>
    /// Gets or sets the current sequence.
    /// </summary>
    /// <value>The current sequence.</value>
    public ISequence Sequence { get; private set; }

    /// <summary>
    /// Gets or sets the current injection query data item.
    /// </summary>
    /// <value>The current injection query data item.</value>
    public IInjectionQueryDataItem InjectionQueryDataItem { get; private set; }

    /// <summary>
    /// Gets or sets the current manager dialog for Custom Formulas.
    /// </summary>
    /// <value>The current manager dialog for Custom Formulas.</value>
    public Form FormulasManagerDialog { get; set; }

    #endregion

    #region Construction and Destruction

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomFormulaBroker"/> class for one <see cref="ISequence"/>
    /// </summary>
    /// <param name="sequence">The sequence.</param>
    /// <param name="undoRedo">The undo-redo object.</param>
    public CustomFormulaBroker(ISequence sequence, IUndoRedo undoRedo = null) : base(sequence)
    {
      Sequence = sequence;
      UndoRedo = undoRedo;

      SubscribeEvents();
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CustomFormulaBroker"/> class for one <see cref="IInjectionQueryDataItem"/>
    /// </summary>
    /// <param name="query">One injection query data item.</param>
    /// <param name="undoRedo">The undo-redo object.</param>
    public CustomFormulaBroker(IInjectionQueryDataItem query, IUndoRedo undoRedo = null) : base(query)
    {
      UndoRedo = undoRedo;
      InjectionQueryDataItem = query;

      SubscribeEvents();
    }

    #endregion

    #region Methods

    /// <summary>
    /// Both constructors call this, so the cache is invalidated on the broker's own changes and
    /// whenever a source is registered or unregistered.
    /// </summary>
    private void SubscribeEvents()
    {
      StatusChanged += OnCustomFormulaBrokerStatusChanged;

      // The broker should "react" when the sources are changed. If a formula is created/removed in one of those source,
      // the broker should notify the subscribers. If the sources change, the formula delegate doesn't work anymore anyway, so in some
      // kind of way it's logic to notify the formulas that needs to be updated too.
      SourceRegistered += OnSourcesChanged;
      SourceUnregistered += OnSourcesChanged;
    }

    private void LoadFormulasInformation()
    {
      if (m_CustomFormulaInformations == null)
        m_CustomFormulaInformations = new Dictionary<string, ICustomFormulaInformation>();
      else
        m_CustomFormulaInformations.Clear();

      foreach (ICustomFormulaSource source in Sources.Values)
      {
        string key = CustomFormulaSourceHelper.GetSourceKey(source);

        foreach (ICustomFormula formula in source.GetCustomFormulas())
        {
          // A formula name found in a later source adds that source to the existing entry instead
          // of creating a second one.
          if (m_CustomFormulaInformations.ContainsKey(formula.Name))
          {
            var formulaInformation = m_CustomFormulaInformations[formula.Name];
            formulaInformation.Sources.Add(key);

            // Each new source is compared only with the first source holding the name, and
            // comparison stops once a difference is found. Sources A, B and C with A equal to B
            // but C different give ambiguous after C.
            if (formulaInformation.IsAmbiguous == false)
              formulaInformation.IsAmbiguous = CheckIfAmbiguous(formula.Name, formulaInformation.Sources.First(), key);
          }
          else
          {
            var information = new CustomFormulaInformation(formula.Name);
            information.Sources.Add(key);

            m_CustomFormulaInformations.Add(formula.Name, information);
          }
        }
      }
    }

    /// <summary>
    /// Returns false when either source or either formula cannot be found, so a missing entry never
    /// marks a name as ambiguous.
    /// </summary>
    private bool CheckIfAmbiguous(string name, string source, string otherSource)
    {
      ICustomFormulaSource firstSource = GetSource(source);
      ICustomFormulaSource secondSource = GetSource(otherSource);

      if (firstSource == null || secondSource == null)
        return false;

      ICustomFormula firstFormula = firstSource.GetCustomFormula(name);
      ICustomFormula secondFormula = secondSource.GetCustomFormula(name);

      if (firstFormula == null || secondFormula == null)
        return false;

      return !firstFormula.Equals(secondFormula);
    }



    private void PerformAdd(ICustomFormula formula, string source)
    {
      if (formula == null)
        throw new ArgumentNullException("formula");

      // An unknown source key is ignored silently, and no status change is raised.
      ICustomFormulaSource formulaSource = GetSource(source);

      if (formulaSource == null)
        return;

      bool added = formulaSource.AddCustomFormula(formula);

      // StatusChanged is raised only when the source reports a real change, and the broker's own
      // handler then clears the cache.
      if (added)
        RaiseStatusChanged(CommandIdAddCustomFormula);
    }

    private void PerformRemove(string formulaName, string source)
    {
      ICustomFormulaSource formulaSource = GetSource(source);

      if (formulaSource == null)
        return;

      bool removed = formulaSource.RemoveCustomFormula(formulaName);

      if (removed)
        RaiseStatusChanged(CommandIdRemoveCustomFormula);
    }

    private void PerformUpdate(ICustomFormula formula, string source)
    {
      ICustomFormulaSource formulaSource = GetSource(source);

      if (formulaSource == null)
        return;

      bool updated = formulaSource.UpdateCustomFormula(formula);

      if (updated)
        RaiseStatusChanged(CommandIdUpdateCustomFormula);
    }

    /// <summary>
    /// Changes made inside one source also make the cached formula information stale.
    /// </summary>
    protected override void OnSourceChanged(object sender, CustomFormulaSourceChangedEventArgs e)
    {
      base.OnSourceChanged(sender, e);

      m_CustomFormulaInformations = null;
    }

    private void RemoveCustomFormulaFromAllSources(string formulaName)
    {
      // The removals below are wrapped in one scope so that they undo as a single step. Each
      // command is run directly here and then passed to AddCommand.
      if (UndoRedo != null)
        UndoRedo.BeginCommandScope(Resources.CustomFormula_CommandRemoveCustomFormula_Name,
          Resources.CustomFormula_CommandRemoveCustomFormula_Name);

      foreach (ICustomFormulaSource source in Sources.Values)
      {
        ICustomFormula formula = source.GetCustomFormula(formulaName);

        if (formula != null)
        {
          string key = CustomFormulaSourceHelper.GetSourceKey(source);

          IChangeCommand command = CreateRemoveCustomFormulaCommand(formula, key);

          if (command != null)
          {
            Execute(command);

            if (UndoRedo != null)
              UndoRedo.AddCommand(command, this);
          }
        }
      }

      if (UndoRedo != null)
        UndoRedo.EndCommandScope();
    }

    private void RemoveCustomFormulaFromSpecificSource(string formulaName, string source)
    {
      ICustomFormulaSource formulaSource = GetSource(source);

      if (formulaSource == null)
        return;

      ICustomFormula formula = formulaSource.GetCustomFormula(formulaName);

      if (formula == null)
        return;

      IChangeCommand command = CreateRemoveCustomFormulaCommand(formula, source);

      if (command == null)
        return;

      Execute(command);

      if (UndoRedo != null)
        UndoRedo.AddCommand(command, this);
    }

    private void UpdateCustomFormulaInSpecificSource(ICustomFormula formula, string source)
    {
      IChangeCommand command = CreateUpdateCustomFormulaCommand(formula, source);

      if (command == null)
        return;

      Execute(command);

      if (UndoRedo != null)
        UndoRedo.AddCommand(command, this);
    }

    private void UpdateCustomFormulaInAllSources(ICustomFormula formula)
    {
      if (UndoRedo != null)
        UndoRedo.BeginCommandScope(Resources.CustomFormula_CommandUpdateCustomFormula_Name,
          Resources.CustomFormula_CommandUpdateCustomFormula_Name);

      // Sources that lack the formula get no command, so an update never turns into an add.
      foreach (ICustomFormulaSource source in Sources.Values)
      {
        // We need to be sure we update the formula in a source only if the 
        // formula exist in the source, otherwise, it will cause problems in command handling.
        ICustomFormula formulaToUpdate = source.GetCustomFormula(formula.Name);

        if (formulaToUpdate != null)
        {
          string key = CustomFormulaSourceHelper.GetSourceKey(source);

          // The command stores the formula each source held before the update, so undo puts each
          // source's own version back.
          IChangeCommand command = CreateUpdateCustomFormulaCommand(formula, key);

          if (command != null)
          {
            Execute(command);

            if (UndoRedo != null)
              UndoRedo.AddCommand(command, this);
          }
        }
      }

      if (UndoRedo != null)
        UndoRedo.EndCommandScope();
    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Adds the given custom formula to the data item in the given custom formula source.
    /// </summary>
    /// <param name="formula">The custom formula.</param>
    /// <param name="source">The custom formula source.</param>
    public void AddCustomFormula(ICustomFormula formula, string source)
    {
      if (formula == null)
        throw new ArgumentNullException("formula");

      IChangeCommand command = CreateAddCustomFormulaCommand(formula, source);

      if (command == null)
        return;

      Execute(command);

      if (UndoRedo != null)
        UndoRedo.AddCommand(command, this);
    }

    /// <summary>
    /// Removes the custom formula from the given source.
    /// </summary>
    /// <param name="formulaName">Name of the custom formula.</param>
    /// <param name="source">The custom formula source.</param>
    public void RemoveCustomFormula(string formulaName, string source = null)
    {
      // A null or empty source means every source that holds the name.
      if (string.IsNullOrEmpty(source))
      {
        RemoveCustomFormulaFromAllSources(formulaName);

        return;
      }

      RemoveCustomFormulaFromSpecificSource(formulaName, source);
    }

    /// <summary>
    /// Gets the custom formula of the selected source.
    /// </summary>
    /// <param name="formulaName">Name of the custom formula.</param>
    /// <param name="source">The custom formula source.</param>
    /// <returns>The custom formula.</returns>
    public ICustomFormula GetCustomFormula(string formulaName, string source)
    {
      ICustomFormulaSource formulaSource = GetSource(source);

      if (formulaSource == null)
        return null;

      return formulaSource.GetCustomFormula(formulaName);
    }

    /// <summary>
    /// Updates the custom formula in the given source.
    /// If there is no source specified, updates the custom formula in all sources.
    /// If there is no sources specified at all or there is no match in formula names, does nothing.
    /// </summary>
    /// <param name="formula">The custom formula.</param>
    /// <param name="source">The custom formula source (optional).</param>
    public void UpdateCustomFormula(ICustomFormula formula, string source = null)
    {
      if (formula == null)
        throw new ArgumentNullException("formula");

      if (string.IsNullOrEmpty(source))
      {
        UpdateCustomFormulaInAllSources(formula);

        return;
      }

      UpdateCustomFormulaInSpecificSource(formula, source);
    }

    /// <summary>
    /// Gets the information of all custom formulas updated in current sources.
    /// </summary>
    /// <returns>A collection of the information of custom formulas.</returns>
    public IEnumerable<ICustomFormulaInformation> GetFormulasInformation()
    {
      // Rebuilds the cache when it is stale; the returned view is the live dictionary's values and
      // can change after the next rebuild.
      if (m_CustomFormulaInformations == null)
        LoadFormulasInformation();

      return m_CustomFormulaInformations.Values;
    }

    /// <summary>
    /// Indicates whether there is any custom formula with the given name exists in all sources or in 
    /// the specific source, if provided.
    /// </summary>
    /// <param name="formulaName">Name of the custom formula.</param>
    /// <param name="source">The custom formula source.</param>
    /// <returns>True if a custom formula with the given information was found, false otherwise.</returns>
    public bool ExistsFormula(string formulaName, string source = null)
    {
      if (m_CustomFormulaInformations == null)
        LoadFormulasInformation();

      if (m_CustomFormulaInformations.ContainsKey(formulaName))
      {
        // With a source given, the name must be listed under that exact key (case-sensitive);
        // without one, any source will do.
        if (!string.IsNullOrEmpty(source))
          return m_CustomFormulaInformations[formulaName].Sources.Any(s => s == source);

        return true;
      }

      return false;
    }

    #endregion

    #region Events

    private void OnCustomFormulaBrokerStatusChanged(object sender, StatusChangedEventArgs e)
    {
      m_CustomFormulaInformations = null;
    }

    private void OnSourcesChanged(object sender, EventArgs eventArgs)
    {
      // If there's any change in the sources we need to reload the information.
      m_CustomFormulaInformations = null;
    }

    #endregion

    #region IDisposable Members

    protected override void Dispose(bool disposing)
    {
      if (!m_Disposed)
      {
        // Handlers are detached only on an explicit dispose; the base dispose always runs, even on
        // a repeated call.
        if (disposing)
        {
          StatusChanged -= OnCustomFormulaBrokerStatusChanged;
          SourceRegistered -= OnSourcesChanged;
          SourceUnregistered -= OnSourcesChanged;
        }

        m_Disposed = true;
      }

      base.Dispose(disposing);
    }

    #endregion

    #region IChangeCommandTarget Members

    /// <summary>
    /// Executes the specified command.
    /// </summary>
    /// <param name="command">The command.</param>
    public void Execute(IChangeCommand command)
    {
      // Each command carries a Tuple of formula and source key; an unknown id is ignored without
      // error.
      switch (command.CommandId)
      {
        case CommandIdAddCustomFormula:
          var value = ((ChangeCommand<Tuple<ICustomFormula, string>>)command).Value;

          PerformAdd(value.Item1, value.Item2);

          break;
        case CommandIdRemoveCustomFormula:
          var outValue = ((ChangeCommand<Tuple<ICustomFormula, string>>)command).Value;

          // Remove needs only the name, but the whole formula is kept so that the inverse add can
          // restore it on undo.
          PerformRemove(outValue.Item1.Name, outValue.Item2);

          break;
        case CommandIdUpdateCustomFormula:
          var innerValue = ((ChangeCommand<Tuple<ICustomFormula, string>>)command).Value;

          PerformUpdate(innerValue.Item1, innerValue.Item2);

          break;
      }
    }

    /// <summary>
    /// Determines whether this instance can execute the specified command at the moment.
    /// </summary>
    /// <param name="command">The command.</param>
    public MayExecuteResult MayExecute(IChangeCommand command)
    {
      switch (command.CommandId)
      {
        case CommandIdAddCustomFormula:
        case CommandIdRemoveCustomFormula:
        case CommandIdUpdateCustomFormula:
          return MayExecuteResult.OK;
        default:
          return MayExecuteResult.Hide;
      }
    }

    /// <summary>
    /// Queries the status.
    /// </summary>
    /// <param name="statusId">The status id.</param>
    /// <param name="parameter">The parameter.</param>
    /// <returns>The status information.</returns>
    public object QueryStatus(string statusId, object parameter)
    {
      return null;
    }

    #endregion

    #region INotifyStatusChanged Members

    /// <summary>
    /// Occurs when the status of the an object changed.
    /// </summary>
    public event EventHandler<StatusChangedEventArgs> StatusChanged;

    private void RaiseStatusChanged(string statusId)
    {
      if (StatusChanged != null)
        StatusChanged(this, new StatusChangedEventArgs(statusId));
    }

    #endregion

    #region Creating Commands

    private IChangeCommand CreateAddCustomFormulaCommand(ICustomFormula formula, string source)
    {
      ICustomFormulaSource formulaSource = GetSource(source);

      if (formulaSource == null)
        return null;

      var value = new Tuple<ICustomFormula, string>(formula, source);

      // Add and remove are each other's inverse and share the same value, so undoing an add
      // removes the same formula from the same source.
      return new ChangeCommand<Tuple<ICustomFormula, string>>(CommandIdAddCustomFormula,
                                                              CommandIdRemoveCustomFormula,
                                                              Resources.CustomFormula_CommandAddCustomFormula_Name,
                                                              Resources.CustomFormula_CommandAddCustomFormula_Name, value, value);
    }

    private IChangeCommand CreateRemoveCustomFormulaCommand(ICustomFormula formula, string source)
    {
      ICustomFormulaSource formulaSource = GetSource(source);

      if (formulaSource == null)
        return null;

      var value = new Tuple<ICustomFormula, string>(formula, source);

      return new ChangeCommand<Tuple<ICustomFormula, string>>(CommandIdRemoveCustomFormula,
        CommandIdAddCustomFormula, Resources.CustomFormula_CommandRemoveCustomFormula_Name,
        Resources.CustomFormula_CommandRemoveCustomFormula_Name, value, value);
    }

    private IChangeCommand CreateUpdateCustomFormulaCommand(ICustomFormula newFormula, string source)
    {
      ICustomFormulaSource formulaSource = GetSource(source);

      if (formulaSource == null)
        return null;

      // Returns null when the formula is not yet in the source, so callers do nothing rather than
      // record an update that cannot be undone.
      ICustomFormula oldFormula = formulaSource.GetCustomFormula(newFormula.Name);

      if (oldFormula == null)
        return null;

      var oldValue = new Tuple<ICustomFormula, string>(oldFormula, source);
      var newValue = new Tuple<ICustomFormula, string>(newFormula, source);

      // The inverse is another update that carries the old formula.
      return new ChangeCommand<Tuple<ICustomFormula, string>>(CommandIdUpdateCustomFormula,
        CommandIdUpdateCustomFormula, Resources.CustomFormula_CommandUpdateCustomFormula_Name,
        Resources.CustomFormula_CommandUpdateCustomFormula_Name, newValue, oldValue);
    }

    #endregion
  }
}
