/*
 * Runs the built Installer_Helper.exe under mono as a child process for each action, then checks
 * the files it leaves in a scratch tree. The constructor builds an install at P/2023.1 with a
 * program folder, a Help folder, an empty designer executable and two .wez zip archives: one in
 * the install's Formats and one in an older version's Formats. Dispose deletes the whole tree. Run
 * points HOME, ALLUSERSPROFILE and TMPDIR into the tree and fails the test on a nonzero exit code.
 * Tests that check rollback, uninstall or link removal run install first to create the state.
 */
using Xunit;

namespace SyveTia.InstallerHelper.Pro.Tests
{
	/// <summary>
	/// Each test runs the built Installer_Helper.exe as a child process, the way the installer
	/// does, on a scratch tree with HOME, ALLUSERSPROFILE and TMPDIR pointed into it.
	/// </summary>
	public class InstallerHelperTests : System.IDisposable
	{
		/// <summary>
		/// The GUID in "N" form is 32 hex digits without hyphens, and xUnit makes a new instance
		/// for each test, so no two tests share a tree.
		/// </summary>
		private readonly string root = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "Installer_Helper.Tests." + System.Guid.NewGuid().ToString("N"));
		private readonly string installPath;
		private readonly string binDirectory;
		private readonly string startMenuDirectory;
		private readonly string quickLaunchDirectory;
		private readonly string desktopDirectory;
		private readonly string siblingFormats;

