/*
 * Shows an XML element in an embedded web browser by writing it to a temporary file and pointing
 * the browser at that file. Setting Data copies the element into an XmlDocument, passes it through
 * ConvertTextNodes, adds a UTF-8 declaration and saves it over the single temp file the form owns.
 * Dispose deletes that file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using Mivotor.Common.Utilities;
using System.Xml;

namespace Mivotor.Chromeleon.UserInterface.DiscoveryControls
{
	public class DetailsForm : Form
	{
		#region Constructors

		public DetailsForm()
		{
			InitializeComponent();
		}

		#endregion

		#region Overrides

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
		}

		#endregion

		#region Properties

		public XElement Data
		{
			get
			{
				return m_Element;
			}
			// The element must be non-null because its string form is parsed into the XmlDocument.
			// Each assignment overwrites the same file and reloads the browser, so only the latest
			// element is shown.
			set
			{
				m_Element = value;

				XmlDocument doc = new XmlDocument();				
				doc.LoadXml(m_Element.ToString());
				doc.ConvertTextNodes();

				XmlDeclaration declaration = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
				// Inserting before the document element makes the declaration the first node of
				// the saved file.
				doc.InsertBefore(declaration, doc.DocumentElement);
				
				doc.Save(m_FileName);
				m_WebBrowser.Url = new Uri(m_FileName);
			}
		}

		#endregion
		#region Methods

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}

				// Delete errors are swallowed so that disposal still reaches base.Dispose when the
				// file is locked or already gone.
				try
				{
					File.Delete(m_FileName);
				}
				catch (Exception)
				{

				}
			}
			
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetailsForm));
			this.m_WebBrowser = new System.Windows.Forms.WebBrowser();
			this.SuspendLayout();
			// 
			// m_WebBrowser
			// 
			resources.ApplyResources(this.m_WebBrowser, "m_WebBrowser");
			this.m_WebBrowser.MinimumSize = new System.Drawing.Size(20, 20);
			this.m_WebBrowser.Name = "m_WebBrowser";
			// 
			// DetailsForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.m_WebBrowser);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DetailsForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}

		private XElement m_Element;
		/// <summary>
		/// Path.GetTempFileName creates an empty, uniquely named file when the form is constructed,
		/// and that path is reused for every Data assignment.
		/// </summary>
		private readonly string m_FileName = Path.GetTempFileName();		
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.WebBrowser m_WebBrowser;		
		#endregion				
	}
}
