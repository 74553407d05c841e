/*
 * Runs as a console helper that an installer calls with "/name=value" arguments, and performs one
 * install step: install, commit, rollback or uninstall. Main reads the arguments and sends control
 * to one handler. Install unpacks .wez archives into folders beside them and creates shortcuts.
 * Commit clears saved preferences, runs the installed executable with "-register" and waits for it
 * to exit. Rollback and Uninstall delete those unpacked folders and other created directories, and
 * Uninstall also removes manifest files and shortcuts. Most file steps swallow their own
 * exceptions, so one failure does not stop the steps that follow.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;

using SyveTia.Common.Windows.File;

namespace SyveTia.InstallerHelper.Pro
{
	/// <summary>
	/// All members are static and share only the three read-only name fields, so the methods depend
	/// on nothing but their arguments and the environment.
	/// </summary>
	public class Installer_Helper
	{


		/// <summary>
		/// The application's subfolder under installPath, which holds the executable. The same name
		/// is also the last folder of the Start menu path.
		/// </summary>
		private static readonly string GlobalApplicationDirectoryName = "ePublisher Designer";
		private static readonly string GlobalApplicationFileName = "SyveTia.ePublisherDesigner.exe";
		/// <summary>
		/// The name depends on the bitness of this helper process, not of the installed program. A
		/// 64-bit helper creates and removes only the "(64-bit)" link, so a link with the other
		/// name is left alone.
		/// </summary>
		private static readonly string GlobalApplicationShortcutName = System.Environment.Is64BitProcess ? "SyveTia ePublisher Designer (64-bit).lnk" : "SyveTia ePublisher Designer.lnk";

		#region public
		/// <summary>
		/// Entry point. An empty argument list, a missing action or installPath, or an action not
		/// in the switch ends the run without doing anything.
		/// </summary>
		[STAThread]
		private static void Main(System.String[] args)
		{
			if (args.Length > 0)
			{
				string action = ParseArgument(args, "action");
				string installPath = ParseArgument(args, "installPath");

				string quickLaunchCheckString = ParseArgument(args, "quickLaunchCheck");
				// A flag is true only for the exact value "1". A missing argument, "true" or "0"
				// all give false.
				bool quickLaunchCheck = (quickLaunchCheckString == "1");
				string desktopCheckString = ParseArgument(args, "desktopCheck");
				bool desktopCheck = (desktopCheckString == "1");
				string silentString = ParseArgument(args, "silent");
				bool silent = (silentString == "1");

				if (!string.IsNullOrEmpty(action) && !string.IsNullOrEmpty(installPath))
				{
					// Only install and uninstall read the shortcut flags; commit reads only the
					// silent flag.
					switch (action)
					{
						case "install":
							Install(installPath, quickLaunchCheck, desktopCheck);
							break;
						case "commit":
							Commit(installPath, silent);
							break;
						case "rollback":
							Rollback(installPath);
							break;
						case "uninstall":
							Uninstall(installPath, quickLaunchCheck, desktopCheck);
							break;
					}
				}
			}
		}
		#endregion

		#region private
		/// <summary>
		/// Returns a new list on every call. Each entry names a sibling folder of installPath whose
		/// "Formats" subfolder may hold .wez archives; Install expands them and RemoveDirectories
		/// deletes what was expanded.
		/// </summary>
		private static System.Collections.Generic.List<string> GetArchiveDirectoryList()
		{
			return new System.Collections.Generic.List<string>(new[] {
					"2018.1",
					"2018.2",
					"2019.1",
					"2019.2",
					"2020.1",
					"2021.1",
					"2022.1",
				});
		}

		/// <summary>
		/// Unpacks every .wez file into a folder named after it next to the archive, then creates
		/// the shortcuts. Unpacking failures are swallowed inside the helpers, so shortcut creation
		/// still runs.
		/// </summary>
		private static void Install(string installPath, bool quickLaunchCheck, bool desktopCheck)
		{
			// Expand format archive files
			string directoryPath = System.IO.Path.Combine(installPath, "Formats");
			if (System.IO.Directory.Exists(directoryPath))
			{
				// Source and target are the same, so for example Formats\A.wez unpacks into
				// Formats\A.
				Installer_Helper.ExpandDirectoryWEZFiles(directoryPath, directoryPath);
			}

			// Expand known archive directories WEZs
			foreach (string archiveDirectory in GetArchiveDirectoryList())
			{
				// The folders are siblings of installPath, not children. For example, an
				// installPath of C:\X\P gives C:\X\2018.1\Formats.
				directoryPath = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(installPath), archiveDirectory), "Formats");
				if (System.IO.Directory.Exists(directoryPath))
				{
					Installer_Helper.ExpandDirectoryWEZFiles(directoryPath, directoryPath);
				}
			}
			string binDirectory = System.IO.Path.Combine(installPath, GlobalApplicationDirectoryName);
			string executablePath = System.IO.Path.Combine(binDirectory, GlobalApplicationFileName);

			// The Start menu shortcut is always attempted; the Quick Launch and desktop shortcuts
			// depend on their flags.
			AddStartMenuShortcut(binDirectory, executablePath);
			AddQuickLaunchShortcut(binDirectory, executablePath, quickLaunchCheck);
			AddDesktopShortcut(binDirectory, executablePath, desktopCheck);
		}
		/// <summary>
		/// Steps run in this order: delete preference files, clear the temp folder, reset a
		/// preference, register the executable, and open the web link last. Exceptions from the
		/// first three steps are not caught here and would end Commit before registration.
		/// </summary>
		private static void Commit(string installPath, bool silent)
		{
			string binDirectory = System.IO.Path.Combine(installPath, GlobalApplicationDirectoryName);
			string executablePath = System.IO.Path.Combine(binDirectory, GlobalApplicationFileName);

			// The path is LocalApplicationData, then the relative preferences root, then the first
			// entry of the previous-version name list. CleanUpTemporaryFiles works inside this
			// folder, and SetPreferenceFalse works from its parent.
			string basePathToPrefFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), SyveTia.Publisher.PublisherProApplication.RELATIVE_APPLICATION_PREFERENCES_ROOT_PATH, SyveTia.Publisher.PublisherProApplication.PREVIOUS_VERSION_DIRECTORY_NAMES[0]);
			CleanUpTemporaryFiles(basePathToPrefFolder);

			RemoveDirectory(Path.Combine(Path.GetTempPath(), "SyveTia")); // In case any files were left over from a netDriveInstall

			// Passes the parent folder because SetPreferenceFalse adds each version folder name to
			// it.
			SetPreferenceFalse("General/DefaultDirectoriesCreated", Path.GetDirectoryName(basePathToPrefFolder));

			if (File.Exists(executablePath))
			{
				Process process = new Process();
				process.StartInfo.FileName = executablePath;
				// The executable receives "-register", or "-register -silent" when silent is set.
				process.StartInfo.Arguments = "-register";
				if (silent)
				{
					process.StartInfo.Arguments += " -silent";
				}
				process.StartInfo.WorkingDirectory = binDirectory;
				process.Start();
				// Blocks until registration finishes, so the link below opens only after the
				// executable has exited.
				process.WaitForExit();
			}

			// In silent mode no link is opened. When a link is opened, any failure is ignored.
			if (!silent)
			{
				try
				{
					// Launch SyveTia ePublisher Pro web page
					string productWebSitePath = System.IO.Path.Combine(binDirectory, "syvetia.url");
					if (System.IO.File.Exists(productWebSitePath))
					{
						Process.Start(productWebSitePath);
					}
				}
				catch
				{}
			}
		}

		/// <summary>
		/// Edits the first Preferences.xml found when trying the version folder names in list
		/// order, and ignores the rest. Only the first line that contains name is changed: every
		/// "True" on that line becomes "False". For example, a line holding the name and "True"
		/// ends up holding "False".
		/// </summary>
		private static void SetPreferenceFalse(string name, string basePathToPrefFolder)
		{
			foreach (var versionDir in SyveTia.Publisher.PublisherProApplication.PREVIOUS_VERSION_DIRECTORY_NAMES)
			{
				var pathToPrefFile = Path.Combine(basePathToPrefFolder, versionDir, "Preferences.xml");
				if (pathToPrefFile != "" && File.Exists(pathToPrefFile))
				{
					string[] readText = File.ReadAllLines(pathToPrefFile);
					for (var i = 0; i < readText.Length; i++)
					{
						// Contains is an ordinal substring test, so a longer key that includes
						// name would also match if it comes first.
						if (readText[i].Contains(name))
						{
							readText[i] = readText[i].Replace("True", "False");
							break;
						}
					}
					// The file is rewritten even when no line matched, with the same lines it had.
					File.WriteAllLines(pathToPrefFile, readText);
					// Stops after the first existing file, so at most one preference file is
					// changed.
					break;
				}
			}
		}

		/// <summary>
		/// Rollback removes only the directories that RemoveDirectories handles, and no shortcuts.
		/// </summary>
		private static void Rollback(string installPath)
		{
			RemoveDirectories(installPath);
		}
		/// <summary>
		/// Manifest files are removed first, because RemoveDirectories does not delete the
		/// application folder itself.
		/// </summary>
		private static void Uninstall(string installPath, bool quickLaunchCheck, bool desktopCheck)
		{
			string binDirectory = System.IO.Path.Combine(installPath, GlobalApplicationDirectoryName);
			RemoveManifestFiles(binDirectory);

			RemoveStartMenuShortcut();
			RemoveQuickLaunchShortcut(quickLaunchCheck);
			RemoveDesktopShortcut(desktopCheck);

			// Uses the same cleanup as Rollback after the shortcuts are gone.
			RemoveDirectories(installPath);
		}

		/// <summary>
		/// Deletes up to three fixed preference files in the given folder. A missing file is
		/// skipped, but a failed delete throws to the caller.
		/// </summary>
		private static void CleanUpTemporaryFiles(string basePathToPrefFolder)
		{
			var pathToToolbarPrefFile = Path.Combine(basePathToPrefFolder, "toolbar-wep.pref");
			if (File.Exists(pathToToolbarPrefFile))
			{
				File.Delete(pathToToolbarPrefFile);
			}
			var pathToDockPrefFile = Path.Combine(basePathToPrefFolder, "dockstate-wep.pref");
			if (File.Exists(pathToDockPrefFile))
			{
				File.Delete(pathToDockPrefFile);
			}
			var pathToStyleDesignerPrefFile = Path.Combine(basePathToPrefFolder, "StyleDesigner.prefs");
			if (File.Exists(pathToStyleDesignerPrefFile))
			{
				File.Delete(pathToStyleDesignerPrefFile);
			}
		}

		/// <summary>
		/// Returns the text after "/option=" in the first argument that starts with that prefix.
		/// Returns an empty string when there is no match or nothing follows the "=".
		/// </summary>
		private static string ParseArgument(System.String[] args, string option)
		{
			string value = System.String.Empty;
			// For example, option "action" gives the prefix "/action=", and "/action=install" then
			// yields "install".
			string prefix = System.String.Format("/{0}=", option);
			foreach (string argument in args)
			{
				if (argument.StartsWith(prefix))
				{
					if (prefix.Length < argument.Length)
					{
						value = argument.Substring(prefix.Length);
					}
					// The loop ends on the first matching argument even when its value is empty,
					// so a later repeat of the option is never read.
					break;
				}
			}
			return value;
		}
		/// <summary>
		/// Looks only at the top-level files of sourceDirectoryPath and unpacks each file whose
		/// extension is .wez, compared case-insensitively. Any exception ends the remaining files
		/// silently.
		/// </summary>
		private static void ExpandDirectoryWEZFiles(string sourceDirectoryPath, string targetDirectoryPath)
		{
			try
			{
				if (System.IO.Directory.Exists(sourceDirectoryPath))
				{
					System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(sourceDirectoryPath);
					foreach (System.IO.FileInfo fileInfo in directoryInfo.GetFiles())
					{
						if (System.String.Compare(fileInfo.Extension, ".wez", System.StringComparison.OrdinalIgnoreCase) == 0)
						{
							ExpandSingleWEZFile(fileInfo.FullName, targetDirectoryPath);
						}
					}
				}
			}
			catch
			{}
		}

		/// <summary>
		/// Reverses ExpandDirectoryWEZFiles. For each .wez file it deletes the folder named after
		/// that file, for example Formats\A for Formats\A.wez, and leaves the archive itself in
		/// place.
		/// </summary>
		private static void DeleteDirectoryWEZFiles(string sourceDirectoryPath)
		{
			try
			{
				if (System.IO.Directory.Exists(sourceDirectoryPath))
				{
					System.IO.DirectoryInfo directoryInfo = new System.IO.DirectoryInfo(sourceDirectoryPath);
					foreach (System.IO.FileInfo fileInfo in directoryInfo.GetFiles())
					{
						if (System.String.Compare(fileInfo.Extension, ".wez", System.StringComparison.OrdinalIgnoreCase) == 0)
						{
							RemoveDirectory(System.IO.Path.Combine(sourceDirectoryPath, System.IO.Path.GetFileNameWithoutExtension(fileInfo.Name)));
						}
					}
				}
			}
			catch
			{}
		}

		private static void ExpandSingleWEZFile(string wezFilePath, string targetDirectoryPath)
		{
			try
			{
				if (System.IO.File.Exists(wezFilePath))
				{
					string assetDirectoryPath = System.IO.Path.Combine(targetDirectoryPath, System.IO.Path.GetFileNameWithoutExtension(wezFilePath));
					if (!System.IO.Directory.Exists(assetDirectoryPath))
					{
						System.IO.Directory.CreateDirectory(assetDirectoryPath);
					}
					if (System.IO.Directory.Exists(assetDirectoryPath))
					{
						// An exception here, for example when a file being written already exists,
						// is swallowed, so a partly filled folder can remain.
						System.IO.Compression.ZipFile.ExtractToDirectory(wezFilePath, assetDirectoryPath);
					}
				}
			}
			catch
			{}
		}
		/// <summary>
		/// Creates the application link and, if present, a "Release Notes.lnk" in the all-users
		/// Start menu folder. Existing links are deleted first so the new ones replace them.
		/// </summary>
		private static void AddStartMenuShortcut(string installApplicationDirectoryPath, string executablePath)
		{
			try
			{
				string releaseNotesPath = string.Empty;
				string releaseNotesParentDirectory = System.IO.Path.Combine(installApplicationDirectoryPath, "Release Notes");
				if (System.IO.Directory.Exists(releaseNotesParentDirectory))
				{
					// The pattern holds no wildcards, so this looks for a file named readme.txt
					// directly in the "Release Notes" folder.
					string[] files = System.IO.Directory.GetFiles(releaseNotesParentDirectory, "readme.txt");
					foreach (string filename in files)
					{
						releaseNotesPath = filename; // just get the first one in the release notes dir
						break;
					}
				}
				// Even when the executable is missing, the folder is still created and old links
				// are deleted. Only the release notes link may then be created.
				if (executablePath != string.Empty)
				{
					string applicationsDirectoryPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs);
					string allUsersProfileDirectoryPath = System.Environment.ExpandEnvironmentVariables("%ALLUSERSPROFILE%");
					string startMenuDirectoryPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.StartMenu);
					string startMenuDirectoryName = System.IO.Path.GetFileName(startMenuDirectoryPath);
					string applicationsDirectoryName = System.IO.Path.GetFileName(applicationsDirectoryPath);
					// This builds the all-users Start menu path from %ALLUSERSPROFILE% plus the
					// last folder names of the current user's Start Menu and Programs folders. For
					// example, "Start Menu" and "Programs" give "%ALLUSERSPROFILE%\Start
					// Menu\Programs\SyveTia\ePublisher Designer". RemoveStartMenuShortcut
					// rebuilds the same path and must stay in step with it.
					startMenuDirectoryPath = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(allUsersProfileDirectoryPath, startMenuDirectoryName), applicationsDirectoryName), "SyveTia"), GlobalApplicationDirectoryName);
					if (!System.IO.Directory.Exists(startMenuDirectoryPath))
					{
						System.IO.Directory.CreateDirectory(startMenuDirectoryPath);
					}

					string menuItemPath = System.IO.Path.Combine(startMenuDirectoryPath, GlobalApplicationShortcutName);
					string releaseNotesLinkPath = System.IO.Path.Combine(startMenuDirectoryPath, "Release Notes.lnk");
					if (System.IO.File.Exists(menuItemPath))
					{
						System.IO.File.Delete(menuItemPath);
					}
					if (System.IO.File.Exists(releaseNotesLinkPath))
					{
						System.IO.File.Delete(releaseNotesLinkPath);
					}

					if (System.IO.File.Exists(executablePath))
					{
						ShellShortcut executableShortcut = new ShellShortcut(menuItemPath);
						executableShortcut.Description = "";
						executableShortcut.Path = executablePath;
						executableShortcut.WorkingDirectory = System.IO.Path.GetDirectoryName(executablePath);
						executableShortcut.Save();
					}

					if (!string.IsNullOrEmpty(releaseNotesPath) && System.IO.File.Exists(releaseNotesPath))
					{
						ShellShortcut releaseNotesShortcut = new ShellShortcut(releaseNotesLinkPath);
						releaseNotesShortcut.Description = "";
						releaseNotesShortcut.Path = releaseNotesPath;
						releaseNotesShortcut.WorkingDirectory = System.IO.Path.GetDirectoryName(releaseNotesPath);
						releaseNotesShortcut.Save();
					}
				}
			}
			catch (Exception)
			{
				//Ignore any error and continue
			}
		}

		/// <summary>
		/// Writes the link into the Quick Launch folder under the current user's roaming
		/// application data, but only when the flag is set and the executable exists.
		/// </summary>
		private static void AddQuickLaunchShortcut(string installApplicationDirectoryPath, string executablePath, bool quickLaunchCheck)
		{
			try
			{
				if (quickLaunchCheck && System.IO.File.Exists(executablePath))
				{
					string quickLaunchPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Microsoft\Internet Explorer\Quick Launch");          
					string shortcutPath = System.IO.Path.Combine(quickLaunchPath, GlobalApplicationShortcutName);
					if (System.IO.File.Exists(shortcutPath))
					{
						System.IO.File.Delete(shortcutPath);
					}
					ShellShortcut quickLaunchShortcut = new ShellShortcut(shortcutPath);
					quickLaunchShortcut.Description = "";
					quickLaunchShortcut.Path = executablePath;
					quickLaunchShortcut.WorkingDirectory = System.IO.Path.GetDirectoryName(executablePath);
					quickLaunchShortcut.Save();
				}
			}
			catch (Exception)
			{
				//Ignore any error and continue
			}
		}

		/// <summary>
		/// Places the link on an all-users desktop path built the same way as the Start menu path.
		/// For example, a user desktop folder named "Desktop" gives %ALLUSERSPROFILE%\Desktop.
		/// RemoveDesktopShortcut rebuilds this path.
		/// </summary>
		private static void AddDesktopShortcut(string installApplicationDirectoryPath, string executablePath, bool desktopCheck)
		{
			try
			{
				if (desktopCheck && System.IO.File.Exists(executablePath))
				{
					string allUsersProfileDirectoryPath = System.Environment.ExpandEnvironmentVariables("%ALLUSERSPROFILE%");
					string desktopDirectoryName = System.IO.Path.GetFileName(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));
					string shortcutPath = System.IO.Path.Combine(System.IO.Path.Combine(allUsersProfileDirectoryPath, desktopDirectoryName), GlobalApplicationShortcutName);
					if (System.IO.File.Exists(shortcutPath))
					{
						System.IO.File.Delete(shortcutPath);
					}					
					ShellShortcut desktopShortcut = new ShellShortcut(shortcutPath);
					desktopShortcut.Description = "";
					desktopShortcut.Path = executablePath;
					desktopShortcut.WorkingDirectory = System.IO.Path.GetDirectoryName(executablePath);
					desktopShortcut.Save();
				}
			}
			catch (Exception)
			{
				//Ignore any error and continue
			}
		}

		/// <summary>
		/// Deletes *.manifest files in this folder and then in each subfolder, recursively. Each
		/// call has its own catch, so a failing subfolder stops only its own branch, and its
		/// siblings are still visited.
		/// </summary>
		private static void RemoveManifestFiles(string installApplicationDirectoryPath)
		{
			try
			{
				string[] manifestFiles = System.IO.Directory.GetFiles(installApplicationDirectoryPath, "*.manifest");
				foreach (string manifestFile in manifestFiles)
				{
					System.IO.File.Delete(manifestFile);
				}
				string[] directories = System.IO.Directory.GetDirectories(installApplicationDirectoryPath);
				foreach (string directory in directories)
				{
					RemoveManifestFiles(directory);
				}
			}
			catch
			{}
		}



		/// <summary>
		/// Uses the same Start menu path as AddStartMenuShortcut. It removes only the link whose
		/// name matches this process's bitness, then prunes the emptied folders.
		/// </summary>
		private static void RemoveStartMenuShortcut()
		{
			try
			{
				string applicationsDirectoryPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Programs);
				string allUsersProfileDirectoryPath = System.Environment.ExpandEnvironmentVariables("%ALLUSERSPROFILE%");
				string startMenuDirectoryPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.StartMenu);
				string startMenuDirectoryName = System.IO.Path.GetFileName(startMenuDirectoryPath);
				string applicationsDirectoryName = System.IO.Path.GetFileName(applicationsDirectoryPath);
				startMenuDirectoryPath = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.Combine(allUsersProfileDirectoryPath, startMenuDirectoryName), applicationsDirectoryName), "SyveTia"), GlobalApplicationDirectoryName);
				string menuItemPath = System.IO.Path.Combine(startMenuDirectoryPath, GlobalApplicationShortcutName);
				string releaseNotesLinkPath = System.IO.Path.Combine(startMenuDirectoryPath, "Release Notes.lnk");
				
				if (System.IO.File.Exists(menuItemPath))
				{
					System.IO.File.Delete(menuItemPath);
				}
				// The application's Start menu folder, with its "Release Notes.lnk", is deleted only
				// when no other .lnk file remains in it, so the other bitness's link keeps both.
				if (System.IO.Directory.Exists(startMenuDirectoryPath) && System.IO.Directory.GetFiles(startMenuDirectoryPath, "*.lnk").Length == (System.IO.File.Exists(releaseNotesLinkPath) ? 1 : 0))
				{
					System.IO.Directory.Delete(startMenuDirectoryPath, true);
				}

				// The "SyveTia" parent folder is deleted, along with any files in it, once it has
				// no subfolders left. If the parent does not exist, GetDirectories throws and the
				// catch ends the method.
				string[] parentSubdirectories = System.IO.Directory.GetDirectories(System.IO.Path.Combine(startMenuDirectoryPath, ".." ));

				if (parentSubdirectories.Length == 0)
				{
					System.IO.Directory.Delete(System.IO.Path.Combine(startMenuDirectoryPath, ".."), true);		
				}

			}
			catch (Exception)
			{
				//Ignore any error and continue
			}
		}

		/// <summary>
		/// Lists the .lnk files in the Quick Launch folder and deletes the one whose name equals
		/// the shortcut name, ignoring case.
		/// </summary>
		private static void RemoveQuickLaunchShortcut(bool quickLaunchCheck)
		{
			if (quickLaunchCheck)
			{
				try
				{
					string quickLaunchPath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Microsoft\Internet Explorer\Quick Launch");
					string[] shortcutFiles = System.IO.Directory.GetFiles(quickLaunchPath, "*.lnk");
					foreach (string shortcutFile in shortcutFiles)
					{
						string shortcutName = System.IO.Path.GetFileName(shortcutFile);
						if (System.String.Compare(shortcutName, GlobalApplicationShortcutName, System.StringComparison.OrdinalIgnoreCase) == 0)
						{
							System.IO.File.Delete(shortcutFile);
						}
					}
				}
				catch (Exception)
				{
					//Ignore any error and continue
				}
			}
		}

		/// <summary>
		/// Deletes the desktop link only when the flag is set. The flag must match the one given at
		/// install time, or an existing link is left behind.
		/// </summary>
		private static void RemoveDesktopShortcut(bool desktopCheck)
		{
			if (desktopCheck)
			{
				try
				{
					string allUsersProfileDirectoryPath = System.Environment.ExpandEnvironmentVariables("%ALLUSERSPROFILE%");
					string desktopDirectoryName = System.IO.Path.GetFileName(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop));
					string shortcutPath = System.IO.Path.Combine(System.IO.Path.Combine(allUsersProfileDirectoryPath, desktopDirectoryName), GlobalApplicationShortcutName);				
					if (System.IO.File.Exists(shortcutPath))
					{
						System.IO.File.Delete(shortcutPath);
					}
				}
				catch (Exception)
				{
					//Ignore any error and continue
				}
			}
		}

		/// <summary>
		/// Deletes the application's Help folder, the whole Formats folder and the expanded archive
		/// folders in the sibling folders. The .wez archives in the sibling folders are kept.
		/// </summary>
		private static void RemoveDirectories(string installPath)
		{
			RemoveDirectory(System.IO.Path.Combine(System.IO.Path.Combine(installPath, GlobalApplicationDirectoryName), "Help"));

			//Delete any package file folders
			RemoveDirectory(System.IO.Path.Combine(installPath, "Formats"));

			// remove expanded format WEZs
			string directoryPath = System.IO.Path.Combine(installPath, "Formats");
			if (System.IO.Directory.Exists(directoryPath))
			{
				DeleteDirectoryWEZFiles(directoryPath);
			}

			// Remove known archive directories WEZs
			foreach (string archiveDirectory in GetArchiveDirectoryList())
			{
				// Unlike Install, this does not check that the folder exists first, because
				// DeleteDirectoryWEZFiles checks that itself.
				directoryPath = System.IO.Path.Combine(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(installPath), archiveDirectory), "Formats");
				DeleteDirectoryWEZFiles(directoryPath);
			}
		}
		/// <summary>
		/// Deletes a folder and everything in it when the folder exists. Any failure, such as a
		/// locked file, is ignored and may leave part of the folder behind.
		/// </summary>
		private static void RemoveDirectory(string directoryPath)
		{
			try
			{
				if (System.IO.Directory.Exists(directoryPath))
				{
					System.IO.Directory.Delete(directoryPath, true);
				}
			}
			catch
			{}
		}
		#endregion
	}

}
