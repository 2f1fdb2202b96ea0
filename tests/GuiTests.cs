/*
 * Runs the GUI extractor as a process with start-up arguments and checks the files it writes, then
 * builds its forms in-process to check the start-up parameters, the root directory and about
 * dialogs, and InputFileInfoCache. A GUI run that waited for input would only end at Run's
 * 60-second limit, so these runs pass only if the program finishes on its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using Ravioli.AppShared;
using Ravioli.AppShared.Forms;
using Xunit;

namespace Ravioli.Tests
{
	/// <summary>
	/// The GUI extractor's start-up jobs, run under the test's display, and its dialogs' rules.
	/// </summary>
	public class GuiTests
	{
		private const string Gui = "RavioliExtractor.exe";

		[Fact]
		public void ExtractStartsByItselfAndCloses()
		{
			string folder = TestFiles.NewFolder();
			TestFiles.Pak(Path.Combine(folder, "a.pak"), "sub/a.txt", TestFiles.Samples(10));
			string output;
			Assert.Equal(0, TestFiles.Run(Gui, folder, out output, "a.pak", "out", "/extract"));
			Assert.Equal(TestFiles.Samples(10), File.ReadAllBytes(Path.Combine(folder, "out", "sub", "a.txt")));
		}

		[Fact]
		public void RootDirAtStartUpNeedsNoPrompt()
		{
			string folder = TestFiles.NewFolder();
			Directory.CreateDirectory(Path.Combine(folder, "game"));
			File.WriteAllText(Path.Combine(folder, "game", "game.exe"), "");
			TestFiles.Pak(Path.Combine(folder, "game", "pak0.pak"), "a.txt", TestFiles.Samples(3));
			string output;
			Assert.Equal(0, TestFiles.Run(Gui, folder, out output, "game/game.exe", "out", "/e", "/at:PAK game", "/rd:game"));
			Assert.True(File.Exists(Path.Combine(folder, "out", "a.txt")));
		}

		[Fact]
		public void StartUpTakesFewerRootDirsThanInputFiles()
		{
			ExtractorParameters parameters = new ExtractorParameters { InputFiles = "a.exe;b.exe", OutputDir = "out", RootDirs = "game" };
			Type type = Type.GetType("Ravioli.Extractor.frmMain, RavioliExtractor", true);
			using (Form form = (Form)Activator.CreateInstance(type)) {
				// frmMain and its non-public StartupParameters property are reached by reflection.
				// The test passes if two input files with one root directory are taken without an
				// exception, a pairing that CommandLineParser refuses.
				type.GetProperty("StartupParameters", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, parameters);
			}
		}

		[Fact]
		public void DialogsFollowTheirInput()
		{
			using (frmRootDirectory dialog = new frmRootDirectory()) {
				Button ok = dialog.Controls.OfType<Button>().Single(b => b.Text == "OK");
				// OK is enabled only while the root directory is not empty.
				Assert.False(ok.Enabled);
				dialog.RootDirectory = "game";
				Assert.True(ok.Enabled);
				dialog.RootDirectory = "";
				Assert.False(ok.Enabled);
			}

			PluginMetadataWithCategory category = new PluginMetadataWithCategory();
			category.Category = "Archives";
			category.Data.Add(new PluginMetadata { Name = "PAK archive", Extensions = new[] { ".pak", ".pk" }, File = "RavioliPlugins.dll" });
			using (frmAbout about = new frmAbout()) {
				about.SetPluginMetadata(new List<PluginMetadataWithCategory> { category });
				TreeNode node = about.Controls.OfType<TreeView>().Single().Nodes.Cast<TreeNode>().Single();
				Assert.Equal("Archives", node.Text);
				// Each category becomes a top node and each plugin a child whose text carries its
				// name, extensions and file.
				Assert.Equal("PAK archive (.pak, .pk) - RavioliPlugins.dll", node.Nodes[0].Text);
			}

			InputFileInfoCache cache = new InputFileInfoCache();
			cache.Add(new InputFileInfo("game/game.exe") { RootDirectory = "game" });
			Assert.Equal("game", cache.Find("game/game.exe").RootDirectory);
			// Exists compares paths with case, so the same name in a different case is not found.
			Assert.False(cache.Exists("game/GAME.exe"));
		}
	}
}
