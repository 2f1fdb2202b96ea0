using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Ravioli.ArchiveInterface;

namespace Ravioli.Plugins
{
	/// <summary>
	/// Windows Bitmap images: loaded and saved through System.Drawing, and detected by the
	/// "BM" header with the file size at offset 2.
	/// </summary>
	public class BmpImage : IImageLoader, IImageSaver, IFileDetector
	{
		/// <inheritdoc/>
		public string TypeName {
			get { return "Windows Bitmap"; }
		}

		/// <inheritdoc/>
		public string[] Extensions {
			get { return new string[] { ".bmp" }; }
		}

		/// <inheritdoc/>
		public string Category {
			get { return "Images"; }
		}

		/// <inheritdoc/>
		public byte[] Signature {
			get { return new byte[] { (byte)'B', (byte)'M' }; }
		}

		/// <inheritdoc/>
		public Image LoadImage(Stream stream)
		{
			using (Image image = Image.FromStream(stream)) {
				return new Bitmap(image);
			}
		}

		/// <inheritdoc/>
		public void SaveImage(Image image, Stream stream)
		{
			image.Save(stream, ImageFormat.Bmp);
		}

		/// <inheritdoc/>
		public long Detect(Stream stream)
		{
			long start = stream.Position;
			byte[] header = new BinaryReader(stream).ReadBytes(26);
			if (header.Length < 26) {
				return 0;
			}
			long size = (uint)(header[2] | header[3] << 8 | header[4] << 16 | header[5] << 24);
			return size >= 26 && start + size <= stream.Length ? size : 0;
		}
	}
}
