/*
 * Polls the ready drives every five seconds on a dispatcher timer and, when a drive appears that
 * the previous poll did not have, runs the first backup set that claims its letter through the
 * main window's hotplug runner. A poll only acts when at least one backup set is hotplug-enabled,
 * the previous poll found drives, and more than five seconds have passed since Init. Drive
 * identifiers are cached per letter and dropped once their letter stops showing up. Nothing runs
 * until Init starts the timer.
 */
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Info;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Threading;
using System.IO;

namespace MelsaRa.DiskImage.TrayApp.Logic
{
	class DriveWatcher
	{
		private DispatcherTimer UpdateTimer = null!;
		private readonly object UpdateTimerLock = new object();
		/// <summary>
		/// Drives seen by the last acting poll; new drives are found by comparing against this
		/// list.
		/// </summary>
		private List<DriveIdentifier> PreviousDrivesReady = new List<DriveIdentifier>();
		private DateTime? StartTimeForWatcher;
		/// <summary>
		/// Keyed by the drive name without its trailing slash, e.g. "E:\" becomes "E:", so an
		/// identifier is built once per letter while the drive stays ready.
		/// </summary>
		private Dictionary<string, DriveIdentifier> DriveIdentifierCache = new Dictionary<string, DriveIdentifier>();

		public void Init()
		{
			StartTimeForWatcher = DateTime.Now;
			UpdateTimer = new DispatcherTimer();
			UpdateTimer.Interval = new TimeSpan(0, 0, 0, 5, 0);
			UpdateTimer.Tick += UpdateTimerCallback;
			UpdateTimer.Start();
		}

		/// <summary>
		/// Check for IsLatencyDurationExceeded prevents the first seconds' false positives due to untrustworthy drive enumeration
		/// </summary>
		private void UpdateTimerCallback(object? sender, EventArgs? e)
		{
			UpdateDrives();
		}

		private bool IsHotplugEnabled
		{
			get
			{
				if (SharedConfig.GlobalSettings.BackupSets == null)
					return false;

				if (SharedConfig.GlobalSettings.BackupSets.Any(p => p.IsHotplug))
					return true;

				return false;
			}
		}

		private bool IsLatencyDurationExceeded
		{
			get
			{
				if (StartTimeForWatcher == null)
					return false;

				var startTimeForWatcher = StartTimeForWatcher.Value;
				if ((DateTime.Now - startTimeForWatcher).TotalSeconds > 5)
					return true;

				return false;
			}
		}

		private void UpdateDrives()
		{
			lock (UpdateTimerLock)
			{
				// Returning here also skips updating the baseline, so after hotplug is switched on
				// the first poll only records drives and triggers nothing.
				if (IsHotplugEnabled == false)
					return;

				var currentDrivesReady = GetDrivesReady();

				// On the first poll the baseline is empty and every attached drive would count as
				// added, so nothing is triggered until a baseline exists.
				if (PreviousDrivesReady.Count > 0 && IsLatencyDurationExceeded)
				{
					var drivesAdded = GetDrivesAdded(PreviousDrivesReady, currentDrivesReady);
					if (drivesAdded.Count > 0)
					{
						foreach (var drive in drivesAdded)
						{
							if (drive.DriveLetter != null)
							{
								// Find returns only the first matching set, so one inserted drive
								// starts at most one hotplug backup.
								var backupSet = SharedConfig.GlobalSettings.BackupSets.Find(b => b.ShallHotplugRun(drive.DriveLetter));
								if (backupSet != null)
								{
									MainWindow._mainWindow?.RunHotplug(backupSet);
								}
							}
						}
					}
				}
				// The baseline is replaced on every pass, so a drive that stays attached triggers
				// only once, on the poll where it first appears.
				PreviousDrivesReady = currentDrivesReady;
			}
		}

		private List<DriveIdentifier> GetDrivesReady()
		{
			var result = new List<DriveIdentifier>();
			foreach (var d in DriveInfo.GetDrives())
			{
				if (d.IsReady)
				{
					string driveLetterKey = d.Name.TrimEnd('\\', '/');
					
					if (!DriveIdentifierCache.TryGetValue(driveLetterKey, out var driveIdentifier))
					{
						// A null identifier is neither cached nor listed, so the drive is tried
						// again on the next poll and may then count as added.
						driveIdentifier = DriveIdentifier.FromDriveLetter(d.Name);
						if (driveIdentifier != null)
						{
							DriveIdentifierCache[driveLetterKey] = driveIdentifier;
						}
					}
					
					if (driveIdentifier != null)
					{
						result.Add(driveIdentifier);
					}
				}
			}

			var currentDriveLetters = result.Select(d => d.DriveLetter).ToHashSet();
			// Letters of drives that were removed or are not ready are pruned, so a drive inserted
			// again under the same letter gets a new identifier.
			var obsoleteKeys = DriveIdentifierCache.Keys.Where(k => !currentDriveLetters.Contains(k)).ToList();
			foreach (var obsoleteKey in obsoleteKeys)
			{
				DriveIdentifierCache.Remove(obsoleteKey);
			}

			return result;
		}

		private List<DriveIdentifier> GetDrivesAdded(List<DriveIdentifier> previousDrives, List<DriveIdentifier> newDrives)
		{
			List<DriveIdentifier> result = new List<DriveIdentifier>();
			foreach (var driveIdentifier in newDrives)
			{
				// A drive counts as added only when no previous identifier matches it, so an
				// unchanged drive under the same letter is not reported.
				if (previousDrives.Any(p => p.Matches(driveIdentifier)) == false)
				{
					result.Add(driveIdentifier);
				}
			}
			return result;
		}
	}
}
