using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Mivotor.Common.Serialization
{
	/// <summary>
	/// Writes and reads drawing values: a size as its width and height, images as base64 data
	/// (bitmaps as PNG, metafiles as EMF).
	/// </summary>
	public static class CmSerializationDrawingExtensions
	{
		private const string WidthId = "Width";
		private const string HeightId = "Height";

		public static void WriteSize(this ICmSerializationTarget target, string name, Size size)
		{
			var sub = target.AddSubTarget(name);
			sub.WriteInteger(WidthId, size.Width);
			sub.WriteInteger(HeightId, size.Height);
		}

		public static bool ReadSize(this ICmSerializationSource source, string name, out Size size, bool required = true)
		{
			size = Size.Empty;
			var sub = source.GetSubSource(name, required);
			if (sub == null)
				return false;
			int width, height;
			sub.ReadInteger(WidthId, out width);
			sub.ReadInteger(HeightId, out height);
			size = new Size(width, height);
			return true;
		}

		public static void WriteBitmap(this ICmSerializationTarget target, string name, Bitmap bitmap)
		{
			using (var stream = new MemoryStream())
			{
				bitmap.Save(stream, ImageFormat.Png);
				target.WriteObject(name, stream.ToArray());
			}
		}

		public static bool ReadBitmap(this ICmSerializationSource source, string name, out Bitmap bitmap, bool required = true)
		{
			byte[] data;
			bitmap = null;
			if (!source.ReadKnownObject(name, out data, required) || data == null)
				return false;
			// Bitmap keeps reading from its stream, so the stream stays open with it.
			bitmap = new Bitmap(new MemoryStream(data));
			return true;
		}

		public static void WriteMetafile(this ICmSerializationTarget target, string name, Metafile metafile)
		{
			// The metafile is played into a new one recorded in memory, which gives its EMF data.
			using (var stream = new MemoryStream())
			{
				using (var referenceImage = new Bitmap(1, 1))
				using (var reference = Graphics.FromImage(referenceImage))
				{
					var hdc = reference.GetHdc();
					try
					{
						using (var copy = new Metafile(stream, hdc, EmfType.EmfPlusDual))
						using (var graphics = Graphics.FromImage(copy))
							graphics.DrawImage(metafile, 0, 0, metafile.Width, metafile.Height);
					}
					finally
					{
						reference.ReleaseHdc(hdc);
					}
				}
				target.WriteObject(name, stream.ToArray());
			}
		}

		public static bool ReadMetafile(this ICmSerializationSource source, string name, out Metafile metafile, bool required = true)
		{
			byte[] data;
			metafile = null;
			if (!source.ReadKnownObject(name, out data, required) || data == null)
				return false;
			metafile = new Metafile(new MemoryStream(data));
			return true;
		}
	}
}
