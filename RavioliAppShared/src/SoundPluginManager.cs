using System.Collections.Generic;

using Ravioli.ArchiveInterface;

namespace Ravioli.AppShared
{
	/// <summary>
	/// Finds the sound players.
	/// </summary>
	public class SoundPluginManager : PluginManager
	{
		/// <summary>
		/// Gets the sound players, sorted by type name.
		/// </summary>
		public PluginMapping[] AvailablePlayers {
			get { return this.players; }
		}

		/// <summary>
		/// Gets the formats that sounds can be converted to, one per player.
		/// </summary>
		public SoundExportFormat[] AvailableExportFormats {
			get { return this.exportFormats; }
		}

		/// <inheritdoc/>
		public override void EnumeratePlugins()
		{
			List<PluginMapping> players = new List<PluginMapping>();
			foreach (ISoundPlayer plugin in CreatePlugins<ISoundPlayer>()) {
				players.Add(CreateMapping<PluginMapping>(plugin.TypeName, plugin.Extensions, plugin));
			}
			this.players = Sort(players);
			this.exportFormats = new SoundExportFormat[this.players.Length];
			for (int i = 0; i < this.players.Length; i++) {
				this.exportFormats[i] = new SoundExportFormat();
				this.exportFormats[i].Name = this.players[i].TypeName;
				this.exportFormats[i].Extension = this.players[i].Extensions[0];
			}
		}

		/// <summary>
		/// Finds the export format of an extension, ignoring case.
		/// </summary>
		/// <param name="extension">The extension with its period.</param>
		/// <returns>The format, or <c>null</c> if there is none.</returns>
		public SoundExportFormat FindExportFormat(string extension)
		{
			foreach (SoundExportFormat format in this.exportFormats) {
				if (string.Compare(format.Extension, extension, true) == 0) {
					return format;
				}
			}
			return null;
		}

		/// <summary>
		/// Finds the sound player for an extension.
		/// </summary>
		/// <param name="extension">The extension with its period.</param>
		/// <returns>The player's mapping, or <c>null</c> if there is none.</returns>
		public PluginMapping FindPlayer(string extension)
		{
			return FindByExtension(this.players, extension);
		}

		/// <summary>
		/// The sound players.
		/// </summary>
		private PluginMapping[] players = new PluginMapping[0];

		/// <summary>
		/// The export formats.
		/// </summary>
		private SoundExportFormat[] exportFormats = new SoundExportFormat[0];
	}

	/// <summary>
	/// A format that sounds can be converted to.
	/// </summary>
	public class SoundExportFormat
	{
		/// <summary>
		/// Gets or sets the name of the format.
		/// </summary>
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets the extension of the format, with its period.
		/// </summary>
		public string Extension { get; set; }
	}
}
