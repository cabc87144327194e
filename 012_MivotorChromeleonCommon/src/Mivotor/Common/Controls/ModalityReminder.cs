using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>Knows the modal dialog the program shows (work that must wait for it to close asks here).</summary>
    public static class ModalityReminder
    {
        /// <summary>The modal form open last in this program, null when none is open.</summary>
        public static Form ModalForm
        {
            get { return Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal && form.Visible); }
        }
    }
}
