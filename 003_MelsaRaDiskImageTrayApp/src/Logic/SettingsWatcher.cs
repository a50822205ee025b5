/*
 * Watches a settings file or folder and calls the reload callback on the UI dispatcher when a
 * watched file changes. A background thread checks once a second until the directory exists, then
 * sets up the FileSystemWatcher and ends; for a file only its name is filtered in its parent
 * folder, for a folder subfolders are included. Only Changed events are handled, so created,
 * deleted or renamed files do not trigger a reload.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;

namespace MelsaRa.DiskImage.TrayApp.Logic
{
	internal class SettingsWatcher
	{
		private FileSystemWatcher? FileSystemWatcher;
		private Action ReloadSettingsCallback;
		private Thread CheckPathThread;
		private string? PathObject;

		public SettingsWatcher(Action reloadSettingsCallback, string path, bool isFolder)
		{
			ReloadSettingsCallback = reloadSettingsCallback;
			// For a single file the parent directory is watched and the file name is applied as a
			// filter below.
			PathObject = isFolder ? path : Path.GetDirectoryName(path);

			CheckPathThread = new Thread(() =>
			{
				while (true)
				{
					if (PathObject != null && Directory.Exists(PathObject))
					{
						try
						{
							FileSystemWatcher = new FileSystemWatcher();
							FileSystemWatcher.Path = PathObject;
							FileSystemWatcher.IncludeSubdirectories = isFolder;
							FileSystemWatcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;
							FileSystemWatcher.EnableRaisingEvents = true;
							if (!isFolder)
							{
								FileSystemWatcher.Filter = Path.GetFileName(path);
							}
							FileSystemWatcher.Changed += FileWatcher_OnChanged;
							return;
						}
						catch
						{
						}
					}

					Thread.Sleep(1000);
				}
			});
			// A background thread does not keep the process alive while it still waits for the
			// path to appear.
			CheckPathThread.IsBackground = true;
			CheckPathThread.Start();
		}

		private void FileWatcher_OnChanged(object source, FileSystemEventArgs e)
		{
			// FileSystemWatcher raises events off the UI thread, so the reload is queued on the
			// dispatcher at background priority.
			Application.Current?.Dispatcher?.BeginInvoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() =>
			{
				ReloadSettingsCallback?.Invoke();
			}));
		}
	}
}
