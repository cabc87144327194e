using System;
using System.ComponentModel;
using System.Windows.Forms;
using Mivotor.Common.ReportFormula.Categories;

namespace Mivotor.Common.ReportFormula.Editor
{
    /// <summary>
    /// The base of the controls that edit the parameters of a variable call: the editor is
    /// prepared for the variable (<see cref="InitializeFor"/>), given the context the formula is
    /// computed in (<see cref="SetContext"/>), shows the parameters it is handed
    /// (<see cref="Parameters"/>) and writes the edited values into them as each change is made
    /// or when they are read. Each change the user makes raises <see cref="ParameterChanged"/>.
    /// </summary>
    public class BaseParameterEditorControl : UserControl
    {
        private static readonly string[] s_ChangeEvents = { "ValueChanged", "CheckedChanged", "CheckChanged", "SelectedIndexChanged", "TextChanged" };

        private IParameterContainer m_Parameters;
        private bool m_CanCommit = true;

        /// <summary>Raised when the user changes a parameter.</summary>
        public event EventHandler ParameterChanged;

        /// <summary>The object the formula is computed in; null before <see cref="SetContext"/>.</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IReportObject Context { get; private set; }

        /// <summary>The node of the formula that called the editor (the variable with its parameters).</summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IFormulaTreeNode TriggerFormulaNode { get; private set; }

        /// <summary>Whether the edited parameters may be taken over (the editor clears it while they are not valid).</summary>
        [DefaultValue(true)]
        public bool CanCommit
        {
            get { return m_CanCommit; }
            set
            {
                if (m_CanCommit == value)
                    return;
                m_CanCommit = value;
                EventHandler handler = CanCommitChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
            }
        }

        public event EventHandler CanCommitChanged;

        /// <summary>Whether the user may write formulas where the parameters take formulas.</summary>
        [DefaultValue(false)]
        public bool AllowFormulaCustomization { get; set; }

        /// <summary>
        /// The edited parameters: setting them shows them in the controls, then hands them to
        /// <see cref="GetValues"/>, so that an editor whose controls write each change as it is made
        /// has them before the user's changes; getting them writes the values of the controls into
        /// them first.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IParameterContainer Parameters
        {
            get
            {
                if (m_Parameters != null)
                    GetValues(m_Parameters);
                return m_Parameters;
            }
            set
            {
                m_Parameters = value;
                if (value != null)
                {
                    IsInitializing = true;
                    try
                    {
                        FillControls(value);
                    }
                    finally
                    {
                        IsInitializing = false;
                    }
                    GetValues(value);
                }
            }
        }

        /// <summary>True while the controls are being filled from the parameters.</summary>
        protected bool IsInitializing { get; private set; }

        /// <summary>Prepares the editor for a variable whose parameters are of the container type.</summary>
        public virtual void InitializeFor(IReportVariableDescription description, Type parameterContainerType)
        {
        }

        /// <summary>Sets the context and the calling node, then lets the editor adapt (<see cref="OnContextChanged"/>).</summary>
        public virtual void SetContext(IReportObject context, IFormulaTreeNode triggerFormulaNode)
        {
            Context = context;
            TriggerFormulaNode = triggerFormulaNode;
            OnContextChanged();
        }

        /// <summary>Shows the parameters in the controls.</summary>
        protected virtual void FillControls(IParameterContainer parameters)
        {
        }

        /// <summary>Writes the values of the controls into the parameters, or keeps them to write each change into as it is made.</summary>
        protected virtual void GetValues(IParameterContainer parameters)
        {
        }

        /// <summary>Called when the context has been set.</summary>
        protected virtual void OnContextChanged()
        {
        }

        /// <summary>
        /// Makes every change of the child controls (and theirs) raise <see cref="ParameterChanged"/>:
        /// the value change of <see cref="IBaseParameterEditorControlObservable"/> controls, else
        /// the first of the events ValueChanged, CheckedChanged, CheckChanged,
        /// SelectedIndexChanged and (of text boxes) TextChanged a control has; the children of other controls.
        /// </summary>
        protected void AttachEventHandlerToControls()
        {
            AttachEventHandlerToControls(Controls);
        }

        private void AttachEventHandlerToControls(Control.ControlCollection controls)
        {
            foreach (Control control in controls)
            {
                var observable = control as IBaseParameterEditorControlObservable;
                if (observable != null)
                {
                    observable.ValueChanged += OnParameterChanged;
                    continue;
                }
                var editor = control as BaseParameterEditorControl;
                if (editor != null)
                {
                    editor.ParameterChanged += OnParameterChanged;
                    continue;
                }
                if (control is Label)
                    continue;
                string eventName = null;
                foreach (string name in s_ChangeEvents)
                {
                    System.Reflection.EventInfo changeEvent = control.GetType().GetEvent(name);
                    if (changeEvent != null && changeEvent.EventHandlerType == typeof(EventHandler)
                        && (name != "TextChanged" || control is TextBoxBase))
                    {
                        changeEvent.AddEventHandler(control, new EventHandler(OnParameterChanged));
                        eventName = name;
                        break;
                    }
                }
                if (eventName == null)
                    AttachEventHandlerToControls(control.Controls);
            }
        }

        protected void OnParameterChanged()
        {
            EventHandler handler = ParameterChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        /// <summary>For the change events of the controls.</summary>
        protected void OnParameterChanged(object sender, EventArgs e)
        {
            OnParameterChanged();
        }
    }

    /// <summary>A control of an editor that tells when its value changes.</summary>
    public interface IBaseParameterEditorControlObservable
    {
        event EventHandler ValueChanged;
    }

    /// <summary>A control that edits one parameter of an automatically built editor.</summary>
    public interface IParameterControl
    {
        object Value { get; set; }

        void SetContext(IReportObject context, IFormulaTreeNode triggerFormulaNode);
    }
}
