using MelsaRa.DiskImage.Shared.Logic.Status;

namespace MelsaRa.DiskImage.Shared.Report
{
    /// <summary>
    /// Represents one line within a report
    /// </summary>
    public class ReportItem
    {
        public enum ReportItemType { Info, Warning, Error };

        public ReportItemType Type { get; set; }
        public DateTime TimeStamp { get; private set; } = DateTime.UtcNow;

        public PhaseEnum? Phase { get; set; }
        public object[]? Parameters { get; set; }

        /// <summary>
        /// Gets a string representation of this report item.
        /// </summary>
        /// <returns>The string that represents this instance.</returns>
        public override string ToString()
        {
            string s = this.Phase.HasValue ? Report.Phase.MapPhase(Phase) : string.Empty;

            if (Parameters != null)
            {
                int i = 0;

                // Special case: Parameters is not a format string but just existing text in Parameters[0]
                if (!Phase.HasValue)
                {
                    // With no phase, Parameters[0] is used as the whole text and must be a string,
                    // or the cast throws.
                    s = (string)Parameters[i];
                    i++;
                }
                else
                {
                    // Case 1: Contains a #OPERATION# placeholder that needs to be replaced
                    if (s.Contains("#OPERATION#"))
                    {
                        s = s.Replace("#OPERATION#", Parameters[i].ToString());
                        i++;
                    }
                    else if (s.Contains("{0}"))   // Case 2: Parameters is a format string
                    {
                        // Only {0} is filled here; a template with {1} would throw a
                        // FormatException because only one argument is passed.
                        s = string.Format(s, Parameters[i]);
                        i++;
                    }
                }

                // Case 3: Parameters[i] is just a value that needs to be appended
                while (i < Parameters.Length)
                {
                    s += " " + Parameters[i]?.ToString();
                    i++;
                }
            }

            // The timestamp is stored in UTC and shown in local time.
            return $"[{TimeStamp.ToLocalTime():yyyy-MM-dd HH:mm:ss}] [{MapType(Type)}] {s}";
        }

        /// <summary>
        /// Maps the report item type enum to a string
        /// </summary>
        /// <param name="type">Report item type enum</param>
        /// <returns>String representation of the specified type</returns>
        private static string MapType(ReportItemType type)
        {
            return type switch
            {
                ReportItemType.Info => Resources.Properties.Report.ReportType_Info,
                ReportItemType.Warning => global::MelsaRa.DiskImage.Resources.Properties.Report.ReportType_Warning,
                ReportItemType.Error => global::MelsaRa.DiskImage.Resources.Properties.Report.ReportType_Error,

                _ => string.Empty,
            };
        }

        public override bool Equals(object? obj)
        {
            // If parameter is null or types are not equal, return false.
            if (obj is null || GetType() != obj.GetType())
                return false;

            var rhs = (ReportItem)obj;
            // Parameters is compared by reference, so two items with equal but separate arrays are
            // not equal.
            if (Type == rhs.Type && Phase == rhs.Phase && Parameters == rhs.Parameters)
                return true;

            return false;
        }

        public override int GetHashCode()
        {
            // The hash is per instance and does not follow Equals, so equal items can land in
            // different buckets of a hash-based collection.
            return base.GetHashCode();
        }
    }
}
