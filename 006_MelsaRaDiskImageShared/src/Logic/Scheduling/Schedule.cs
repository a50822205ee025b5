using Microsoft.Win32.TaskScheduler;
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.Shared.Lib.Base.Config;
using static MelsaRa.Shared.Lib.Base.Logging.Internals;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Principal;
using Task = Microsoft.Win32.TaskScheduler.Task;

namespace MelsaRa.DiskImage.Shared.Logic.Scheduling
{
    /// <summary>
    /// task scheduling class, using namespace Microsoft.Win32.TaskScheduler
    /// </summary>
    [System.Serializable]
    public class Schedule
    {
        /// <summary>
        /// The values are stored, so they must stay fixed; 3 is left unused.
        /// </summary>
        public enum RecurrencePattern { None = -1, Once = 0, Daily, Weekly, Hotplug = 4, Hourly, Continuous };

        protected const int DeleteExpiredTaskAfterHours = 24;
        protected const int OrphanedTaskProtectionMinutes = 5;

        #region Serialized Properties
        /// <summary>
        /// The task name is built from this value, so changing it moves the schedule to a different
        /// task name.
        /// </summary>
        public Guid? ID { get; set; } //set may be public for import, checked manually if task already exists
        public int HotplugStartDelay { get; set; } = 30; //seconds
        public int HotplugNextRunDelay { get; set; } = 86400; //seconds
        public RecurrencePattern Recurrence { get; set; } = RecurrencePattern.None;
        public int RecurEvery { get; set; } = 1;
        public ScheduleWeekly ScheduleWeekly { get; set; } = new ScheduleWeekly();
        #endregion Serialized Properties

        #region Derived InstanceProperties

        private bool? _TaskEnabled = null;
        /// <summary>
        /// returns wether or not the task is enabled
        /// </summary>
        public bool TaskEnabled
        {
            get
            {
                try
                {
                    // Cached after the first lookup; a missing task and any exception both count
                    // as disabled. DeleteTask and _CreateTask reset the cache to null.
                    if (_TaskEnabled == null)
                    {
                        _TaskEnabled = GetTask(TaskName)?.Enabled ?? false;
                    }
                }
                catch
                {
                    _TaskEnabled = false;
                }
                return _TaskEnabled.Value;
            }
        }

        /// <summary>
        /// Continuous interval in seconds for Continuous backup (min 60)
        /// </summary>
        public int ContinuousInterval { get; set; } //Seconds

        /// <summary>
        /// Indicates whether the backup set is triggered by hotplug
        /// </summary>
        public bool IsHotplug
        {
            get
            {
                return Recurrence == RecurrencePattern.Hotplug;
            }
        }

        /// <summary>
        /// Indicates whether the backup set is continuous
        /// </summary>
        public bool IsContinuous
        {
            get
            {
                return Recurrence == RecurrencePattern.Continuous;
            }
        }

        /// <summary>
        /// Indicates whether the backup set is planned
        /// </summary>
        public bool IsPlanned
        {
            get
            {
                return
                    Recurrence == RecurrencePattern.Once ||
                    Recurrence == RecurrencePattern.Daily ||
                    Recurrence == RecurrencePattern.Weekly ||
                    Recurrence == RecurrencePattern.Hourly ||
                    Recurrence == RecurrencePattern.Continuous;
            }
        }

