/*
 * Represents a line or other shape on a report sheet, typed by a ShapeType value. Its type name
 * comes from the enum member, and its display name comes from the enum's TypeConverter. Rendering
 * does nothing and CreateMetafile returns null. The format style gallery and MayExecute treat
 * lines differently from every other shape: a line gets five solid colored line styles and no
 * fill, while other shapes get outline and fill styles and may run the fill color command.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using Mivotor.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Mivotor.Common.Controls;
using Mivotor.Common.LogicUtil.Commands;
using Mivotor.Common.Serialization;

namespace Mivotor.Chromeleon.UserInterface.VisualComponents.ReportDefinition.SheetObjects
{
    [CmDataContract]
    internal class ShapeObject : GraphicalObject, IShapeObject, IGraphicalObject, ISheetObject, IChangeCommandTarget
    {
        protected ShapeObject()
        {
        }

        public ShapeObject(string id, ShapeType shapeType, IDataPresentationEnvironment environment)
            : base(id, shapeType)
        {
            SetEnvironment(environment);
        }

        public override string ObjectType
        {
            // This is the enum member name and does not depend on culture, unlike
            // LocalizedObjectType below.
            get { return ShapeType.ToString(); }
        }

        protected override string LocalizedObjectType
        {
            get
            {
                // The TypeConverter registered for ShapeType decides the localized text, and it is
                // looked up on every read.
                TypeConverter converter = TypeDescriptor.GetConverter(typeof(ShapeType));
                return converter.ConvertToString(ShapeType);
            }
        }

        protected override void RenderInternal(bool renderIfChanged, bool renderOnlyIfVisible)
        {
        }

        /// <summary>
        /// Returns true for every AutorepeatType and every shape type.
        /// </summary>
        public override bool SupportsAutorepeating(AutorepeatType autorepeatType)
        {
            return true;
        }

        protected override IList<FormatStyleGalleryItem> CreateFormatStyleGallery()
        {
            IList<FormatStyleGalleryItem> gallery = new List<FormatStyleGalleryItem>();
            // For a line, the gallery holds only solid colored line styles with an empty fill,
            // which matches MayExecute disabling fill color for lines. Every other shape type gets
            // three groups in this order: outline with no fill, outline with white fill, and
            // outline with color fill.
            if (ShapeType == ShapeType.Line)
            {
                gallery.Add(CreateLineStyleItem(Color.Black, Properties.Resources.LineStyle_SolidBlack));
                gallery.Add(CreateLineStyleItem(Color.Blue, Properties.Resources.LineStyle_SolidBlue));
                gallery.Add(CreateLineStyleItem(Color.Red, Properties.Resources.LineStyle_SolidRed));
                gallery.Add(CreateLineStyleItem(Color.Green, Properties.Resources.LineStyle_SolidGreen));
                gallery.Add(CreateLineStyleItem(Color.Yellow, Properties.Resources.LineStyle_SolidYellow));
            }
            else
            {
                InsertFormatStylesOutlineNoFill(gallery);
                InsertFormatStylesOutlineFillWhite(gallery);
                InsertFormatStylesOutlineColorFill(gallery);
            }
            return gallery;
        }

        private static FormatStyleGalleryItem CreateLineStyleItem(Color lineColor, string name)
        {
            // The line is passed a width of 0d, and the fill uses Color.Empty with no pattern. The
            // resource string becomes the item's name.
            return new FormatStyleGalleryItem(
                new LineFormat(lineColor, LineStyle.Solid, 0d),
                new FillFormat(Color.Empty, PatternStyle.None, Color.Empty),
                name);
        }

        public override MayExecuteResult MayExecute(IChangeCommand command)
        {
            // Disposal is checked first, so a disposed object throws even when the command is
            // null.
            if (Disposed)
            {
                throw new ObjectDisposedException(Id, string.Format(CultureInfo.CurrentCulture, Properties.Resources.ERR_CALLED_METHOD_OF_DISPOSED_OBJECT, "ShapeObject.MayExecute"));
            }

            // This check comes before the null-argument check, so a null command returns
            // ShowDisabled rather than throwing while no renderer is attached.
            if (Renderer == null)
            {
                return MayExecuteResult.ShowDisabled;
            }

            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // ShapeFillColor is decided here and never reaches the base class: a Line returns
            // ShowDisabled and any other ShapeType returns OK.
            if (command.CommandId.Equals("ShapeFillColor"))
            {
                if (ShapeType == ShapeType.Line)
                {
                    return MayExecuteResult.ShowDisabled;
                }
                return MayExecuteResult.OK;
            }

            return base.MayExecute(command);
        }

        public override Metafile CreateMetafile()
        {
            return null;
        }
    }
}
