using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.CommonControls.PostAcquisitionActions
{
    /// <summary>
    /// Control used to configure an abort action (it has no settings of its own).
    /// </summary>
    public sealed partial class AbortActionControl : ActionControl
    {
        /// <summary>
        /// The abort action edited by this control.
        /// </summary>
        public AbortAction Action
        {
            get { return m_Action as AbortAction; }
        }

        /// <summary>
        /// Creates a control for a new abort action.
        /// </summary>
        public AbortActionControl()
            : base(new AbortAction(), true)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Creates a control for an existing action.
        /// </summary>
        /// <param name="baseAction">The action to edit.</param>
        public AbortActionControl(IRCAction baseAction)
            : base(baseAction, false)
        {
            InitializeComponent();
        }
    }
}
