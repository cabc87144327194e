using System;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.DDK.V2.Symbols.Client;

namespace Mivotor.Chromeleon.DDK.V2.InstrumentMethodEditor.Components
{
  /// <summary>Something that can carry a constraint error (a value the page rejects).</summary>
  public interface ISupportConstraintError
  {
    ConstraintError ConstraintError { get; }
  }

  public class ConstraintError
  {
    public string Error { get; private set; }
    public event EventHandler Changed;

    public void SetError(string error)
    {
      Error = error;
      Changed?.Invoke(this, EventArgs.Empty);
    }

    public void ResetError()
    {
      SetError(null);
    }
  }

  /// <summary>A control that edits the property step of one symbol of its page's component.</summary>
  public interface IPropertyStepControl
  {
    string SymbolPath { get; set; }
    PropertyStepController Controller { get; }
  }

  /// <summary>
  /// Connects a property step control with the method: the step that sets SymbolPath (relative to the page
  /// component's symbol) in the instrument set-up. A value the user picks creates the step when there is none.
  /// </summary>
  public class PropertyStepController
  {
    private readonly Control m_Control;
    private readonly Action<object> m_Show;
    private readonly ErrorProvider m_ErrorProvider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
    private IEditorComponent m_Component;
    private IPropertyStep m_Step;
    private bool m_Loading;

    internal PropertyStepController(Control control, Action<object> show)
    {
      m_Control = control;
      m_Show = show;
    }

    public IProperty Symbol { get; private set; }

    /// <summary>The value of the control's step, or null while the method has no step for the symbol.</summary>
    public ISymbolValue SymbolValue
    {
      get { return m_Step == null ? null : m_Step.SymbolValue; }
    }

    /// <summary>Binds every property step control under root to the component's symbol and method.</summary>
    public static void BindControls(Control root, IEditorComponent component)
    {
      foreach (Control control in root.Controls)
      {
        var stepControl = control as IPropertyStepControl;
        if (stepControl != null)
          stepControl.Controller.Bind(component, stepControl.SymbolPath);
        BindControls(control, component);
      }
    }

    internal void Bind(IEditorComponent component, string symbolPath)
    {
      m_Component = component;
      Symbol = component.Symbol.Child(symbolPath) as IProperty;
      ITimeStep setup = component.EditMethod.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.InstrumentSetup, false);
      m_Step = setup == null || Symbol == null ? null
        : setup.SymbolSteps.OfType<IPropertyStep>().FirstOrDefault(step => step.Symbol.Path == Symbol.Path);
      if (m_Step != null)
        m_Step.SymbolValue.ConstraintError.Changed += ConstraintError_Changed;
      m_Loading = true;
      try
      {
        m_Show(m_Step == null ? null : m_Step.SymbolValue.BindingValue);
      }
      finally
      {
        m_Loading = false;
      }
    }

    /// <summary>Stores the value the user picked in the step (created in the instrument set-up when missing).</summary>
    internal void Write(object value)
    {
      if (m_Loading || m_Component == null || Symbol == null)
        return;
      IEditMethod method = m_Component.EditMethod;
      if (m_Step == null)
      {
        m_Step = (IPropertyStep)method.CreateStep(Symbol, m_Component);
        method.Stages.GetFirstTimeStepOfStage(SeparationMethodStage.InstrumentSetup, true).SymbolSteps.Add(m_Step);
        m_Step.SymbolValue.ConstraintError.Changed += ConstraintError_Changed;
      }
      m_Step.SymbolValue.BindingValue = value;
      method.SetModified();
    }

    private void ConstraintError_Changed(object sender, EventArgs e)
    {
      m_ErrorProvider.SetError(m_Control, ((ConstraintError)sender).Error ?? string.Empty);
    }
  }
}
