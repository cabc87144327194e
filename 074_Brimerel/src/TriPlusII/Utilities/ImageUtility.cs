/*
 * Supplies images for the UI: a shared ImageList of injection-mode pictures and a left arrow,
 * filled from resources on first use and looked up by key. It also has helpers that load resource
 * images and make one color transparent. Transparency is applied to the Bitmap object in place.
 */
using System;
using System.Drawing;

namespace Brimerel.TriPlusII.Utilities
{
    public class ImageUtility
    {
        static object m_lock = new object();
        private static System.Windows.Forms.ImageList m_ImageList = null;
        public static System.Windows.Forms.ImageList ImageList
        {
            get
            {
                // The lock makes concurrent first reads run InitImageList once; later reads just
                // return the list.
                lock(m_lock)
                {
                if (m_ImageList == null)
                    InitImageList();
                }
                return m_ImageList;
            }
        }

        /// <summary>
        /// Only Bitmap images are changed; other Image kinds are left as they are, and the ref
        /// argument is never reassigned.
        /// </summary>
        public static void MakeTransparent( ref Image image, Color color )
        {
            if ( image is Bitmap )
            {
                ( (Bitmap) image ).MakeTransparent( color );
            }
        }

        /// <summary>
        /// Image retrieving from id
        /// </summary>
        /// <param name="id"></param>
        /// <returns>Image</returns>
        public static Image GetImage(string id)
        {
            // An unknown key gives null from the ImageList key indexer.
            Image image = ImageList.Images[id];
            return image;
        }

        public static Image GetImage( string id, Color transparentColor )
        {
            Image image = ImageList.Images[id];
            if ( image is Bitmap )
                ( (Bitmap) image ).MakeTransparent( transparentColor );
            return image;
        }

        /// <summary>
        /// Same as the two-argument GetImage, but takes the image straight from ResourceUtility
        /// instead of the cached list.
        /// </summary>
        public static Image GetImageFromResource(string id, Color transparentColor)
        {
            Image image = ResourceUtility.GetImage(id);
            if (image is Bitmap)
                ((Bitmap)image).MakeTransparent(transparentColor);
            return image;
        }

        private static void InitImageList()
        {
            try
            {
                // The list is assigned before any image is added. If a resource load throws, the
                // error is logged and the partly filled list is kept and not rebuilt.
                m_ImageList = new System.Windows.Forms.ImageList( );
                m_ImageList.Images.Add( "InjectionMode_Basic", ResourceUtility.GetImage( "InjectionMode_Basic_Image" ) );
                m_ImageList.Images.Add( "InjectionMode_Internal_Standard_Post", ResourceUtility.GetImage( "InjectionMode_Internal_Standard_Post_Image" ) );

                m_ImageList.Images.Add("InjectionMode_Internal_Standard_Double", ResourceUtility.GetImage("InjectionMode_Internal_Standard_Double_Image"));
                
                m_ImageList.Images.Add( "InjectionMode_Needle_Solvent_Wash", ResourceUtility.GetImage( "InjectionMode_Needle_Solvent_Wash_Image" ) );
                m_ImageList.Images.Add( "InjectionMode_Solvent_Flush_Post", ResourceUtility.GetImage( "InjectionMode_Solvent_Flush_Post_Image" ) );

                m_ImageList.Images.Add("InjectionMode_Solvent_Flush_Double", ResourceUtility.GetImage("InjectionMode_Solvent_Flush_Double_Image"));
                
                m_ImageList.Images.Add( "InjectionMode_Enrichment", ResourceUtility.GetImage( "InjectionMode_Enrichment_Image" ) );
                m_ImageList.Images.Add( "InjectionMode_Enrichment_Needle_Solvent_Wash", ResourceUtility.GetImage( "InjectionMode_Enrichment_Needle_Solvent_Wash_Image" ) );
                // These keys are what GetImage callers must pass. Each maps to a resource name
                // with an _Image suffix, except LeftArrow, which uses the same name for both.
                m_ImageList.Images.Add("LeftArrow", ResourceUtility.GetImage("LeftArrow"));

            }
            catch ( Exception ex )
            {
                LogUtility.LogError( ex );
            }
        }

    }
}
