// Written from the callers in 044 (the queue's ready check bar): a message bar controller that handles the
// user's answer itself (the bar it is assigned to is set by MessageBar.Controller).
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    public abstract class MessageBarControllerBase : MultiMessageBarController
    {
        protected MessageBarControllerBase()
            : base(null)
        {
        }

        /// <summary>The user clicked a button of the bar.</summary>
        public abstract void HandleResponse(DialogResult result);

        protected override void OnUserResponded(UserResponseEventArgs e)
        {
            base.OnUserResponded(e);
            HandleResponse(e.Response);
        }
    }
}
