using System.Collections.Generic;

using Ravioli.ArchiveInterface;

namespace Ravioli.AppShared
{
	/// <summary>
	/// Finds the image loaders and savers.
	/// </summary>
	public class ImagePluginManager : PluginManager
	{
		/// <summary>
		/// Gets the image loaders, sorted by type name.
		/// </summary>
		public ImagePluginMapping[] AvailableLoaderPlugins {
			get { return this.loaderPlugins; }
		}

		/// <summary>
		/// Gets the image savers, sorted by type name.
		/// </summary>
		public ImagePluginMapping[] AvailableSaverPlugins {
			get { return this.saverPlugins; }
		}

		/// <inheritdoc/>
		public override void EnumeratePlugins()
		{
			List<ImagePluginMapping> loaders = new List<ImagePluginMapping>();
			foreach (IImageLoader plugin in CreatePlugins<IImageLoader>()) {
				loaders.Add(CreateMapping<ImagePluginMapping>(plugin.TypeName, plugin.Extensions, plugin));
			}
			List<ImagePluginMapping> savers = new List<ImagePluginMapping>();
			foreach (IImageSaver plugin in CreatePlugins<IImageSaver>()) {
				savers.Add(CreateMapping<ImagePluginMapping>(plugin.TypeName, plugin.Extensions, plugin));
			}
			this.loaderPlugins = Sort(loaders);
			this.saverPlugins = Sort(savers);
		}

		/// <summary>
		/// Finds the image saver for an extension.
		/// </summary>
		/// <param name="extension">The extension with its period.</param>
		/// <returns>The saver's mapping, or <c>null</c> if there is none.</returns>
		public ImagePluginMapping FindSaverPlugin(string extension)
		{
			return FindByExtension(this.saverPlugins, extension);
		}

		/// <summary>
		/// Finds the image loader for an extension.
		/// </summary>
		/// <param name="extension">The extension with its period.</param>
		/// <returns>The loader's mapping, or <c>null</c> if there is none.</returns>
		public ImagePluginMapping FindLoaderPlugin(string extension)
		{
			return FindByExtension(this.loaderPlugins, extension);
		}

		/// <summary>
		/// The image loaders.
		/// </summary>
		private ImagePluginMapping[] loaderPlugins = new ImagePluginMapping[0];

		/// <summary>
		/// The image savers.
		/// </summary>
		private ImagePluginMapping[] saverPlugins = new ImagePluginMapping[0];
	}
}
