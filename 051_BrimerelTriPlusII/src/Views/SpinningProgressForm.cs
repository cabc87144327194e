namespace Brimerel.TriPlusII.Views
{
    using System.Windows.Forms;

    /// <summary>A small borderless window with a running progress bar, shown during slow calls.</summary>
    public class SpinningProgressForm : Form
    {
        public SpinningProgressForm()
        {
            ProgressBar bar = new ProgressBar();
            bar.Style = ProgressBarStyle.Marquee;
            bar.Dock = DockStyle.Fill;
            this.Controls.Add(bar);
            this.FormBorderStyle = FormBorderStyle.None;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            this.Size = new System.Drawing.Size(200, 24);
        }
    }
}
