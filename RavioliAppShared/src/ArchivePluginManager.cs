using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Ravioli.ArchiveInterface;

namespace Ravioli.AppShared
{
	/// <summary>
	/// Finds the archive plug-ins and game viewers.
	/// </summary>
	public class ArchivePluginManager : PluginManager
	{
		/// <summary>
		/// Gets the archive plug-ins, sorted by type name.
		/// </summary>
		public ArchivePluginMapping[] AvailableArchivePlugins {
			get { return this.archivePlugins; }
		}

		/// <summary>
		/// Gets the game viewers, sorted by type name.
		/// </summary>
		public ArchivePluginMapping[] AvailableGameViewerPlugins {
			get { return this.gameViewerPlugins; }
		}

		/// <summary>
		/// Gets the archive plug-ins followed by the game viewers.
		/// </summary>
		public ArchivePluginMapping[] AvailableArchiveAndGameViewerPlugins {
			get { return this.allPlugins; }
		}

		/// <inheritdoc/>
		public override void EnumeratePlugins()
		{
			List<ArchivePluginMapping> archives = new List<ArchivePluginMapping>();
			List<ArchivePluginMapping> gameViewers = new List<ArchivePluginMapping>();
			foreach (IArchivePlugin plugin in CreatePlugins<IArchivePlugin>()) {
				bool gameViewer = plugin is IGameViewer;
				ArchivePluginMapping mapping = CreateMapping<ArchivePluginMapping>(plugin.TypeName, plugin.Extensions, plugin);
				mapping.NeedsRootDirectory = gameViewer;
				(gameViewer ? gameViewers : archives).Add(mapping);
			}
			this.archivePlugins = Sort(archives);
			this.gameViewerPlugins = Sort(gameViewers);
			archives.AddRange(this.gameViewerPlugins);
			this.allPlugins = archives.ToArray();
		}

		/// <summary>
		/// Finds a plug-in by its type name, ignoring case.
		/// </summary>
		/// <param name="typeName">The type name.</param>
		/// <returns>The plug-in's mapping, or <c>null</c> if there is none.</returns>
		public ArchivePluginMapping FindPluginByName(string typeName)
		{
			foreach (ArchivePluginMapping mapping in this.allPlugins) {
				if (string.Compare(mapping.TypeName, typeName, StringComparison.OrdinalIgnoreCase) == 0) {
					return mapping;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the first archive plug-in that accepts a file. Game viewers are not tried.
		/// </summary>
		/// <param name="fileName">The file to check.</param>
		/// <returns>The plug-in's mapping, or <c>null</c> if none accepts the file.</returns>
		public ArchivePluginMapping DetectPlugin(string fileName)
		{
			using (FileStream stream = File.OpenRead(fileName)) {
				foreach (ArchivePluginMapping mapping in this.archivePlugins) {
					using (IArchive archive = (IArchive)Activator.CreateInstance(mapping.PluginType)) {
						if (archive.IsValidFormat(stream)) {
							return mapping;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Creates the filter of a dialog that opens archives.
		/// </summary>
		/// <returns>The filter.</returns>
		public ArchiveBrowseFilter CreateBrowseFilter()
		{
			List<string> allPatterns = new List<string>();
			StringBuilder types = new StringBuilder();
			foreach (ArchivePluginMapping mapping in this.allPlugins) {
				string patterns = "*" + string.Join(";*", mapping.Extensions);
				allPatterns.Add(patterns);
				types.AppendFormat("|{0} ({1})|{1}", mapping.TypeName, patterns);
			}
			string known = string.Join(";", allPatterns.ToArray());
			ArchiveBrowseFilter filter = new ArchiveBrowseFilter();
			filter.FilterString = "All known types (" + known + ")|" + known + types + "|All files (*.*)|*.*";
			filter.KnownTypesIndex = 1;
			return filter;
		}

		/// <summary>
		/// The archive plug-ins.
		/// </summary>
		private ArchivePluginMapping[] archivePlugins = new ArchivePluginMapping[0];

		/// <summary>
		/// The game viewers.
		/// </summary>
		private ArchivePluginMapping[] gameViewerPlugins = new ArchivePluginMapping[0];

		/// <summary>
		/// The archive plug-ins followed by the game viewers.
		/// </summary>
		private ArchivePluginMapping[] allPlugins = new ArchivePluginMapping[0];
	}

	/// <summary>
	/// The filter of a dialog that opens archives.
	/// </summary>
	public class ArchiveBrowseFilter
	{
		/// <summary>
		/// Gets or sets the filter string.
		/// </summary>
		public string FilterString { get; set; }

		/// <summary>
		/// Gets or sets the (1-based) index of the "All known types" entry.
		/// </summary>
		public int KnownTypesIndex { get; set; }
	}
}
