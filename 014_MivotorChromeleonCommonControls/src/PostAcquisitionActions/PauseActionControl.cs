using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    /// <summary>
    /// Control used to configure a pause action.
    /// </summary>
    public sealed partial class PauseActionControl : ActionControl
    {
        /// <summary>
        /// The pause action edited by this control.
        /// </summary>
        public PauseAction Action
        {
            // The cast yields null if the base holds an action of another type, such as one passed
            // to the IRCAction constructor.
            get { return m_Action as PauseAction; }
        }

        /// <summary>
        /// Creates a control for a new pause action.
        /// </summary>
        public PauseActionControl()
            : base(new PauseAction(), true)
        {
            // The true flag passed to the base marks this as a new action; the other constructor
            // passes false.
            InitializeComponent();
        }

        /// <summary>
        /// Creates a control for an existing action.
        /// </summary>
        /// <param name="baseAction">The action to edit.</param>
        public PauseActionControl(IRCAction baseAction)
            : base(baseAction, false)
        {
            InitializeComponent();
        }
    }
}
