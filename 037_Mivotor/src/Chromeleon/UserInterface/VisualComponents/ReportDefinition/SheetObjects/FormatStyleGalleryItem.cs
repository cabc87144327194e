using System.Drawing;

using Mivotor.Common.Controls;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
   /// <summary>
   /// The class provides data for the format style gallery.
   /// </summary>
   public class FormatStyleGalleryItem
   {
      private readonly LineFormat m_LineFormat;
      private readonly FillFormat m_FillFormat;
      private readonly Image m_Image;

      /// <summary>
      /// Holds one gallery entry: a line format, a fill format and its preview image. Any argument
      /// may be null; nothing is checked.
      /// </summary>
      public FormatStyleGalleryItem(LineFormat lineFormat, FillFormat fillFormat, Image image)
      {
         m_LineFormat = lineFormat;
         m_FillFormat = fillFormat;
         m_Image = image;
      }

      public FillFormat FillFormat
      {
         get
         {
            return m_FillFormat;
         }
      }
      public LineFormat LineFormat
      {
         get
         {
            return m_LineFormat;
         }
      }
      public Image Image
      {
         get
         {
            return m_Image;
         }
      }
   }
}