		public InstallerHelperTests()
		{
			// The version folder 2023.1 is the first entry of PREVIOUS_VERSION_DIRECTORY_NAMES,
			// and the 2019.1 sibling below is a later entry of that list, so the helper can find
			// both.
			installPath = System.IO.Path.Combine(root, "P", "2023.1");
			binDirectory = System.IO.Path.Combine(installPath, "ePublisher Designer");
			startMenuDirectory = System.IO.Path.Combine(root, "all", "SyveTia", "ePublisher Designer");
			// With XDG_CONFIG_HOME removed in Run, Mono places the application data folder at
			// HOME/.config, which is where the quick launch shortcut is expected.
			quickLaunchDirectory = System.IO.Path.Combine(root, "home", ".config", "Microsoft", "Internet Explorer", "Quick Launch");
			desktopDirectory = System.IO.Path.Combine(root, "all", "Desktop");
			siblingFormats = System.IO.Path.Combine(root, "P", "2019.1", "Formats");

			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(root, "tmp"));
			System.IO.Directory.CreateDirectory(quickLaunchDirectory);
			System.IO.Directory.CreateDirectory(desktopDirectory);
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(binDirectory, "Help"));
			// The executable is empty because only its path is needed as the shortcut target; the
			// commit test overwrites it with a runnable program.
			System.IO.File.WriteAllText(System.IO.Path.Combine(binDirectory, "SyveTia.ePublisherDesigner.exe"), "");
			WriteWez(System.IO.Path.Combine(installPath, "Formats", "Web.wez"));
			WriteWez(System.IO.Path.Combine(siblingFormats, "Old.wez"));
		}

		public void Dispose()
		{
			System.IO.Directory.Delete(root, true);
		}

		[Fact]
		public void InstallUnpacksArchivesAndWritesLinks()
		{
			string releaseNotesPath = System.IO.Path.Combine(binDirectory, "Release Notes", "readme.txt");
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(releaseNotesPath));
			System.IO.File.WriteAllText(releaseNotesPath, "notes");

			Run("/action=install", "/installPath=" + installPath, "/quickLaunchCheck=1", "/desktopCheck=1");

			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(installPath, "Formats", "Web", "a.txt")));
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(siblingFormats, "Old", "a.txt")));
			// The setup created the Release Notes folder, and the test expects a shortcut for it
			// in the start menu folder.
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(startMenuDirectory, "Release Notes.lnk")));
			Assert.Single(Links(quickLaunchDirectory));
			Assert.Single(Links(desktopDirectory));
			// Links does not match Release Notes.lnk, so Single sees only the designer shortcut.
			// Its bytes are decoded with Encoding.Default to match the NUL-terminated
			// LocalBasePath that ShellShortcut.Save writes.
			byte[] link = System.IO.File.ReadAllBytes(Assert.Single(Links(startMenuDirectory)));
			Assert.Contains(System.IO.Path.Combine(binDirectory, "SyveTia.ePublisherDesigner.exe") + "\0", System.Text.Encoding.Default.GetString(link));
		}

		[Fact]
		public void RollbackRemovesHelpFormatsAndUnpackedFolders()
		{
			Run("/action=install", "/installPath=" + installPath);
			Run("/action=rollback", "/installPath=" + installPath);

			Assert.False(System.IO.Directory.Exists(System.IO.Path.Combine(binDirectory, "Help")));
			Assert.False(System.IO.Directory.Exists(System.IO.Path.Combine(installPath, "Formats")));
			Assert.False(System.IO.Directory.Exists(System.IO.Path.Combine(siblingFormats, "Old")));
			// Rollback removes the unpacked Old folder but must leave the sibling's Old.wez
			// archive in place.
			Assert.True(System.IO.File.Exists(System.IO.Path.Combine(siblingFormats, "Old.wez")));
		}

		[Fact]
		public void UninstallRemovesManifestsLinksAndFolders()
		{
			System.IO.File.WriteAllText(System.IO.Path.Combine(binDirectory, "a.manifest"), "");
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(binDirectory, "lib"));
			System.IO.File.WriteAllText(System.IO.Path.Combine(binDirectory, "lib", "b.manifest"), "");
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(binDirectory, "Release Notes"));
			System.IO.File.WriteAllText(System.IO.Path.Combine(binDirectory, "Release Notes", "readme.txt"), "notes");
			Run("/action=install", "/installPath=" + installPath, "/quickLaunchCheck=1", "/desktopCheck=1");

			Run("/action=uninstall", "/installPath=" + installPath, "/quickLaunchCheck=1", "/desktopCheck=1");

			Assert.False(System.IO.File.Exists(System.IO.Path.Combine(binDirectory, "a.manifest")));
			Assert.False(System.IO.File.Exists(System.IO.Path.Combine(binDirectory, "lib", "b.manifest")));
			Assert.Empty(Links(quickLaunchDirectory));
			Assert.Empty(Links(desktopDirectory));
			// The whole SyveTia folder under ALLUSERSPROFILE must be gone, not just its ePublisher
			// Designer subfolder.
			Assert.False(System.IO.Directory.Exists(System.IO.Path.Combine(root, "all", "SyveTia")));
			Assert.False(System.IO.Directory.Exists(System.IO.Path.Combine(binDirectory, "Help")));
			Assert.False(System.IO.Directory.Exists(System.IO.Path.Combine(installPath, "Formats")));
			Assert.False(System.IO.Directory.Exists(System.IO.Path.Combine(siblingFormats, "Old")));
		}

		[Fact]
		public void ArgumentsOtherThanTheRulesChangeNothing()
		{
			// "true" and "11" are not the value 1, so neither quick launch nor desktop shortcuts
			// are expected; only the start menu shortcut is.
			Run("/action=install", "/installPath=" + installPath, "/quickLaunchCheck=true", "/desktopCheck=11");
			Assert.Single(Links(startMenuDirectory));
			Assert.Empty(Links(quickLaunchDirectory));
			Assert.Empty(Links(desktopDirectory));

			// The start menu folder is deleted first, so its absence afterwards shows that neither
			// a run without installPath nor an unknown action recreated it. Run still requires
			// exit code 0 for both.
			System.IO.Directory.Delete(System.IO.Path.Combine(root, "all", "SyveTia"), true);
			Run("/action=install");
			Run("/action=remove", "/installPath=" + installPath);
			Assert.False(System.IO.Directory.Exists(System.IO.Path.Combine(root, "all", "SyveTia")));
			Assert.True(System.IO.Directory.Exists(System.IO.Path.Combine(binDirectory, "Help")));
		}

		[Fact]
		public void CommitCleansPreferencesAndRegisters()
		{
			// LocalApplicationData resolves to HOME/.local/share once XDG_DATA_HOME is removed;
			// RELATIVE_APPLICATION_PREFERENCES_ROOT_PATH is added to that path.
			string preferencesRoot = System.IO.Path.Combine(root, "home", ".local", "share", "SyveTia", "ePublisher");
			string[] cleaned = { "toolbar-wep.pref", "dockstate-wep.pref", "StyleDesigner.prefs" };
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine(preferencesRoot, "2023.1"));
			foreach (string name in cleaned)
			{
				System.IO.File.WriteAllText(System.IO.Path.Combine(preferencesRoot, "2023.1", name), "");
			}
			// Both older versions start with DefaultDirectoriesCreated True. Only 2022.1, the
			// newest version after 2023.1, is expected to become False, and 2021.1 is expected to
			// keep True.
			foreach (string version in new[] { "2022.1", "2021.1" })
			{
				System.IO.Directory.CreateDirectory(System.IO.Path.Combine(preferencesRoot, version));
				System.IO.File.WriteAllLines(System.IO.Path.Combine(preferencesRoot, version, "Preferences.xml"), new[] { "<Preferences>", "<Setting name=\"General/DefaultDirectoriesCreated\" value=\"True\" />", "</Preferences>" });
			}
			// The copied program writes its arguments as one line to register.log in its working
			// directory, so the log shows how the helper started it.
			System.IO.File.Copy(System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "SyveTia.ePublisherDesigner.exe"), System.IO.Path.Combine(binDirectory, "SyveTia.ePublisherDesigner.exe"), true);

			Run("/action=commit", "/installPath=" + installPath, "/silent=1");

			foreach (string name in cleaned)
			{
				Assert.False(System.IO.File.Exists(System.IO.Path.Combine(preferencesRoot, "2023.1", name)));
			}
			Assert.Contains("value=\"False\"", System.IO.File.ReadAllText(System.IO.Path.Combine(preferencesRoot, "2022.1", "Preferences.xml")));
			Assert.Contains("value=\"True\"", System.IO.File.ReadAllText(System.IO.Path.Combine(preferencesRoot, "2021.1", "Preferences.xml")));
			Assert.Equal("-register -silent", System.IO.File.ReadAllText(System.IO.Path.Combine(binDirectory, "register.log")).Trim());
		}

		private void Run(params string[] args)
		{
			System.Diagnostics.ProcessStartInfo startInfo = new System.Diagnostics.ProcessStartInfo("mono");
			// Each argument is wrapped in double quotes, so paths with spaces such as "ePublisher
			// Designer" stay one argument. For example, {"/action=install",
			// "/installPath=/t/P/2023.1"} becomes "…/Installer_Helper.exe" "/action=install"
			// "/installPath=/t/P/2023.1".
			startInfo.Arguments = "\"" + System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Installer_Helper.exe") + "\" \"" + System.String.Join("\" \"", args) + "\"";
			startInfo.UseShellExecute = false;
			startInfo.EnvironmentVariables["HOME"] = System.IO.Path.Combine(root, "home");
			startInfo.EnvironmentVariables["ALLUSERSPROFILE"] = System.IO.Path.Combine(root, "all");
			startInfo.EnvironmentVariables["TMPDIR"] = System.IO.Path.Combine(root, "tmp");
			// MONO_IOMAP makes Mono map Windows-style paths, such as the backslash in the
			// preferences root, onto the Unix file system.
			startInfo.EnvironmentVariables["MONO_IOMAP"] = "all";
			startInfo.EnvironmentVariables.Remove("XDG_CONFIG_HOME");
			startInfo.EnvironmentVariables.Remove("XDG_DATA_HOME");
			using (System.Diagnostics.Process process = System.Diagnostics.Process.Start(startInfo))
			{
				// ExitCode can be read only after the process has exited, so WaitForExit must come
				// first.
				process.WaitForExit();
				Assert.Equal(0, process.ExitCode);
			}
		}

		private static string[] Links(string directoryPath)
		{
			// A missing folder gives an empty array instead of an exception, so tests can assert
			// that no shortcut exists.
			return System.IO.Directory.Exists(directoryPath) ? System.IO.Directory.GetFiles(directoryPath, "SyveTia ePublisher Designer*.lnk") : new string[0];
		}

		private static void WriteWez(string wezPath)
		{
			System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(wezPath));
			// Each archive holds one entry, a.txt. Tests expect it unpacked into a folder named
			// after the archive without its extension, so Web.wez gives Formats/Web/a.txt.
			using (System.IO.Compression.ZipArchive archive = System.IO.Compression.ZipFile.Open(wezPath, System.IO.Compression.ZipArchiveMode.Create))
			{
				using (System.IO.StreamWriter writer = new System.IO.StreamWriter(archive.CreateEntry("a.txt").Open()))
				{
					writer.Write("a");
				}
			}
		}
	}
}
