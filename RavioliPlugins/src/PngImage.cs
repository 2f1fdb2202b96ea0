using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

using Ravioli.ArchiveInterface;

namespace Ravioli.Plugins
{
	/// <summary>
	/// Portable Network Graphics images, loaded and saved through System.Drawing.
	/// </summary>
	public class PngImage : IImageLoader, IImageSaver
	{
		/// <inheritdoc/>
		public string TypeName {
			get { return "Portable Network Graphics"; }
		}

		/// <inheritdoc/>
		public string[] Extensions {
			get { return new string[] { ".png" }; }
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
			image.Save(stream, ImageFormat.Png);
		}
	}
}
