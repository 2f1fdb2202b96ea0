/*
 * Exercises the "PAK game" archive type, whose input is a game's executable and whose archives are
 * the PAK files found in a root directory given for each input. Most tests run the console
 * extractor on the folders that MakeGames lays out. One builds the job queue directly to see how
 * JobQueueCreator picks each job's root directory.
 */
using System;
using System.IO;
using System.Text;

using Ravioli.AppShared;
using Xunit;

namespace Ravioli.Tests
{
	/// <summary>
	/// Game viewers and their root directories.
	/// </summary>
	public class GameViewerTests
	{
		private const string Extractor = "RExtractorConsole.exe";

		/// <summary>
		/// Writes game/ (game.exe, pak0.pak and pak1.pak sharing shared.txt), gameB/ and empty/.
		/// </summary>
		private static string MakeGames()
		{
			string folder = TestFiles.NewFolder();
			foreach (string game in new string[] { "game", "gameB", "empty" }) {
				Directory.CreateDirectory(Path.Combine(folder, game));
				File.WriteAllText(Path.Combine(folder, game, "game.exe"), game);
			}
			// Both archives hold shared.txt with different contents, so the result shows which
			// copy wins.
			TestFiles.Pak(Path.Combine(folder, "game", "pak1.pak"), "shared.txt", Bytes("pak1"), "one.txt", Bytes("1"));
			TestFiles.Pak(Path.Combine(folder, "game", "pak0.pak"), "shared.txt", Bytes("pak0"), "zero.txt", Bytes("0"));
			TestFiles.Pak(Path.Combine(folder, "gameB", "pak0.pak"), "b.txt", Bytes("b"));
			return folder;
		}

		private static byte[] Bytes(string text)
		{
			return Encoding.ASCII.GetBytes(text);
		}

		[Fact]
		public void ExtractsAGameFromItsRootDirectory()
		{
			string folder = MakeGames();
			string output;
			Assert.Equal(0, TestFiles.Run(Extractor, folder, out output, "game/game.exe", "out", "/archivetype:PAK game", "/rootdir:game"));
			Assert.Contains("=== Extracting from game.exe (game) ===", output);
			// The four entries give three files because shared.txt is written once, and it holds
			// the copy from pak1.
			Assert.Contains("3 file(s) extracted", output);
			Assert.Equal("pak1", File.ReadAllText(Path.Combine(folder, "out", "shared.txt")));
			Assert.Equal("0", File.ReadAllText(Path.Combine(folder, "out", "zero.txt")));
		}

		[Fact]
		public void RootDirectoriesPairWithInputsInOrder()
		{
			string folder = MakeGames();
			string output;
			// Root directories pair with inputs by position and jobs run in input order, so
			// gameB's header comes before game's.
			Assert.Equal(0, TestFiles.Run(Extractor, folder, out output, "gameB/game.exe;game/game.exe", "out", "/at:PAK game", "/rd:gameB;game"));
			int first = output.IndexOf("=== Extracting from game.exe (gameB) ===");
			Assert.True(first >= 0 && first < output.IndexOf("=== Extracting from game.exe (game) ==="));
			Assert.True(File.Exists(Path.Combine(folder, "out", "b.txt")));
		}

		[Fact]
		public void MissingRootDirectoryIsAnError()
		{
			string output;
			Assert.Equal(1, TestFiles.Run(Extractor, MakeGames(), out output, "game/game.exe", "out", "/at:PAK game"));
			Assert.Contains("Error: A root directory is required for \"game/game.exe\".", output);
		}

		[Fact]
		public void RootWithoutArchivesGivesNoFiles()
		{
			string output;
			Assert.Equal(0, TestFiles.Run(Extractor, MakeGames(), out output, "empty/game.exe", "out", "/at:PAK game", "/rd:empty"));
			// A root directory with no PAK files is no error; the run simply extracts nothing.
			Assert.Contains("0 file(s) extracted, 0 error(s)", output);
		}

		[Fact]
		public void RootDirectoryNeededIsAskedOnlyWithoutRootDirs()
		{
			string folder = MakeGames();
			ExtractorParameters parameters = new ExtractorParameters();
			parameters.InputFiles = Path.Combine(folder, "game", "game.exe") + ";" + Path.Combine(folder, "gameB", "game.exe");
			parameters.ArchiveType = "PAK game";
			ArchivePluginManager archives = new ArchivePluginManager();
			archives.EnumeratePlugins();
			JobQueueCreator creator = new JobQueueCreator();
			creator.RootDirectoryNeeded += (s, e) => {
				Assert.True(e.PluginMapping.NeedsRootDirectory);
				e.RootDirectory = Path.GetDirectoryName(e.InputFile);
			};
			ExtractJob[] jobs = creator.CreateJobQueue(parameters, archives, new ImagePluginManager(), new SoundPluginManager()).ToArray();
			// Without RootDirs, the second job's root comes from the RootDirectoryNeeded handler,
			// here the folder of gameB's executable.
			Assert.Equal(Path.Combine(folder, "gameB"), jobs[1].RootDirectory);
			parameters.RootDirs = "x;y";
			// Once RootDirs is set, its second entry becomes the second job's root rather than the
			// handler's answer.
			Assert.Equal("y", creator.CreateJobQueue(parameters, archives, new ImagePluginManager(), new SoundPluginManager()).ToArray()[1].RootDirectory);
		}
	}
}
