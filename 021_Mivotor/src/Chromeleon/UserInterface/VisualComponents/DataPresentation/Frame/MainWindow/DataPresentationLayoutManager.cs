/*
 * Builds the list of pane layouts offered in the layout gallery, each pairing a name, a preview
 * image and a pane layout. On first read of Items it asks a lazily created
 * LayoutPaneCombinationManager for its gallery combinations. It then resolves each combination's
 * image by name, in a fixed search order. Both the manager and the item list are created once per
 * instance and reused after that.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

#endregion

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.MainWindow
{
	#region class ExistingLayoutItem
	
	/// <summary>
	/// Read-only bundle of a gallery entry's display name, preview image and layout. The values are
	/// fixed at construction and are not checked for null.
	/// </summary>
	internal class ExistingLayoutItem
	{
		#region Private Fields
		
		private Image			m_Image;
		private string			m_Name;
		private PaneLayoutItem	m_Layout;
		
		#endregion
		#region Public constructor
		
		public ExistingLayoutItem(string name, Image image, PaneLayoutItem layout)
		{
			m_Name			= name;
			m_Image			= image;
			m_Layout		= layout;
		}
		
		#endregion
		#region Public properties
		public Image Image
		{
			get
			{
				return m_Image;
			}
		}
		
		public string Name
		{
			get
			{
				return m_Name;
			}
		}
		
		public PaneLayoutItem Layout
		{
			get
			{
				return m_Layout;
			}
		}
		#endregion
	}
	#endregion
	#region class DataPresentationLayoutManager

	internal class DataPresentationLayoutManager
	{
		#region Private fields

		private List<ExistingLayoutItem>		m_Items;
		private LayoutPaneCombinationManager	m_LayoutPaneCombinationManager;

		#endregion

		#region Internal properties
		
		/// <summary>
		/// Created on first use. Each layout manager has its own combination manager, so each one
		/// reads the configuration file separately.
		/// </summary>
		internal LayoutPaneCombinationManager LayoutPaneCombinationManager
		{
			get
			{
				if (m_LayoutPaneCombinationManager == null)
				{
					m_LayoutPaneCombinationManager = new LayoutPaneCombinationManager();
				}
				return m_LayoutPaneCombinationManager;
			}
		}
		
		#endregion

		#region Public properties
		
		/// <summary>
		/// Only the first read builds the list. Later reads return the same instance, so changes to
		/// the configuration after that are not picked up.
		/// </summary>
		public IList<ExistingLayoutItem> Items
		{
			get
			{
			    if (m_Items == null)
			    {
			        LoadItemList();
			    }
			    return m_Items;
			}
		}

		#endregion
		#region Private Methods

		/// <summary>
		/// Get a pane layout combination image from its string
		/// </summary>
		/// <param name="name">name of the image without the extension.</param>
		/// <returns></returns>
		private static Image GetImage(string name)
		{
		    // A combination without an image attribute has a null ImageName and goes straight to
		    // the default image.
		    if (string.IsNullOrEmpty(name))
		    {
		        return DataProcessingRibbonTabs.DefaultPaneLayoutGalleryImage;
		    }

		    try
		    {
		        // First check whether a file with the name exists (name is the file name without extension)
		        string exeDir   = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		        // Search order is the .png, then the .bmp in the Images folder next to the
		        // assembly, then a resource with the same name, then the default. For example, the
		        // name "X" checks Images\X.png first.
		        string imageDir = Path.Combine(exeDir, "Images");
		        string pngPath  = Path.Combine(imageDir, name + ".png");
		        if (File.Exists(pngPath))
		        {
		            return Image.FromFile(pngPath);
		        }
		        string bmpPath = Path.Combine(imageDir, name + ".bmp");
		        if (File.Exists(bmpPath))
		        {
		            return Image.FromFile(bmpPath);
		        }

		        // If not then check the Resources
		        var imgObject = Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame.Properties.Resources.ResourceManager.GetObject(name, CultureInfo.CurrentUICulture);
		        if (imgObject != null)
		        {
		            // If the resource exists but is not an Image, this cast throws, and the catch
		            // below turns that into the default image.
		            return (Image) imgObject;
		        }
		    }
		    catch (Exception) // ignore this error
		    {
		    }
		    
		    // Reached when no file or resource matches, or when any step above threw.
		    return DataProcessingRibbonTabs.DefaultPaneLayoutGalleryImage;
		}
		private void LoadItemList()
	    {
		    m_Items = new List<ExistingLayoutItem>();

		    // Items keep the order of GalleryCombinations, which is the configuration file order
		    // with non-gallery layouts filtered out.
		    List<LayoutPaneCombination> list = LayoutPaneCombinationManager.GalleryCombinations;
	    
	    	foreach (LayoutPaneCombination combination in list)
	    	{
	    		// A missing or unreadable image falls back to the default, so one bad entry does
	    		// not stop the list from loading.
	    		var image				= GetImage(combination.ImageName);
	    		PaneLayoutItem layout	= combination.Layout;
	    		var name				= combination.Name;
	    		m_Items.Add(new ExistingLayoutItem(name, image, layout));
	    	}
        }
        #endregion


	}
	#endregion
}
