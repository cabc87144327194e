using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Mivotor.Chromeleon.Data;

namespace Mivotor.Chromeleon.UserInterface.CommonControls.ClipboardManager
{
    /// <summary>
    /// A data object for drag and drop and the clipboard that carries data items by their URIs (and, for
    /// other programs, as files it names).
    /// </summary>
    public class VirtualFileDataObject : DataObject
    {
        private List<FileDescriptor> m_Files;
        private string[] m_WrittenFiles;

        /// <summary>
        /// A file the data object offers, named by <see cref="Name"/>; its contents are written to a stream
        /// only when a target asks for the file.
        /// </summary>
        public class FileDescriptor
        {
            public string Name { get; set; }

            public Action<System.IO.Stream> StreamContents { get; set; }
        }

        /// <summary>
        /// Whether a target may take the files in the background (false: the target waits while they are
        /// written).
        /// </summary>
        public bool IsAsynchronous { get; set; }

        /// <summary>
        /// The files the data object offers to other programs (as a file drop: they are written to a
        /// folder of their own in the temp folder when first asked for).
        /// </summary>
        public void SetData(IEnumerable<FileDescriptor> files)
        {
            m_Files = files.ToList();
            m_WrittenFiles = null;
        }

        public override object GetData(string format, bool autoConvert)
        {
            if (m_Files != null && m_Files.Count > 0 && format == DataFormats.FileDrop)
                return WriteFiles();
            return base.GetData(format, autoConvert);
        }

        public override bool GetDataPresent(string format, bool autoConvert)
        {
            return (m_Files != null && m_Files.Count > 0 && format == DataFormats.FileDrop) || base.GetDataPresent(format, autoConvert);
        }

        public override string[] GetFormats(bool autoConvert)
        {
            string[] formats = base.GetFormats(autoConvert);
            return m_Files != null && m_Files.Count > 0 && !formats.Contains(DataFormats.FileDrop)
                ? formats.Concat(new[] { DataFormats.FileDrop }).ToArray()
                : formats;
        }

        private string[] WriteFiles()
        {
            if (m_WrittenFiles == null)
            {
                string folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
                System.IO.Directory.CreateDirectory(folder);
                var written = new List<string>();
                foreach (FileDescriptor file in m_Files)
                {
                    string path = System.IO.Path.Combine(folder, file.Name);
                    using (var stream = System.IO.File.Create(path))
                    {
                        if (file.StreamContents != null)
                            file.StreamContents(stream);
                    }
                    written.Add(path);
                }
                m_WrittenFiles = written.ToArray();
            }
            return m_WrittenFiles;
        }
    }

    /// <summary>
    /// Moves data items between views by drag and drop or the clipboard: as the list of their URIs (one a
    /// line, in the format <see cref="UriListFormat"/>, and as text), with an image of their names to drag.
    /// </summary>
    public static class DragDropHelper
    {
        /// <summary>The data format holding the URIs of data items.</summary>
        public const string UriListFormat = "Chromeleon.DataItemUris";

        public static void SetUriData(DataObject dataObject, IEnumerable<Uri> uris)
        {
            string list = string.Join(Environment.NewLine, uris.Select(uri => uri.ToString()));
            dataObject.SetData(UriListFormat, list);
            dataObject.SetText(list);
        }

        public static bool GetUriDataPresent(this IDataObject data)
        {
            return data != null && data.GetDataPresent(UriListFormat);
        }

        /// <summary>The URIs in the data (null when it holds none).</summary>
        public static IEnumerable<Uri> GetUriData(this IDataObject data)
        {
            if (!GetUriDataPresent(data))
                return null;
            var list = data.GetData(UriListFormat) as string;
            if (list == null)
                return null;
            var uris = new List<Uri>();
            foreach (string line in list.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Uri uri;
                if (Uri.TryCreate(line.Trim(), UriKind.Absolute, out uri))
                    uris.Add(uri);
            }
            return uris;
        }

        /// <summary>An image listing the items' names (one a line) in the given font, to show while they are dragged.</summary>
        public static Bitmap CreatePictorialDragImage(IEnumerable<IDataItem> dataItems, Font font)
        {
            return CreatePictorialDragImage(dataItems.Select(item => new KeyValuePair<string, Bitmap>(item.Name ?? string.Empty, null)), font);
        }

        /// <summary>An image listing the names (one a line) in the given font, to show while their items are dragged.</summary>
        public static Bitmap CreateDragImage(IEnumerable<string> itemNames, Font font)
        {
            return CreatePictorialDragImage(itemNames.Select(name => new KeyValuePair<string, Bitmap>(name ?? string.Empty, null)), font);
        }

        /// <summary>An image listing the names (one a line, each after its icon where it has one) in the given font, to show while they are dragged.</summary>
        public static Bitmap CreatePictorialDragImage(IEnumerable<KeyValuePair<string, Bitmap>> namedImages, Font font)
        {
            font = font ?? Control.DefaultFont;
            List<KeyValuePair<string, Bitmap>> items = namedImages.ToList();
            int iconWidth = items.Where(item => item.Value != null).Select(item => item.Value.Width + 2).DefaultIfEmpty(0).Max();
            Size size = Size.Empty;
            foreach (var item in items)
            {
                Size text = TextRenderer.MeasureText(item.Key ?? string.Empty, font);
                int height = Math.Max(text.Height, item.Value == null ? 0 : item.Value.Height);
                size = new Size(Math.Max(size.Width, iconWidth + text.Width), size.Height + height);
            }
            var image = new Bitmap(Math.Max(1, size.Width + 4), Math.Max(1, size.Height + 4));
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(SystemColors.Window);
                int y = 2;
                foreach (var item in items)
                {
                    if (item.Value != null)
                    {
                        graphics.DrawImage(item.Value, 2, y);
                    }
                    string name = item.Key ?? string.Empty;
                    TextRenderer.DrawText(graphics, name, font, new Point(2 + iconWidth, y), SystemColors.WindowText);
                    y += Math.Max(TextRenderer.MeasureText(name, font).Height, item.Value == null ? 0 : item.Value.Height);
                }
            }
            return image;
        }

        /// <summary>
        /// Starts dragging the data from the active form; returns the effect of the drop. The image is not
        /// shown by Windows Forms (it has no drag images of its own).
        /// </summary>
        public static DragDropEffects InitiateDragDrop(DataObject dataObject, DragDropEffects allowedEffects, Image image)
        {
            Control source = Form.ActiveForm;
            if (source == null)
                return DragDropEffects.None;
            return source.DoDragDrop(dataObject, allowedEffects);
        }
    }
}
