namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation
    {
    /// <summary>
    /// A <see cref="DataProcessingNavigationView"/> provides the user interface for the navigation inside
    /// the <see cref="DataProcessingFrame"/>.
    /// </summary>
    partial class DataProcessingNavigationView
        {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
			{
			if (disposing)
				{
                if (m_EmphasizedItemFont != null)
                    m_EmphasizedItemFont.Dispose();
                if (m_CaptionFont != null)
                    m_CaptionFont.Dispose();
                if (m_ExternalFileDataFont != null)
                    m_ExternalFileDataFont.Dispose();

                foreach (Frame.Navigator.NavigatorCaptionItem item in m_Items)
                    item.Dispose();

				if(components != null)
                    components.Dispose();
            	}

			base.Dispose(disposing);
        	}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
            {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataProcessingNavigationView));
            this.SuspendLayout();
            // 
            // DataProcessingNavigationView
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "DataProcessingNavigationView";
            this.ResumeLayout(false);

            }

        #endregion Component Designer generated code
        }
    }
