/*
 * Sheet object holding one image, either a bitmap or a metafile, which the renderer shows as a
 * picture. The rotate and flip commands are enabled in MayExecute and applied in Execute after the
 * base handles the command. Each of them changes the held image in place and then renders again.
 * Serialization stores a metafile under "Metafile" and any other image as a bitmap under "Image",
 * and ReadFrom looks for the same keys. CompareImageObject compares two image objects by their
 * graphical properties and, on request, pixel by pixel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;

using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Properties;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
   [CmDataContract]
   internal class ImageObject : GraphicalObject, IImageObject, ICmSerializable
   {
      #region Member variables
      /// <summary>
      /// Holds the reference passed to the constructor or read by ReadFrom. The rotate and flip
      /// methods change this image in place.
      /// </summary>
      private Image m_Image;
      #endregion

      #region Constructors and destructors
      /// <summary>
      /// Leaves m_Image null, and ReadFrom assigns it.
      /// </summary>
      [SuppressMessage("Microsoft.Maintainability", "CA1823:AvoidUnusedPrivateFields", Justification = "Cm serialization constructor.")]
      [SuppressMessage("Microsoft.CodeQuality", "IDE0051:Remove unused private members", Justification = "Cm serialization constructor.")]
      protected ImageObject()
      {
      }

      public ImageObject(string name, Image image, IDataPresentationEnvironment environment)
         : base(name, ShapeType.Image)
      {
         m_Image = image;
         SetEnvironment(environment);
      }
      #endregion

      #region IImageObject implementation

      public Image Image
      {
         get
         {
            return m_Image;
         }
      }

      public void RotateRight90()
      {
         // Rotate90FlipNone turns the image clockwise, so a 100x50 image becomes 50x100.
         m_Image.RotateFlip(RotateFlipType.Rotate90FlipNone);
         Render();
      }
      public void RotateLeft90()
      {
         // Rotate270FlipNone turns the image counterclockwise by 90 degrees.
         m_Image.RotateFlip(RotateFlipType.Rotate270FlipNone);
         Render();
      }
      public void FlipVertical()
      {
         // Rotating by 180 degrees and then flipping on X gives the image upside down, which is a
         // vertical flip.
         m_Image.RotateFlip(RotateFlipType.Rotate180FlipX);
         Render();
      }
      public void FlipHorizontal()
      {
         // RotateNoneFlipX mirrors the image left to right.
         m_Image.RotateFlip(RotateFlipType.RotateNoneFlipX);
         Render();
      }
      #endregion

      public override string ObjectType
      {
         get
         {
            return "Image";
         }
      }

      protected override string LocalizedObjectType
      {
         get
         {
            return Resources.ImageObject_DisplayName;
         }
      }

      public override bool SupportsAutorepeating(AutorepeatType autorepeatType)
      {
         // Image objects report support for every autorepeat type.
         return true;
      }

      protected override void RenderInternal(bool renderIfChanged, bool renderOnlyIfVisible)
      {
         if (Renderer != null && (!renderOnlyIfVisible || Visible))
         {
            // A metafile is passed with SizeInPoints as its size, while any other image is passed
            // without one.
            Metafile mf = m_Image as Metafile;
            if (mf != null)
            {
               Size metafileSize = SizeInPoints;
               Renderer.UpdatePicture(Id, mf, metafileSize.Width, metafileSize.Height);
            }
            else
            {
               Renderer.UpdatePicture(Id, m_Image);
            }
         }
      }

      #region Format object support
      protected override IList<FormatStyleGalleryItem> CreateFormatStyleGallery()
      {
         IList<FormatStyleGalleryItem> gallery = new List<FormatStyleGalleryItem>();

         // The gallery holds only the outline and white-fill styles added by the base helper.
         InsertFormatStylesOutlineFillWhite(gallery);

         return gallery;
      }
      #endregion

      #region Overridden implementation of IChangeCommandTarget
      public override void Execute(IChangeCommand command)
      {
         if (Disposed)
         {
            throw new System.ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ImageObject.Execute"));
         }
         if (command == null)
         {
            throw new ArgumentNullException("command");
         }
         // The base handles the command first. The four image commands are then applied, and each
         // one renders again.
         base.Execute(command);

         if (command.CommandId.Equals("RotateLeft90"))
         {
            RotateLeft90();
         }
         else if (command.CommandId.Equals("RotateRight90"))
         {
            RotateRight90();
         }
         else if (command.CommandId.Equals("FlipVertical"))
         {
            FlipVertical();
         }
         else if (command.CommandId.Equals("FlipHorizontal"))
         {
            FlipHorizontal();
         }
      }

      public override MayExecuteResult MayExecute(IChangeCommand command)
      {
         if (Disposed)
         {
            throw new System.ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ImageObject.MayExecute"));
         }
         // With no renderer, every command is hidden. This check runs before the null check, so a
         // null command then returns Hide instead of throwing.
         if (Renderer == null)
         {
            return MayExecuteResult.Hide;
         }
         if (command == null)
         {
            throw new System.ArgumentNullException("command");
         }
         MayExecuteResult res = base.MayExecute(command);
         // The image commands return OK whenever the base does not hide them, even if the base
         // gave some other non-Hide result.
         if (res != MayExecuteResult.Hide)
         {
            if (command.CommandId.Equals("RotateLeft90") ||
                command.CommandId.Equals("RotateRight90") ||
                command.CommandId.Equals("FlipVertical") ||
                command.CommandId.Equals("FlipHorizontal"))
            {
               return MayExecuteResult.OK;
            }
         }
         return res;
      }
      #endregion

      public override Metafile CreateMetafile()
      {
         // A metafile is cloned, so the caller gets its own copy. Any other image is converted by
         // GraphicsHelper.
         Metafile mf = m_Image as Metafile;
         if (mf != null)
         {
            return mf.Clone() as Metafile;
         }
         else
         {
            mf = GraphicsHelper.ConvertToMetafile(m_Image);
            return mf;
         }
      }

      #region ICmSerializable implementation

      void ICmSerializable.ReadFrom(ICmSerializationSource source)
      {
         base.ReadFrom(source);
         // A known Bitmap object under "Image" is read first, then a bitmap under the same key. If
         // the bitmap read succeeds it replaces the first result and the method returns. Otherwise
         // a metafile under "Metafile" is tried. If neither succeeds, m_Image keeps what
         // ReadKnownObject returned.
         m_Image = source.ReadKnownObject<Bitmap>("Image", false);
         Bitmap bitmapImage;
         if (source.ReadBitmap("Image", out bitmapImage, false))
         {
            m_Image = bitmapImage;
            return;
         }
         Metafile mfImage;
         if (source.ReadMetafile("Metafile", out mfImage, false))
         {
            m_Image = mfImage;
         }
      }

      void ICmSerializable.WriteTo(ICmSerializationTarget target)
      {
         base.WriteTo(target);
         // Metafiles keep their vector form under "Metafile". Any other image is copied into a new
         // Bitmap under "Image", which is the key ReadFrom reads back.
         if (Image is Metafile)
         {
            target.WriteMetafile("Metafile", Image as Metafile);
         }
         else
         {
            target.WriteBitmap("Image", new Bitmap(Image));
         }
      }

      #endregion

      public static bool CompareImageObject(IImageObject imageObjectA, IImageObject imageObjectB, bool compareImages)
      {
         if (imageObjectA == null)
         {
            throw new ArgumentNullException("imageObjectA");
         }
         if (imageObjectB == null)
         {
            throw new ArgumentNullException("imageObjectB");
         }
         // If the graphical properties differ, the result is false without looking at the images.
         if (CompareGraphicalObject(imageObjectA, imageObjectB))
         {
            if (compareImages)
            {
               // Two null images count as equal. One null image, or images of different width or
               // height, fall through to false.
               if (imageObjectA.Image != null && imageObjectB.Image != null)
               {
                  if (imageObjectA.Image.Height == imageObjectB.Image.Height &&
                      imageObjectA.Image.Width == imageObjectB.Image.Width)
                  {
                     // A 40x30 metafile, for example, is drawn into a new 40x30 bitmap, while a
                     // Bitmap image is used directly.
                     Bitmap objABitmap = imageObjectA.Image as Bitmap ?? new Bitmap(imageObjectA.Image);
                     Bitmap objBBitmap = imageObjectB.Image as Bitmap ?? new Bitmap(imageObjectB.Image);

                     // Pixels are read through Bitmap. Images that are not bitmaps are drawn
                     // into temporary bitmaps first.
                     try
                     {
                        for (int widthIndex = 0; widthIndex < imageObjectA.Image.Width; widthIndex++)
                        {
                           for (int heightIndex = 0; heightIndex < imageObjectA.Image.Height; heightIndex++)
                           {
                              // Pixels are scanned column by column, and the first differing Color
                              // returns false.
                              if (objABitmap.GetPixel(widthIndex, heightIndex) != objBBitmap.GetPixel(widthIndex, heightIndex))
                              {
                                 return false;
                              }
                           }
                        }
                        return true;
                     }
                     finally
                     {
                        // Only the temporary bitmaps are disposed. A bitmap that is an object's
                        // own image stays in use.
                        if (!ReferenceEquals(objABitmap, imageObjectA.Image))
                        {
                           objABitmap.Dispose();
                        }
                        if (!ReferenceEquals(objBBitmap, imageObjectB.Image))
                        {
                           objBBitmap.Dispose();
                        }
                     }
                  }
               }
               else if (imageObjectA.Image == null && imageObjectB.Image == null)
               {
                  return true;
               }
            }
            else
            {
               // Without compareImages, matching graphical properties are enough.
               return true;
            }
         }
         return false;
      }
   }
}
