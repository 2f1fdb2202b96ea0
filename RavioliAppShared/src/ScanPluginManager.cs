using System.Collections.Generic;
using System.IO;

using Ravioli.ArchiveInterface;

namespace Ravioli.AppShared
{
	/// <summary>
	/// Finds the file detectors used for scanning.
	/// </summary>
	public class ScanPluginManager : PluginManager
	{
		/// <summary>
		/// Gets the detectors, sorted by type name.
		/// </summary>
		public IFileDetector[] AvailableDetectors {
			get { return this.detectors; }
		}

		/// <inheritdoc/>
		public override void EnumeratePlugins()
		{
			List<IFileDetector> detectors = CreatePlugins<IFileDetector>();
			detectors.Sort(delegate(IFileDetector a, IFileDetector b) { return string.Compare(a.TypeName, b.TypeName, true); });
			this.detectors = detectors.ToArray();
		}

		/// <summary>
		/// Gets the metadata of the detectors, one entry per category.
		/// </summary>
		/// <returns>The metadata.</returns>
		public PluginMetadataWithCategory[] GetDetectorMetadata()
		{
			List<PluginMetadataWithCategory> categories = new List<PluginMetadataWithCategory>();
			foreach (IFileDetector detector in this.detectors) {
				PluginMetadataWithCategory category = categories.Find(delegate(PluginMetadataWithCategory c) { return c.Category == detector.Category; });
				if (category == null) {
					category = new PluginMetadataWithCategory();
					category.Category = detector.Category;
					categories.Add(category);
				}
				PluginMetadata data = new PluginMetadata();
				data.Name = detector.TypeName;
				data.Extensions = detector.Extensions;
				data.File = Path.GetFileName(detector.GetType().Assembly.Location);
				category.Data.Add(data);
			}
			return categories.ToArray();
		}

		/// <summary>
		/// The detectors.
		/// </summary>
		private IFileDetector[] detectors = new IFileDetector[0];
	}

	/// <summary>
	/// Describes a plug-in for display.
	/// </summary>
	public class PluginMetadata
	{
		/// <summary>
		/// Gets or sets the name of the format.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the extensions of the format.
		/// </summary>
		public string[] Extensions { get; set; }

		/// <summary>
		/// Gets or sets the file name of the plug-in's assembly.
		/// </summary>
		public string File { get; set; }
	}

	/// <summary>
	/// The plug-ins of one category.
	/// </summary>
	public class PluginMetadataWithCategory
	{
		/// <summary>
		/// Gets or sets the category.
		/// </summary>
		public string Category { get; set; }

		/// <summary>
		/// Gets the plug-ins of the category.
		/// </summary>
		public List<PluginMetadata> Data {
			get { return this.data; }
		}

		/// <summary>
		/// The plug-ins of the category.
		/// </summary>
		private List<PluginMetadata> data = new List<PluginMetadata>();
	}
}
