namespace Brimerel.TriPlusII.Views
{
    using System;
    using System.Windows.Forms;
    using Brimerel.TriPlusII.Utilities;

    /// <summary>
    /// Asks for the audit trail comment of a save. Callers read DialogResult and MainControl.Text
    /// after the dialog returns; the dialog only hides, so it can be shown again.
    /// </summary>
    public class AuditCommentDialog : Form
    {
        public string DeviceName = "Autosampler";
        private TextBox textBoxComment;

        public AuditCommentDialog()
        {
            Label label = new Label();
            label.Text = ResourceUtility.GetString("AuditCommentDialog_EnterComment");
            label.Dock = DockStyle.Top;
            this.textBoxComment = new TextBox();
            this.textBoxComment.Multiline = true;
            this.textBoxComment.Dock = DockStyle.Fill;
            this.Controls.Add(this.textBoxComment);
            this.Controls.Add(label);
            this.Controls.Add(DialogButtons.Create(this));
            this.Size = new System.Drawing.Size(400, 220);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
        }

        protected override void OnLoad(EventArgs e)
        {
            this.Text = this.DeviceName;
            base.OnLoad(e);
        }

        public TextBox MainControl
        {
            get { return this.textBoxComment; }
        }
    }

    /// <summary>
    /// The OK and Cancel buttons of the dialogs built in code; both only hide the form. OK does
    /// nothing while accept (when given) returns false.
    /// </summary>
    internal static class DialogButtons
    {
        public static FlowLayoutPanel Create(Form form, Func<bool> accept = null)
        {
            FlowLayoutPanel panel = new FlowLayoutPanel();
            panel.FlowDirection = FlowDirection.RightToLeft;
            panel.Dock = DockStyle.Bottom;
            panel.Height = 35;
            Button cancel = new Button();
            cancel.Name = "buttonCancel";
            cancel.Text = "Cancel";
            cancel.Click += delegate { form.DialogResult = DialogResult.Cancel; form.Hide(); };
            Button ok = new Button();
            ok.Name = "buttonOK";
            ok.Text = "OK";
            ok.Click += delegate
            {
                if (accept != null && !accept())
                    return;
                form.DialogResult = DialogResult.OK;
                form.Hide();
            };
            panel.Controls.Add(cancel);
            panel.Controls.Add(ok);
            form.AcceptButton = ok;
            form.CancelButton = cancel;
            return panel;
        }
    }
}
