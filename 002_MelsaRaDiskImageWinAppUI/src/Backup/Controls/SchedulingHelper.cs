using System.Security.Principal;
using System.Windows;
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.Logic.Scheduling;
using MelsaRa.DiskImage.WinApp.UI.Backup.Dialogs;
using MelsaRa.Shared.Lib.Base.Settings;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskImage.WinApp.UI.Backup.Controls
{
    using Resources = MelsaRa.DiskImage.Resources.Properties.Resources;

    internal class SchedulingHelper
    {
        /// <summary>
        /// Returns true only when the user confirmed the dialog and the set now holds the new
        /// schedule. Portable mode, a null set or a set without a schedule all return false with no
        /// dialog.
        /// </summary>
        internal static bool ShowScheduleDialog(BackupSet backupSet, bool allowRunImmediately)
        {
            if (SharedConfig.IsPortable)
            {
                MessageBoxEx.Show(MelsaRa.DiskImage.Resources.Properties.Scheduling.NotAvailableDialog_Scheduling_Portable, Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Information);
                return false;
            }

            if (backupSet == null)
            {
                return false;
            }

            // Runs before the null check because the set may have no schedule until this call
            // creates one.
            backupSet.CreateOrUpdateSchedule();

            if (backupSet.Schedule == null)
            {
                return false;
            }

            var dialog = new SchedulingDialog(backupSet.Schedule, backupSet.LastBackupDate, allowRunImmediately, backupSet.RunImmediately);
            if (dialog.ShowDialog() == true)
            {
                using (new WaitCursor())
                {
                    // Stores a clone, so later changes to the dialog's schedule object do not
                    // reach the backup set.
                    backupSet.Schedule = dialog.NewSchedule!.Clone();
                    backupSet.RunImmediately = dialog.RunImmediately;
                    // The tray app starts a hotplug set when this drive, where its backups go, is plugged in.
                    backupSet.UpdateHotplugDrive();
                }

                return true;
            }

            return false;
        }

        internal static bool IsCurrentUserDomainUser
        {
            get
            {
                string[] userInfo = WindowsIdentity.GetCurrent().Name.Split('\\');

                return userInfo.Length == 2 && userInfo[0].ToUpper() != Environment.MachineName.ToUpper();
            }
        }

        internal static bool IsCurrentUserMemberOfBackupOperators
        {
            get
            {
                // Despite the name, this also returns true for administrators, through the
                // scheduled-task check below.
                try
                {
                    // Method 1: Check using WindowsBuiltInRole (traditional approach)
                    var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());

                    if (principal.IsInRole(WindowsBuiltInRole.BackupOperator))
                    {
                        return true;
                    }

                    // Method 2: Check using well-known SID for Backup Operators group
                    var backupOperatorsSid = new SecurityIdentifier("S-1-5-32-551");
                    if (principal.IsInRole(backupOperatorsSid))
                    {
                        return true;
                    }

                    // Method 3: Alternative check - verify if user can create scheduled tasks
                    return CanCreateScheduledTasks();
                }
                catch
                {
                    // Fallback to simple check if enhanced methods fail
                    try
                    {
                        // If the first checks throw, only the built-in role test is retried, and
                        // any further exception gives false.
                        var principal = new WindowsPrincipal(WindowsIdentity.GetCurrent());
                        return principal.IsInRole(WindowsBuiltInRole.BackupOperator);
                    }
                    catch
                    {
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Returns true for members of Administrators or Backup Operators. An unparsable SID is
        /// skipped, and any other failure gives false.
        /// </summary>
        private static bool CanCreateScheduledTasks()
        {
            try
            {
                // Additional validation: Check if user has administrative privileges
                // which would also allow scheduled task creation
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    var principal = new WindowsPrincipal(identity);

                    // If user is an administrator, they can definitely create scheduled tasks
                    if (principal.IsInRole(WindowsBuiltInRole.Administrator))
                    {
                        return true;
                    }

                    // Check for specific well-known SIDs that allow scheduled task creation
                    var allowedGroups = new[]
                    {
                        "S-1-5-32-551", // Backup Operators
                        "S-1-5-32-544", // Administrators
                    };

                    foreach (var sidString in allowedGroups)
                    {
                        try
                        {
                            var sid = new SecurityIdentifier(sidString);
                            if (principal.IsInRole(sid))
                            {
                                return true;
                            }
                        }
                        catch
                        {
                            // Skip invalid SIDs
                            continue;
                        }
                    }
                }

                return false;
            }
            catch
            {
                // If all checks fail, assume no permission
                return false;
            }
        }
    }
}
