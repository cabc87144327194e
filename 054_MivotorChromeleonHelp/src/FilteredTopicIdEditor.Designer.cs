using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace Mivotor.Chromeleon.Help
{
	partial class FilteredTopicIdEditor
	{
		// Component Designer generated code
		#region Component Initialization Code
		// You should not modify this method.
		private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilteredTopicIdEditor));
            this.m_Filter = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.m_TopicList = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // m_Filter
            // 
            resources.ApplyResources(this.m_Filter, "m_Filter");
            this.m_Filter.Name = "m_Filter";
            this.m_Filter.TextChanged += new System.EventHandler(this.OnFilterTextChanged);
            this.m_Filter.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnFilterKeyDown);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // m_TopicList
            // 
            resources.ApplyResources(this.m_TopicList, "m_TopicList");
            this.m_TopicList.FormattingEnabled = true;
            this.m_TopicList.Name = "m_TopicList";
            this.m_TopicList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.OnTopicListMouseDoubleClick);
            this.m_TopicList.MouseClick += new System.Windows.Forms.MouseEventHandler(this.OnTopicListMouseClick);
            this.m_TopicList.SelectedIndexChanged += new System.EventHandler(this.OnTopicListSelectedIndexChanged);
            this.m_TopicList.MouseEnter += new System.EventHandler(this.OnTopicListMouseEnter);
            this.m_TopicList.MouseLeave += new System.EventHandler(this.OnTopicListMouseLeave);
            // 
            // FilteredTopicIdEditor
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_TopicList);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.m_Filter);
            this.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.Name = "FilteredTopicIdEditor";
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox m_Filter;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ListBox m_TopicList;
		#endregion
		
		// Clean up any resources being used.
		protected override void Dispose(bool disposing)
		{
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