        /// <summary>
        /// Returns true if the task is a one-time task (Recurrence == Once) AND the trigger time + 1 day + 24h (DeleteExpiredTaskAfter)
        /// has passed. This means the task would have been deleted by the Task Scheduler already.
        /// </summary>
        public bool IsExpiredOnceTask
        {
            get
            {
                if (Recurrence == RecurrencePattern.Once && _StartBoundary.HasValue)
                {
                    // Task would self-delete after StartBoundary + 1 day + 24h by the Task Scheduler
                    var selfDeleteTime = _StartBoundary.Value.AddDays(1).AddHours(DeleteExpiredTaskAfterHours);
                    // Compares against the cached start boundary only; if none was ever set or
                    // read, the task is never reported as expired.
                    return selfDeleteTime < DateTime.Now;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true if the task is planned and the StartBoundary (first execution time) is in the past.
        /// This indicates the planned execution time has passed, but the task might still be running or scheduled for next occurrence.
        /// </summary>
        public bool IsStartBoundaryInThePast
        {
            get
            {
                return TaskEnabled && IsPlanned && StartBoundary < DateTime.Now;
            }
        }

        private DateTime? _StartBoundary = null;
        /// <summary>
        /// date and time (first execution time)
        /// </summary>
        public DateTime StartBoundary
        {
            get
            {
                if (_StartBoundary == null)
                {
                    // Default first run is 18:00 local today, or tomorrow if that time has already
                    // passed. The value is then cached, so later reads return the same time even
                    // after it passes.
                    _StartBoundary = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 18, 0, 0,
                        DateTimeKind.Local);
                    if (_StartBoundary < DateTime.Now)
                        _StartBoundary = _StartBoundary.Value.AddDays(1);
                }
                return _StartBoundary.Value;
            }
            set { _StartBoundary = value; }
        }

        /// <summary>
        /// end date for hourly triggers
        /// </summary>
        public DateTime? EndBoundary { get; set; } = null;

        #endregion Derived InstanceProperties

        #region Static Properties

        private static List<Task>? _AllTasks = null;

        /// <summary>
        /// Process-wide cache of every task in all folders, filled on first use and reset to null
        /// after each create or delete. A failed enumeration leaves it null, so callers get null
        /// instead of an exception.
        /// </summary>
        private static List<Task>? AllTasks
        {
            get
            {
                try
                {
                    if (_AllTasks == null)
                    {
                        using (var taskService = new TaskService())
                        {
                            // Create a copy of the tasks list to avoid COM object lifetime issues
                            var taskList = new List<Task>();
                            // Walks the whole tree from the root folder, while creation and
                            // deletion work only on the root folder itself.
                            foreach (var task in taskService.RootFolder.AllTasks)
                            {
                                taskList.Add(task);
                            }
                            _AllTasks = taskList;
                        }
                    }
                }
                catch
                {
                }
                return _AllTasks;
            }
            set
            {
                _AllTasks = value;
            }
        }

        private static string TaskNamePrefix
        {
            get
            {
                return string.Format("Contoso DiskImage Task");
            }
        }
        #endregion Static Properties

        #region Derived Properties

        /// <summary>
        /// task name
        /// </summary>
        private string TaskName
        {
            get
            {
                // Names have the form "prefix GUID". FindOrphanedTasks parses the GUID back out of
                // them, so both places must stay in step.
                return string.Format($"{TaskNamePrefix} {ID}");
            }
        }

        public int? LastTaskResult
        {
            get
            {
                // Disabled or missing tasks give null, not a result code.
                if (!TaskEnabled)
                    return null;

                Task? task = GetTask(TaskName);
                if (task == null)
                    return null;

                return (int?)task.LastTaskResult;
            }
        }

        const int SCHED_S_TASK_HAS_NOT_RUN = 0x00041303;

        private bool _NextScheduledRunTimeChecked = false;
        private DateTime? _NextScheduledRunTime = null;
        public DateTime? NextScheduledRunTime
        {
            get
            {
                // Once the lookup has run, later calls return the cached value, even when that
                // value is null. Only the setter can change it after that.
                if (_NextScheduledRunTime == null || _NextScheduledRunTimeChecked == false)
                {
                    _NextScheduledRunTimeChecked = true;
                    try
                    {
                        if (TaskEnabled)
                        {
                            Task? task = GetTask(TaskName);
                            if (task != null)
                                _NextScheduledRunTime = task.NextRunTime != DateTime.MinValue ? task.NextRunTime : null;
                        }
                        else
                            _NextScheduledRunTime = null;
                    }
                    catch
                    {
                    }
                }
                return _NextScheduledRunTime;
            }
            set
            {
                _NextScheduledRunTime = value;
            }
        }

        #endregion Derived Properties

        /// <summary>
        /// A copy that the caller can change without touching this schedule.
        /// </summary>
        public Schedule Clone()
        {
            var clone = (Schedule)MemberwiseClone();
            clone.ScheduleWeekly = ScheduleWeekly.Clone();
            return clone;
        }

        public void WriteTask()
        {
            // Read before DeleteTask runs, because DeleteTask clears the cached enabled flag and
            // the task itself. A task is recreated whenever it was enabled or the recurrence calls
            // for a trigger.
            bool wasEnabled = TaskEnabled || IsPlanned || IsHotplug;
            Log?.Info($"WriteTask: TaskEnabled={TaskEnabled}, IsPlanned={IsPlanned}, IsHotplug={IsHotplug}, wasEnabled={wasEnabled}, Recurrence={Recurrence}");

            // One-time tasks have themselves auto-deleted, (after StartBoundary + DeleteExpiredTaskAfter),
            // and figuring out all the edge cases (DST) to recreate these precisely is not easy.
            if (IsExpiredOnceTask)
            {
                Log?.Info($"WriteTask: One-time task has expired (StartBoundary={StartBoundary}), deleting without recreation");
                DeleteTask();
                return;
            }

            // Always deletes first, so a changed recurrence never leaves an old trigger beside the
            // new one. Registration below uses CreateOrUpdate regardless.
            DeleteTask();

            if (wasEnabled)
            {
                CreateTask();
            }
            else
            {
                Log?.Info($"WriteTask: Task not enabled, skipping creation");
            }
        }

        private static Task? GetTask(string? taskName)
        {
            return AllTasks?.FirstOrDefault(p => p.Name == taskName);
        }

        public static List<Task>? FindOrphanedTasks(List<Guid> backupSetGuids)
        {
            // Prefix match ignores case, so any task whose name starts with the prefix is a
            // candidate, including ones not created by this class.
            List<Task>? orphanedTasks = AllTasks?.FindAll(p => p.Name.StartsWith(TaskNamePrefix, StringComparison.InvariantCultureIgnoreCase));
            if (orphanedTasks != null)
            {
                // Iterates over a snapshot so entries can be removed from orphanedTasks inside the
                // loop. Whatever is left at the end is reported as orphaned.
                foreach (Task task in orphanedTasks.ToList()) //ToList iteration so we can Remove inside loop
                {
                    // Task names are the prefix, a space, then the GUID, so the rest after the
                    // prefix is trimmed and parsed. Names with the prefix but no parseable GUID
                    // stay in the list and count as orphaned.
                    string guidString = task.Name.Substring(TaskNamePrefix.Length).Trim();
                    try
                    {
                        Guid guid;
                        if (Guid.TryParse(guidString, out guid))
                        {
                            // A task whose GUID belongs to a known backup set is never orphaned.
                            if (backupSetGuids.Contains(guid))
                            {
                                orphanedTasks.Remove(task);
                            } else
                            {
                                // Check if task is currently running - don't treat as orphaned
                                bool isRunning = task.State == TaskState.Running;
                                if (isRunning)
                                {
                                    Log?.Debug($"FindOrphanedTasks: Task {task.Name} is currently running, not treating as orphaned");
                                    orphanedTasks.Remove(task);
                                    continue;
                                }

                                // Check if task is scheduled to run soon (within next few minutes)
                                // This protects recently created tasks where the GUID might not be in the list yet
                                bool isScheduledSoon = task.NextRunTime != DateTime.MinValue &&
                                                      task.NextRunTime > DateTime.Now &&
                                                      task.NextRunTime < DateTime.Now.AddMinutes(OrphanedTaskProtectionMinutes);
                                if (isScheduledSoon)
                                {
                                    Log?.Debug($"FindOrphanedTasks: Task {task.Name} is scheduled to run soon ({task.NextRunTime}), not treating as orphaned");
                                    orphanedTasks.Remove(task);
                                    continue;
                                }

                                Log?.Debug($"FindOrphanedTasks: Found orphaned task {task.Name} ({guidString})");
                            }
                        }
                        else
                        {
                            Log?.Debug($"FindOrphanedTasks: Failed to parse GUID from task name '{task.Name}' (substring='{guidString}')");
                        }
                    }
                    catch (Exception ex)
                    {
                        // A task that throws here, for example when reading State or NextRunTime,
                        // stays in the result and is treated as orphaned.
                        Log?.Debug($"FindOrphanedTasks: Exception processing task '{task.Name}': {ex.Message}");
                    }
                }
            }
            return orphanedTasks;
        }

        public static bool DeleteTasks(List<Task> tasks)
        {
            // Stops at the first failed deletion and returns false, so tasks later in the list are
            // left in place. FortressMode blocks deletion entirely.
            if (SharedConfig.IsFortressMode)
            {
                return false;
            }

            foreach (Task task in tasks)
            {
                if (!_DeleteTask(task.Name))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Removes all scheduled tasks that belong to this application.
        /// This includes all tasks that start with the application's task prefix.
        /// Can only be called if the user has permission to modify the Windows Task Scheduler.
        /// </summary>
        /// <returns>
        /// The number of tasks successfully removed, or -1 if the operation was not permitted (FortressMode),
        /// or -2 if an unexpected error occurred.
        /// </returns>
        public static int RemoveAllApplicationTasks()
        {
            // Returns -1 only for FortressMode and -2 only for an exception outside the per-task
            // loop. Failures on single tasks are logged and the loop moves on.
            if (SharedConfig.IsFortressMode)
            {
                Log?.Warning("RemoveAllApplicationTasks: Cannot remove tasks in FortressMode");
                return -1;
            }

            try
            {
                Log?.Info("RemoveAllApplicationTasks: Starting task removal");

                // Get all tasks that belong to this application
                List<Task>? applicationTasks = AllTasks?.FindAll(p => p.Name.StartsWith(TaskNamePrefix, StringComparison.InvariantCultureIgnoreCase));

                if (applicationTasks == null || applicationTasks.Count == 0)
                {
                    Log?.Info("RemoveAllApplicationTasks: No tasks found to remove");
                    return 0;
                }

                int removedCount = 0;
                foreach (Task task in applicationTasks)
                {
                    try
                    {
                        Log?.Debug($"RemoveAllApplicationTasks: Removing task '{task.Name}'");
                        if (_DeleteTask(task.Name))
                        {
                            removedCount++;
                        }
                        else
                        {
                            Log?.Warning($"RemoveAllApplicationTasks: Failed to remove task '{task.Name}'");
                        }
                    }
                    catch (Exception ex)
                    {
                        Log?.Error($"RemoveAllApplicationTasks: Error removing task '{task.Name}': {ex.Message}");
                        // Continue with other tasks even if one fails
                    }
                }

                // Clear the cache so it will be refreshed next time
                AllTasks = null;

                Log?.Info($"RemoveAllApplicationTasks: Successfully removed {removedCount} of {applicationTasks.Count} task(s)");
                return removedCount;
            }
            catch (Exception ex)
            {
                Log?.Error("RemoveAllApplicationTasks: Unexpected error during task removal", ex);
                return -2;
            }
        }

        private void CreateTask()
        {
            Log?.Debug("TaskScheduler.Create");

            // With only one trigger possible, a RecurrencePattern of None yields no trigger and no
            // task is created.
            using (Trigger? trigger = CreateTrigger()) //only one trigger is possible with task scheduler api v1
            {
                if (trigger != null)
                {
                    _CreateTask(trigger);
                }
            }
        }

        // HRESULT for 0x80070569 - Logon type not granted
        private const int HRESULT_LOGON_NOT_GRANTED = unchecked((int)0x80070569);

        private void _CreateTask(Microsoft.Win32.TaskScheduler.Trigger trigger)
        {
            // Without an ID there is no task name to use and no action parameter to pass, so
            // nothing is registered.
            if (ID != null)
            {
                // Clears the cached enabled flag so the next read sees the newly registered task.
                _TaskEnabled = null;

                // Validate executable path
                string executablePath = Product.ExecutablePath;
                // Fails before anything touches the scheduler, so the old task, already deleted by
                // WriteTask, is not replaced by one that points at a missing program.
                if (string.IsNullOrEmpty(executablePath) || !System.IO.File.Exists(executablePath))
                {
                    Log?.Error($"_CreateTask: Executable path is invalid or not found: '{executablePath}'");
                    throw new InvalidOperationException(string.Format(Resources.Properties.Resources.Error_TaskSchedulerExecutableNotFound, executablePath ?? string.Empty));
                }

                string workingDirectory = System.IO.Path.GetDirectoryName(executablePath)!;

                using (TaskService taskService = new TaskService())
                {
                    // https://github.com/dahall/taskscheduler
                    // https://github.com/dahall/taskscheduler/wiki/Ex101BasicTask
                    // https://learn.microsoft.com/en-us/previous-versions/windows/desktop/taskschd/taskfolder-registertaskdefinition
                    // https://learn.microsoft.com/en-us/windows/win32/taskschd/logon-tasksettings-logonhour
                    // https://learn.microsoft.com/en-us/windows/win32/taskschd/taskschedulerschema-settings-mixedinstancespolicy-complextype#instancesposition-queue-instances-simultaneously
                    //
                    // TaskSettings Props
                    // https://learn.microsoft.com/en-us/windows/win32/taskschd/tasksettings
                    // https://github.com/dahall/taskscheduler/blob/master/TaskScheduler/TaskSettings.cs
                    //
                    // WeeklyTrigger
                    // https://github.com/dahall/taskscheduler/blob/master/TaskScheduler/TaskTrigger.cs
                    //
                    // https://github.com/dahall/taskscheduler/blob/master/TaskScheduler/Triggers/WeeklyTrigger.cs

                    TaskDefinition td = taskService.NewTask();
                    // Set the description - helps identify the task and is good practice
                    td.RegistrationInfo.Description = Resources.Properties.Resources.TaskScheduler_Description;
                    // Use InteractiveToken to run as the current user with their identity
                    //https://github.com/dahall/taskscheduler/blob/master/TaskScheduler/Action.cs
                    // Note: InteractiveToken may require the user to be logged in, but works when running interactively
                    td.Principal.LogonType = TaskLogonType.InteractiveToken;
                    // Use Highest privileges to allow immediate backup execution without requiring task elevation
                    // This allows the backup process to run immediately without requiring a manual task restart
                    td.Principal.RunLevel = TaskRunLevel.Highest;

                    if (Recurrence == RecurrencePattern.Once)
                    {
                        // The end boundary is one day after the trigger's start. The scheduler
                        // can only expire the task, and delete it 24 hours later, if the trigger
                        // has an end boundary.
                        trigger.EndBoundary = trigger.StartBoundary.AddDays(1);
                        // Set DeleteExpiredTaskAfter to 24 hours after the task would run
                        td.Settings.DeleteExpiredTaskAfter = TimeSpan.FromHours(DeleteExpiredTaskAfterHours);
                    }


                    td.Triggers.Add(trigger); //only one trigger is possible with task scheduler api v1

                    // The path is quoted so that spaces in it do not split the command. The
                    // working directory is the executable's folder.
                    td.Actions.Add(new ExecAction("\"" + executablePath + "\"", AppParameters.CreateParam(ID.Value), workingDirectory));

                    // Configure task settings to ensure it runs even if not set to "Run whether user is logged on or not"
                    td.Settings.DisallowStartIfOnBatteries = false;
                    td.Settings.StopIfGoingOnBatteries = false;
                    td.Settings.StartWhenAvailable = true;
                    // Queue further instances while one is running
                    td.Settings.MultipleInstances = TaskInstancesPolicy.Queue;
                    // Ensure immediate execution when triggered - disable execution time limit
                    td.Settings.ExecutionTimeLimit = TimeSpan.Zero;

                    // Register the task - Microsoft recommends providing credentials for reliability
                    // https://learn.microsoft.com/en-us/windows/win32/taskschd/taskfolder-registertaskdefinition
                    // https://learn.microsoft.com/en-us/windows/win32/taskschd/task-security-contexts
                    // https://learn.microsoft.com/en-us/windows/win32/api/taskschd/ne-taskschd-task_logon_type
                    // https://learn.microsoft.com/en-us/windows/win32/api/taskschd/ne-taskschd-task_run_level
                    //
                    // Validation results can be found in Event Viewer -> Applications and Services Logs -> Microsoft -> Windows -> TaskScheduler
                    // Look for events 100-199 related to task validation

                    try
                    {
                        // Get the current user's identity for the principal
                        // Use WindowsIdentity to get the user identity that works without credentials
                        string userIdentity = WindowsIdentity.GetCurrent().Name;
                        
                        Log?.Debug($"_CreateTask: Registering task '{TaskName}' for user '{userIdentity}' with RunLevel=Highest, LogonType=InteractiveToken, Path='{executablePath}', WorkingDir='{workingDirectory}'");
                        
                        // Register the task with TaskType: TaskLogonType.InteractiveToken explicitly 
                        // The task will run with the highest privileges when triggered
                        taskService.RootFolder.RegisterTaskDefinition(TaskName, td, 
                            TaskCreation.CreateOrUpdate, 
                            userIdentity, // User identity (no credentials needed for InteractiveToken)
                            null, // No password needed for InteractiveToken
                            TaskLogonType.InteractiveToken, // LogonType is required when userId is provided
                            null); // No SDDL needed

                        Log?.Info($"_CreateTask: Task '{TaskName}' registered successfully");
                    }
                    catch (UnauthorizedAccessException uex)
                    {
                        Log?.Error($"_CreateTask: Access denied when creating task '{TaskName}'. This may require administrator privileges.");
                        Log?.Error($"_CreateTask: Exception: {uex.Message}");
                        throw new InvalidOperationException("Failed to create scheduled task: Access denied. Administrator privileges may be required.", uex);
                    }
                    catch (System.Runtime.InteropServices.COMException comex) when (comex.HResult == HRESULT_LOGON_NOT_GRANTED)
                    {
                        // Logon type not granted - user may not have required logon rights
                        Log?.Error($"_CreateTask: Logon type not granted for task '{TaskName}'. Error: 0x{comex.HResult:X8} ({comex.HResult})");
                        Log?.Error($"_CreateTask: The user may not have the required logon rights. Exception: {comex.Message}");
                        throw new TaskSchedulerLogonException(Resources.Properties.Resources.Error_TaskSchedulerLogonFailed, comex);
                    }
                    catch (Exception ex)
                    {
                        Log?.Error($"_CreateTask: Failed to create task '{TaskName}'");
                        Log?.Error($"_CreateTask: Exception: {ex.Message}");
                        Log?.Debug($"_CreateTask: Stack Trace: {ex.StackTrace}");
                        throw new InvalidOperationException($"Failed to create scheduled task: {ex.Message}", ex);
                    }

                    // Reached only after a successful registration, because every catch rethrows.
                    AllTasks = null;
                }
            }
        }

        private static string SecureStringToString(SecureString secureString)
        {
            if (secureString == null)
                throw new ArgumentNullException("secureString");

            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(secureString);
                return Marshal.PtrToStringUni(valuePtr) ?? string.Empty;
            }
            finally
            {
                // Zeroes the unmanaged copy of the text before freeing it. Freeing IntPtr.Zero,
                // when allocation failed, does nothing.
                Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        /// <summary>
        /// Delete the task
        /// </summary>
        public void DeleteTask()
        {
            if (!SharedConfig.IsFortressMode)
            {
                _DeleteTask(TaskName);
                // Both caches are cleared even when the delete failed, for example because the
                // task did not exist.
                _TaskEnabled = null;
                AllTasks = null;
            }
        }

        private static bool _DeleteTask(string taskName)
        {
            try
            {
                //http://taskscheduler.codeplex.com/
                using (TaskService taskService = new TaskService())
                {
                    // The false argument makes a missing task throw; the catch then reports the
                    // failure as false.
                    taskService.RootFolder.DeleteTask(taskName, false);
                }
                return true;
            }
            catch (Exception ex)
            {
                Log?.Debug($"_DeleteTask: Exception: {ex.Message}");
                Log?.Debug($"_DeleteTask: Stack Trace: {ex.StackTrace}");
            }

            return false;
        }

        private DateTime GetStartBoundary()
        {
            var adjustedDateTime = this.StartBoundary;

            var compareTo = DateTime.Now;
            // A continuous task whose start is in the past starts one minute from now. Any other
            // past start moves forward by exactly one day. Example: a 18:00 start read at 20:00
            // two days later still lands in the past.
            if (this.IsContinuous && adjustedDateTime < compareTo)
            {
                adjustedDateTime = compareTo.AddMinutes(1);
            }
            else if (adjustedDateTime < compareTo)
            {
                adjustedDateTime = adjustedDateTime.AddDays(1);
            }

            // Forces local kind so the scheduler reads the time as local and not as UTC.
            adjustedDateTime = DateTime.SpecifyKind(adjustedDateTime, DateTimeKind.Local);
            Log?.Debug($"TaskScheduler.GetTrigger: {adjustedDateTime} (Kind: {adjustedDateTime.Kind}, Recurrence: {this.Recurrence})");
            return adjustedDateTime;
        }

        private Trigger? CreateTrigger()
        {
            switch (Recurrence)
            {
                case RecurrencePattern.Hotplug:
                    // Hotplug needs the ID to build its event subscription; without one there is
                    // no trigger and no task.
                    return ID != null ? new EventTrigger() { Subscription = HotplugEvent.CreateEventTriggerSubscription((Guid)ID) } : null;
                case RecurrencePattern.Once:
                    return new TimeTrigger()
                    {
                        StartBoundary = GetStartBoundary()
                    };
                case RecurrencePattern.Daily:
                    return new DailyTrigger((short)1)
                    {
                        StartBoundary = GetStartBoundary(),
                        DaysInterval = (short)this.RecurEvery
                    };
                case RecurrencePattern.Weekly:
                    return new WeeklyTrigger(Microsoft.Win32.TaskScheduler.DaysOfTheWeek.Sunday, 1)
                    {
                        StartBoundary = GetStartBoundary(),
                        DaysOfWeek = ScheduleWeekly.Convert2DaysOfTheWeek,
                        WeeksInterval = (short)this.RecurEvery
                    };
                case RecurrencePattern.Hourly:
                    var trigger = new DailyTrigger((short)1)
                    {
                        StartBoundary = GetStartBoundary(),
                        DaysInterval = 1 // TaskScheduler is designed this way
                    };
                    // Example: RecurEvery 3 repeats every 3 hours inside each daily run.
                    trigger.Repetition.Interval = TimeSpan.FromHours((double)this.RecurEvery);

                    if (this.EndBoundary.HasValue)
                    {
                        DateTime endDateTime = DateTime.SpecifyKind(this.EndBoundary.Value, DateTimeKind.Local);

                        trigger.EndBoundary = endDateTime;

                        // Calculate the duration
                        TimeSpan duration = endDateTime - GetStartBoundary();

                        if (duration.TotalDays >= 1)
                        {
                            trigger.Repetition.Duration = TimeSpan.FromHours(24);
                        }
                        else
                        {
                            trigger.Repetition.Duration = duration;
                        }
                    }
                    else
                    {
                        trigger.Repetition.Duration = TimeSpan.FromHours(24);
                    }

                    return trigger;

                case RecurrencePattern.Continuous:
                    var continuousTrigger = new TimeTrigger()
                    {
                        StartBoundary = GetStartBoundary()
                    };
                    // Ensure minimum 60 seconds (Task Scheduler requirement)
                    int intervalSeconds = this.ContinuousInterval >= 60 ? this.ContinuousInterval : 60;
                    continuousTrigger.Repetition.Interval = TimeSpan.FromSeconds(intervalSeconds);
                    // Set Duration to 0 (TimeSpan.Zero) to repeat indefinitely
                    continuousTrigger.Repetition.Duration = TimeSpan.Zero;
                    // Explicitly set StopAtDurationEnd to false to ensure repetition continues indefinitely
                    continuousTrigger.Repetition.StopAtDurationEnd = false;
                    return continuousTrigger;
                default: //RecurrencePattern.None
                    return null;
            }
        }

        /// <summary>
        /// Gets the backup strategy overlay for today based on the overlay configuration
        /// </summary>
        /// <returns>The backup strategy for today, or null if no overlay is defined</returns>
        public ScheduledBackupStrategy? GetBackupStrategyForToday()
        {
            Log?.Debug($"GetBackupStrategyForToday");
            // A disabled or missing task gives null, which is different from UsePredefined.
            if (!TaskEnabled)
            {
                return null;
            }

            // Only weekly schedules carry per-day strategies; every other recurrence uses the
            // predefined strategy.
            if (Recurrence != RecurrencePattern.Weekly)
            {
                Log?.Debug($"GetBackupStrategyForToday: UsePredefined");
                return ScheduledBackupStrategy.UsePredefined;
            }

            // DayOfWeek casts to 0 for Sunday through 6 for Saturday, which matches the numbering
            // documented on ScheduleWeekDayBackupStrategy.
            int dayOfWeek = (int)DateTime.Now.DayOfWeek;
            ScheduledBackupStrategy? scheduledBackupStrategy = ScheduleWeekly.GetStrategyForDay(dayOfWeek);

            Log?.Debug($"GetBackupStrategyForToday: dayOfWeek={dayOfWeek}, scheduledBackupStrategy ={scheduledBackupStrategy}");

            return scheduledBackupStrategy;
        }

    }

    public class ScheduleWeekDayBackupStrategy
    {
        public int WeekDay { get; set; }

        /// <summary>
        /// The backup strategy to use for this day
        /// DayOfWeek starts at Sunday = 0; Monday = 1;...
        /// </summary>
        public MelsaRa.DiskImage.Shared.Logic.Backup.BackupStrategy? BackupStrategy { get; set; }


        #region derived properties
        [System.Xml.Serialization.XmlIgnore]
        public int BackupStrategyIndex
        {
            get
            {
                // Index 0 means no strategy; 1 to 3 follow Full, Incremental, Differential.
                // Round-trips with the setter only while the enum order stays as the setter
                // assumes.
                if(BackupStrategy == MelsaRa.DiskImage.Shared.Logic.Backup.BackupStrategy.Full)
                    return 1;
                else if(BackupStrategy == MelsaRa.DiskImage.Shared.Logic.Backup.BackupStrategy.Incremental)
                    return 2;
                else if(BackupStrategy == MelsaRa.DiskImage.Shared.Logic.Backup.BackupStrategy.Differential)
                    return 3;
                else
                    return 0;
            }
            set
            {
                if(value > 0 && value <= 3)
                    BackupStrategy = (MelsaRa.DiskImage.Shared.Logic.Backup.BackupStrategy)(value - 1);
                else
                    BackupStrategy = null;
            }
        }

        #endregion
    }
}
