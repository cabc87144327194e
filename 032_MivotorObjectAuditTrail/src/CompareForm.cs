/*
 * Defines a compare form with no controls or logic of its own. Its title, size and other layout
 * come from resources applied in InitializeComponent, which also turns on the help button. The
 * constructor sets the window icon from the Compare16x16 bitmap's icon handle.
 */
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;

namespace Mivotor.ObjectAuditTrail {
public class CompareForm : Syncfusion.Windows.Forms.Office2007Form
{

#region Fields

    private System.ComponentModel.IContainer components;

#endregion

#region Constructor

    public CompareForm()
	{
        InitializeComponent();
 		// The icon is taken from a bitmap resource, so GetHicon creates a handle and
 		// Icon.FromHandle wraps it.
 		this.Icon = System.Drawing.Icon.FromHandle(Mivotor.ObjectAuditTrail.Properties.Resources.Compare16x16.GetHicon());
	}

#endregion

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose( bool disposing )
    {
        if( disposing )
        {
            if(components != null)
            {
                components.Dispose();
            }
        }
        base.Dispose( disposing );
    }

    private void InitializeComponent()
    {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CompareForm));
            this.SuspendLayout();
            // 
            // CompareForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.HelpButton = true;
            this.Name = "CompareForm";
            this.ResumeLayout(false);

    }
}
}
