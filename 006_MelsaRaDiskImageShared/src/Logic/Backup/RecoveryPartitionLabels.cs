using System.Linq;
using System.Collections.Generic;

namespace MelsaRa.DiskImage.Shared.Logic.Backup
{
    /// <summary>
    /// Shared definition of recovery partition label patterns
    /// </summary>
    public static class RecoveryPartitionLabels
    {
        // Windows Recovery / System Partition Labels
        private static readonly string[] WindowsRecoveryLabels = new[]
        {
            "Recovery",
            "RECOVERY",
            "Windows RE tools",
            "WINRE",
            "WinRE",
            "System Reserved",
            "EFI System Partition",
            "ESP"
        };

        // OEM Recovery Partition Labels (with and without spaces)
        private static readonly string[] OEMRecoveryLabels = new[]
        {
            "OEM Partition",
            "OEM",
            "Factory Image",
            "Restore",
            "RESTORE",
            "Factory Restore",
            "Recovery Image",
            "Windows Recovery",
            "HP_RECOVERY",
            "HP Recovery",
            "DELLRESTORE",
            "LENOVO_RECOVERY",
            "PQSERVICE",
            "Push Button Reset",
            "PBR Image",
            "RECOVERY_IMAGE",
            "Factory_Image",
            "System_Recovery",
            "Recovery_Partition"
        };

        // Ambiguous patterns that may or may not be recovery partitions
        private static readonly string[] AmbiguousLabels = new[]
        {
            "Boot",
            "OS",
            "Data"
        };

        // Localized patterns (common translations)
        private static readonly string[] LocalizedRecoveryLabels = new[]
        {
            "Wiederherstellung",  // German
            "Récupération",        // French
            "Recuperación",        // Spanish
            "Recuperação",         // Portuguese
            "Ripristino",          // Italian
            "回復",                // Japanese (Kanji)
            "恢复",                // Chinese (Simplified)
            "復原"                 // Chinese (Traditional)
        };

        // Size thresholds for protection (in bytes)
        public const ulong MinRecoveryPartitionSize = 300UL * 1024 * 1024;      // 300 MB minimum
        /// <summary>
        /// 300 MB is 314,572,800 bytes and 20 GB is 21,474,836,480 bytes; the UL suffix keeps the
        /// multiplication in ulong so the 20 GB product does not overflow int.
        /// </summary>
        public const ulong MaxRecoveryPartitionSize = 20UL * 1024 * 1024 * 1024; // 20 GB maximum

        /// <summary>
        /// All known recovery partition labels (excluding ambiguous ones)
        /// </summary>
        public static readonly IReadOnlyList<string> AllRecoveryLabels = 
            WindowsRecoveryLabels
                .Concat(OEMRecoveryLabels)
                .Concat(LocalizedRecoveryLabels)
                .ToArray();

        // HashSet for fast exact-match lookups
        private static readonly HashSet<string> AllRecoveryLabelsSet = 
            new HashSet<string>(AllRecoveryLabels, System.StringComparer.OrdinalIgnoreCase);
        /// <summary>
        /// Ambiguous labels get their own set so exact matching can leave them out unless the
        /// caller asks for them.
        /// </summary>
        private static readonly HashSet<string> AmbiguousLabelsSet = 
            new HashSet<string>(AmbiguousLabels, System.StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Checks if a volume label matches any known recovery partition pattern
        /// </summary>
        /// <param name="volumeLabel">Volume label to check</param>
        /// <param name="includeAmbiguous">Include ambiguous patterns like "Boot", "OS", "Data"</param>
        /// <returns>True if the label matches a recovery partition pattern</returns>
        public static bool IsRecoveryPartitionLabel(string volumeLabel, bool includeAmbiguous = false)
        {
            // Null, empty and whitespace-only labels are never treated as recovery partitions.
            if (string.IsNullOrWhiteSpace(volumeLabel))
                return false;

            // Check known recovery labels
            foreach (var label in AllRecoveryLabels)
            {
                // This is a substring test, not an exact match, so short entries such as "OEM",
                // "ESP" or "Restore" also match any longer label that contains them.
                if (volumeLabel.Contains(label, System.StringComparison.OrdinalIgnoreCase))
                    return true;
            }

            // Check ambiguous labels if requested
            if (includeAmbiguous)
            {
                // With ambiguous labels included, any label containing "OS", "Boot" or "Data"
                // matches, so ordinary volumes can be caught as well.
                foreach (var label in AmbiguousLabels)
                {
                    if (volumeLabel.Contains(label, System.StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }

            // A label matching nothing is reported as not recovery even when the partition size
            // lies within the thresholds; size is not checked here.
            return false;
        }

        /// <summary>
        /// Checks if a volume label exactly matches a known recovery partition label
        /// </summary>
        /// <param name="volumeLabel">Volume label to check</param>
        /// <param name="includeAmbiguous">Include ambiguous patterns like "Boot", "OS", "Data"</param>
        /// <returns>True if the label exactly matches a recovery partition pattern</returns>
        public static bool IsExactRecoveryPartitionLabel(string volumeLabel, bool includeAmbiguous = false)
        {
            // Unlike the substring check, this needs the whole label to equal an entry, ignoring
            // case only, so surrounding spaces make it fail.
            if (string.IsNullOrWhiteSpace(volumeLabel))
                return false;

            // Use HashSet for O(1) exact-match lookup instead of O(N) iteration
            if (AllRecoveryLabelsSet.Contains(volumeLabel))
                return true;

            // Ambiguous entries count only when the caller opts in, which matches the default of
            // the substring check.
            if (includeAmbiguous && AmbiguousLabelsSet.Contains(volumeLabel))
                return true;

            // Localized labels live in the same set, so an exact match on a translated label also
            // returns true.
            return false;
        }

        /// <summary>
        /// Gets a friendly description of what type of recovery partition a label represents
        /// </summary>
        /// <param name="volumeLabel">Volume label</param>
        /// <returns>Description of the partition type, or null if not a recovery partition</returns>
        public static string GetPartitionTypeDescription(string volumeLabel)
        {
            // Null marks both an empty label and an unrecognised one, so callers cannot tell the
            // two apart.
            if (string.IsNullOrWhiteSpace(volumeLabel))
                return null;

            // Check Windows recovery
            if (WindowsRecoveryLabels.Any(l => volumeLabel.Contains(l, System.StringComparison.OrdinalIgnoreCase)))
                return "Windows Recovery Partition";

            // Check OEM recovery
            if (OEMRecoveryLabels.Any(l => volumeLabel.Contains(l, System.StringComparison.OrdinalIgnoreCase)))
                return "OEM Recovery Partition";

            // Check localized
            if (LocalizedRecoveryLabels.Any(l => volumeLabel.Contains(l, System.StringComparison.OrdinalIgnoreCase)))
                return "Recovery Partition (Localized)";

            // Check ambiguous
            if (AmbiguousLabels.Any(l => volumeLabel.Contains(l, System.StringComparison.OrdinalIgnoreCase)))
                return "System Partition (Possible Boot/Recovery)";

            // The checks run in a fixed order of Windows, OEM, localized and then ambiguous, so a
            // label that matches several groups gets the first description.
            return null;
        }
    }
}
