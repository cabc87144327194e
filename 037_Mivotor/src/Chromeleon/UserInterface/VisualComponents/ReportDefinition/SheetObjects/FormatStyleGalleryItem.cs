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
      private readonly string m_Name;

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

      /// <summary>An item named by its style (a line colour), pictured as a line of that colour.</summary>
      public FormatStyleGalleryItem(LineFormat lineFormat, FillFormat fillFormat, string name)
         : this(lineFormat, fillFormat, DrawLine(lineFormat))
      {
         m_Name = name;
      }

      private static Image DrawLine(LineFormat lineFormat)
      {
         var bitmap = new Bitmap(32, 24);
         using (Graphics graphics = Graphics.FromImage(bitmap))
         using (var pen = new Pen(lineFormat.Color, 2))
         {
            graphics.Clear(Color.Transparent);
            graphics.DrawLine(pen, 3, 12, 28, 12);
         }
         return bitmap;
      }

      /// <summary>The style's name (null for the items pictured only).</summary>
      public string Name
      {
         get
         {
            return m_Name;
         }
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
