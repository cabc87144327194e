/*
 * Displays the Cm6 history of one cached data item in a form filled by a history control. Show
 * looks the item up by URI, titles the window with the parent and item names, loads the history
 * and then shows the form. When the item is a parent, its own entries are merged with those of
 * every child, and injection children contribute only entries whose object moniker is not a
 * sequence. RefreshObjectAuditTrailView does nothing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms;
using Mivotor.Chromeleon.Data;
using Mivotor.Chromeleon.Data.Chromeleon6DataAccess;

namespace Mivotor.ObjectAuditTrail {
public class Cm6HistoryDialog:Syncfusion.Windows.Forms.Office2007Form, IObjectAuditTrailWindow
{

#region Fields

	private Cm6HistoryControl m_HistoryControl;

    private System.ComponentModel.IContainer components;

#endregion

#region Constructor

    public Cm6HistoryDialog()
	{
        InitializeComponent();
		
        // The history control is added after InitializeComponent so that it fills the form's
        // client area.
        m_HistoryControl = new Cm6HistoryControl();
        m_HistoryControl.Dock= DockStyle.Fill;
        Controls.Add(m_HistoryControl);
       
        this.Icon = Mivotor.ObjectAuditTrail.Properties.Resources.ObjectAuditTrailIcon;
	}


#endregion

#region IObjectAuditTrailWindow implementation

    public Form Window
    {
        get { return this; }
    }

	public void Show(Uri itemUri)
	{
		if (itemUri == null)
		{
			throw new ArgumentNullException("itemUri");
		}
		
		// An item missing from the cache, or a null item, still reaches this.Show below; the title
		// and history then keep their earlier values.
		if (Mivotor.Chromeleon.Data.ItemCache.Exists(itemUri))
		{
			IDataItem dataItem = Mivotor.Chromeleon.Data.ItemCache.GetItem(itemUri);
			
			if (dataItem != null)
			{
			    string parentName;
			    string dataItemName;
				// The recycle bin has no parent name, so its title ends in a backslash followed by
				// its display name.
				if (RecycleBin.IsRecycleBin(dataItem))
				{
					dataItemName = RecycleBin.DisplayName;
					parentName = string.Empty;
				}
				else
				{
					dataItemName = dataItem.Name;
                    parentName = ((dataItem.Parent != null) ? dataItem.Parent.Name : string.Empty);
				}
				
                // For example, parent "Data" and item "Run1" give the title "Chromeleon 6 History
                // - Data\Run1".
                this.Text = string.Format("{0} - {1}\\{2}", "Chromeleon 6 History", parentName, dataItemName);
			
				LoadHistoryOf(dataItem);
			}
		}

        this.Show();
	}

#endregion

#region Methods
	
	private void LoadHistoryOf(IDataItem dataItem)
	{
		if (dataItem == null)
		{
            m_HistoryControl.History = null;
			return;
		}
		
		IParentItem parentDataItem = (dataItem as IParentItem);
		
		// An item that is not a parent shows only its own history, passed through without copying.
		if (parentDataItem == null)
		{
            m_HistoryControl.History = dataItem.Cm6History;
			return;
		}
		
        // Add the Cm6 history of the parent item.
        List<ICm6HistoryEntry> totalHistory = new List<ICm6HistoryEntry>(dataItem.Cm6History);
        foreach (IDataItem childItem in parentDataItem.Children)
		{
            IInjection injection = (childItem as IInjection);
            if (injection != null)
            {
                if (injection.Cm6History != null)
                {
                    foreach (ICm6HistoryEntry entry in injection.Cm6History)
                    {
                        Chromeleon6Moniker moniker = new Chromeleon6Moniker(entry.Object);
                        // Injection entries whose object moniker marks a sequence are dropped; the
                        // injection's other entries are kept.
                        if (!moniker.IsSequence)
                        {
                            totalHistory.Add(entry);
                        }
                    }
                }
            }
            else
            {
                // A child that is not an injection adds all of its entries, and AddRange throws if
                // that history is null.
                totalHistory.AddRange(childItem.Cm6History);
            }
        }

        m_HistoryControl.History = totalHistory;
	}

    public void RefreshObjectAuditTrailView()
    {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Cm6HistoryDialog));
            this.SuspendLayout();
            // 
            // Cm6HistoryDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "Cm6HistoryDialog";
            this.ResumeLayout(false);

    }

}
}
