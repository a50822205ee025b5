using System.Diagnostics;
using Logging = MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskImage.Shared.Logic.Scheduling
{
    /// <summary>
    /// Registers and creates Event Log entries used by hot plug scheduled tasks.
    /// Scheduled tasks use these events to trigger based on disk drive arrival events.
    /// </summary>
    public class HotplugEvent
    {
        /// <summary>
        /// Event Log entry source name for hot plug events.
        /// This name must be used to create an event trigger for a scheduled task.
        /// </summary>
        public const string EventSource = "OODiskImage";

        /// <summary>
        /// Event Log entry type for hot plug events. Must be set to Information event type.
        /// </summary>
        public const EventLogEntryType EventLogEntry = EventLogEntryType.Information;

        /// <summary>
        /// Event Log entry name for hot plug events.
        /// This name must be used to create an event trigger for a scheduled task.
        /// </summary>
        public const string EventLogName = "Application";

        /// <summary>
        /// Event ID for hot plug events.
        /// </summary>
        public const int EventID = 1000;

        /// <summary>
        /// Writes a hot plug event with the specified GUID in the EventData payload.
        /// The GUID is written as EventData[0] so the scheduler can match events to specific tasks.
        /// </summary>
        /// <param name="id">The unique task identifier to embed in the event</param>
        public static void WriteEvent(Guid id)
        {
            // Failures are logged and swallowed, so a missing source or missing rights never
            // reaches the caller. In that case no task is triggered.
            try
            {
                Logging.Internals.Log?.Info($"Creating hot plug event with id '{id}'");
                // The lowercase form must match the GUID text in CreateEventTriggerSubscription
                // exactly, because the XPath Data comparison is literal.
                string idString = id.ToString().ToLowerInvariant();
                using (EventLog eventLog = new EventLog(EventLogName))
                {
                    eventLog.Source = EventSource;
                    // The category is 0. The GUID string becomes EventData[0], which is the value
                    // the subscription query filters on.
                    EventInstance eventInstance = new EventInstance(EventID, 0, EventLogEntry);
                    eventLog.WriteEvent(eventInstance, idString);
                    Logging.Internals.Log?.Debug($"Hot plug event written successfully with GUID in EventData: '{idString}'");
                }
            }
            catch (Exception ex)
            {
                Logging.Internals.Log?.Error($"Creating hot plug event failed.");
                Logging.Internals.Log?.Error(ex);
            }
        }

        /// <summary>
        /// Creates the event source for hot plug events if it does not already exist.
        /// The event source must exist before the scheduled task can register an event trigger.
        /// </summary>
        private static void CreateEventSource()
        {
            // Creating a source needs administrator rights. An existing source is left untouched.
            if (!EventLog.SourceExists(EventSource))
            {
                Logging.Internals.Log?.Info($"Creating event source '{EventSource}' in '{EventLogName}'");
                EventLog.CreateEventSource(EventSource, EventLogName);
            }
        }

        /// <summary>
        /// Creates an event trigger subscription query for the specified task GUID.
        /// The query filters events to match both the event source/ID and the specific task GUID in EventData[0].
        /// </summary>
        /// <param name="id">The unique task identifier to filter events by</param>
        /// <returns>XML query string for the event subscription</returns>
        public static string CreateEventTriggerSubscription(Guid id)
        {
            Logging.Internals.Log?.Info($"Creating event trigger for id '{id}'");
            // The source is registered before the query is returned, so WriteEvent can later log
            // under this provider name.
            CreateEventSource();
            // The query matches on provider name, event ID and the exact lowercase GUID, so each
            // task fires only for its own event. Provider, ID and path must stay in step with the
            // constants above.
            return "<QueryList><Query Id='0' Path='Application'><Select Path='Application'>*[System[Provider[@Name='" + EventSource + "'] and (EventID='" + EventID.ToString() + "')]] and *[EventData[Data='" + id.ToString().ToLowerInvariant() + "']]</Select></Query></QueryList>";
        }
    }
}
