using System.Linq;
using System.Windows.Forms;

namespace Mivotor.Common.Controls
{
    /// <summary>Knows the modal dialog the program shows (work that must wait for it to close asks here).</summary>
    public static class ModalityReminder
    {
        private static Timer s_Timer;

        /// <summary>
        /// Starts reminding the user of an open modal form: while checking, the modal form is brought to the
        /// front whenever another form of the program is active (005 starts it, 044 pauses it around its own dialogs).
        /// </summary>
        public static void StartChecking()
        {
            if (s_Timer == null)
            {
                s_Timer = new Timer { Interval = 500 };
                s_Timer.Tick += (sender, e) =>
                {
                    Form modal = ModalForm;
                    Form active = Form.ActiveForm;
                    if (modal != null && active != null && active != modal && !active.Modal)
                        modal.Activate();
                };
            }
            s_Timer.Start();
        }

        public static void StopChecking()
        {
            if (s_Timer != null)
                s_Timer.Stop();
        }

        /// <summary>The modal form open last in this program, null when none is open.</summary>
        public static Form ModalForm
        {
            get { return Application.OpenForms.Cast<Form>().LastOrDefault(form => form.Modal && form.Visible); }
        }
    }
}
