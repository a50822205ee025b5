/*
 * Writes a schedule's task to the Task Scheduler and returns whether that worked. A logon-policy
 * failure is logged. When the caller is interactive, the user may then agree to enable the batch
 * logon right, and the write is tried once more, with a message box for success or failure.
 * Invalid-operation failures are logged and, interactively, shown with their message.
 */
using System.Windows;
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Logic.Scheduling;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;
using MelsaRa.Shared.Lib.UI.Dialogs;

namespace MelsaRa.DiskImage.WinApp.UI.Backup.Controls
{
    using Resources = MelsaRa.DiskImage.Resources.Properties.Resources;

    internal static class ScheduleWriteTaskHelper
    {
        /// <summary>
        /// Returns true only when a write completes, first time or on the retry. runInBackground
        /// suppresses every dialog. callerContext and backupSetId only label log lines.
        /// </summary>
        internal static bool TryWriteTask(Schedule? schedule, bool runInBackground, string callerContext, Guid? backupSetId)
        {
            try
            {
                // A null schedule skips the write and still counts as success.
                schedule?.WriteTask();
                return true;
            }
            catch (TaskSchedulerLogonException ex)
            {
                Log?.Error($"{callerContext}: Logon policy error for backup set {backupSetId}: {ex.Message}");

                if (runInBackground)
                {
                    // No prompt can be shown in the background, so the policy failure just returns
                    // false.
                    return false;
                }

                if (MessageBoxEx.Show(Resources.PolicyEnablement_Prompt, Resources.Error, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
                {
                    Log?.Info($"{callerContext}: User accepted policy enablement prompt");

                    if (BatchLogonPolicyHelper.TryEnableBatchLogonRight())
                    {
                        try
                        {
                            // Single retry. Any exception here, not just the logon one, ends at
                            // the failure message below.
                            schedule?.WriteTask();
                            Log?.Info($"{callerContext}: Task created successfully after policy enablement");
                            MessageBoxEx.Show(Resources.PolicyEnablement_RetrySuccess, Resources.ApplicationName, MessageBoxButton.OK, MessageBoxImage.Information);
                            return true;
                        }
                        catch (Exception retryEx)
                        {
                            Log?.Error($"{callerContext}: Retry after policy enablement failed: {retryEx.Message}");
                            Log?.Debug($"{callerContext}: Retry stack trace: {retryEx.StackTrace}");
                        }
                    }
                    else
                    {
                        Log?.Error($"{callerContext}: Policy enablement failed");
                    }

                    MessageBoxEx.Show(Resources.PolicyEnablement_Failed, Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                else
                {
                    Log?.Info($"{callerContext}: User declined policy enablement prompt");
                }

                // Reached after a decline, a failed enablement or a failed retry.
                return false;
            }
            catch (InvalidOperationException ex)
            {
                // Exception types other than these two are not caught and reach the caller.
                Log?.Error($"{callerContext}: Failed to write task for backup set {backupSetId}: {ex.Message}");
                if (!runInBackground)
                {
                    MessageBoxEx.Show(string.Format(Resources.Error_TaskSchedulerFailed, ex.Message), Resources.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                return false;
            }
        }
    }
}
