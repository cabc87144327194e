namespace Mivotor.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
	partial class TemplateFilePickerControl
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView listView;
		private System.Windows.Forms.ColumnHeader columnName;
		private System.Windows.Forms.ColumnHeader columnType;
		private System.Windows.Forms.ColumnHeader columnComment;
		private System.Windows.Forms.ImageList largeImageList;

		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( TemplateFilePickerControl ) );
			this.listView = new System.Windows.Forms.ListView();
			this.columnName = new System.Windows.Forms.ColumnHeader();
			this.columnType = new System.Windows.Forms.ColumnHeader();
			this.columnComment = new System.Windows.Forms.ColumnHeader();
			this.largeImageList = new System.Windows.Forms.ImageList( this.components );
			this.SuspendLayout();
			// 
			// listView
			// 
			this.listView.Columns.AddRange( new System.Windows.Forms.ColumnHeader[] {
				this.columnName,
				this.columnType,
				this.columnComment} );
			resources.ApplyResources( this.listView, "listView" );
			this.listView.HideSelection = false;
			this.listView.Items.AddRange( new System.Windows.Forms.ListViewItem[] {
				( (System.Windows.Forms.ListViewItem)( resources.GetObject( "listView.Items" ) ) )} );
			this.listView.LargeImageList = this.largeImageList;
			this.listView.MultiSelect = false;
			this.listView.Name = "listView";
			this.listView.UseCompatibleStateImageBehavior = false;
			this.listView.View = System.Windows.Forms.View.Details;
			this.listView.SelectedIndexChanged += new System.EventHandler( this.OnSelectedIndexChanged );
			this.listView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler( this.OnMouseDoubleClick );
			// 
			// columnName
			// 
			resources.ApplyResources( this.columnName, "columnName" );
			// 
			// columnType
			// 
			resources.ApplyResources( this.columnType, "columnType" );
			// 
			// columnComment
			// 
			resources.ApplyResources( this.columnComment, "columnComment" );
			// 
			// largeImageList
			// 
			this.largeImageList.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			resources.ApplyResources( this.largeImageList, "largeImageList" );
			this.largeImageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// TemplateFilePickerControl
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add( this.listView );
			this.Name = "TemplateFilePickerControl";
			this.ResumeLayout( false );
		}

		#endregion
	}
}
