/*
 * Shows a countdown before a hotplug backup and records in RunBackup whether it should run. Init,
 * called when the window loads, sets the deadline from the set's HotplugStartDelay, or 30 seconds
 * without one, and starts a task that reports the remaining seconds every 250 ms through Progress,
 * whose handler updates the bar and texts on the UI thread. When the deadline passes or the token
 * is cancelled, the task reports a final result, true on timeout or OK and false on Cancel, and
 * the handler stores it and closes the window.
 */
using Microsoft.Win32;
using MelsaRa.DiskImage.Shared;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.TrayApp.Logic;
using MelsaRa.Shared.Lib.UI.Support.Icons;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Resources.Properties;

namespace MelsaRa.DiskImage.TrayApp.UI.Dialogs
{
	public partial class HotplugDialog : Window
	{
		private string BackupDescription = string.Empty;
		private Task CountdownTask = null!;
		private DateTime? EndTime;
		private BackupSet? BackupSet;
		private bool UserManuallyStartedBackup = false;

		/// <summary>
		/// Read by the caller after the window closes; it stays false unless a final true result
		/// was reported.
		/// </summary>
		public bool RunBackup { get; set; }
		private IProgress<(int, bool?)>? Progress { get; set; }
		private CancellationTokenSource? CancellationTokenSource { get; set; }

		public HotplugDialog(BackupSet? backupSet)
		{
			InitializeComponent();
			BackupSet = backupSet;
			ProductLogo.Source = AppIcon.GetIcon(SharedGlobals.ApplicationIcon);
		}

		protected override void OnActivated(EventArgs e)
		{
			InvalidateMeasure();
			base.OnActivated(e);
		}

		public void Init()
		{
			// Maximum and Value start equal, so the bar begins full and shrinks as seconds are
			// reported.
			ProgressBar.Maximum = ProgressBar.Value = BackupSet?.Schedule?.HotplugStartDelay ?? 30;
			// With a delay of 30 the deadline is now plus 30 seconds; the countdown measures
			// against this fixed time, not against elapsed ticks.
			EndTime = DateTime.Now + new TimeSpan(hours: 0, minutes: 0, seconds: BackupSet?.Schedule?.HotplugStartDelay ?? 30);

			if (BackupSet != null)
			{
				BackupSetViewModel viewModel = new BackupSetViewModel(BackupSet);
				BackupDescription = viewModel.DisplayBackupTitle;
			}

			CancellationTokenSource = new CancellationTokenSource();
			// Progress is created here on the UI thread during Loaded, so every report runs its
			// handler on the UI thread.
			Progress = new Progress<(int, bool?)>(progressState =>
			{
				// A value in the second item marks the final report; it decides RunBackup and ends
				// the dialog.
				if (progressState.Item2.HasValue)
				{
					RunBackup = progressState.Item2.Value;
					Close();
				}
				else if (progressState.Item1 != ProgressBar.Value)
				{
					ProgressBar.Value = progressState.Item1;
					Status1Text.Text = global::MelsaRa.DiskImage.Resources.Properties.TrayApp.HotplugDialog_Explanation + Environment.NewLine + Environment.NewLine + BackupDescription;
					if (BackupSet?.HotplugDriveIdentifier != null)
					{
						string driveDescription = string.Format(global::MelsaRa.DiskImage.Resources.Properties.TrayApp.HotplugDialog_DriveInfo, BackupSet.HotplugDriveIdentifier.GetDescription());
						Status1Text.Text += Environment.NewLine + driveDescription;
					}
					Status2Text.Text = string.Format(global::MelsaRa.DiskImage.Resources.Properties.TrayApp.StartIn_Template, progressState.Item1);
				}
			});

			CountdownTask = new Task(() =>
			{
				RunCountdown();
			});
			CountdownTask.Start();
		}

		private void RunCountdown()
		{
			while (true)
			{
				// The cast truncates, so 29.7 seconds left shows 29 and anything under one second
				// gives 0 and ends the countdown.
				int secondsRemaining = (int)((EndTime - DateTime.Now)?.TotalSeconds ?? 0);
				if ((CancellationTokenSource?.IsCancellationRequested ?? false) || secondsRemaining <= 0)
				{
					// After a timeout the result is true; after cancellation it is true only if OK
					// set the flag, so Cancel yields false.
					Progress?.Report((0, UserManuallyStartedBackup || secondsRemaining <= 0));
					break;
				}
				else
				{
					Progress?.Report((secondsRemaining, null));
				}
				Thread.Sleep(250);
			}
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			Init();
		}

		private void Window_Closing(object sender, CancelEventArgs e)
		{
			// Closed by its title bar the backup is skipped: the countdown stops and reports
			// nothing more, so it never closes the closed window again.
			Progress = null;
			CancellationTokenSource?.Cancel();
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			CancellationTokenSource?.Cancel();
		}

		private void OKButton_Click(object sender, RoutedEventArgs e)
		{
			// The flag is set before cancelling so the countdown already sees it when it notices
			// the cancellation.
			UserManuallyStartedBackup = true;
			CancellationTokenSource?.Cancel();
		}
	}
}
