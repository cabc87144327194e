/*
 * Adapts the inherited setup grid into a fixed layout: the constructor applies designer resources,
 * then sets fixed column widths, collapses the Option column and takes the option label from
 * resources, while Dispose releases designer components before the base cleanup.
 */
namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ElectronicReportView
{
    internal class FrozenSetupControl : Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views.SetupControl
    {
        private System.ComponentModel.IContainer components = null;

        public FrozenSetupControl()
        {
            this.InitializeComponent();
            this.GridGroupingControl.TableDescriptor.Columns["Name"].Width = 150;
            // A width of zero leaves the Option column in the table but shows none of it.
            this.GridGroupingControl.TableDescriptor.Columns["Option"].Width = 0;
            this.GridGroupingControl.TableDescriptor.Columns["Condition"].Width = 198;
            this.OptionName = Properties.Resources.SetupControl_OptionName;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            // Runs on both the disposing and the finalizer path, so base resources are released
            // either way.
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager   resources = new System.ComponentModel.ComponentResourceManager(typeof(FrozenSetupControl));
            this.SuspendLayout();
            // 
            // FrozenSetupControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "FrozenSetupControl";
            this.ResumeLayout(false);

        }
        #endregion
    }
}
