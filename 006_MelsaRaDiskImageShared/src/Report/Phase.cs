using MelsaRa.DiskImage.Shared.Logic.Status;

namespace MelsaRa.DiskImage.Shared.Report
{
    /// <summary>
    /// Texts of phases and results for reports.
    /// </summary>
    public static class Phase
    {
        public static string MapPhase(PhaseEnum? phase)
        {
            return phase.HasValue ? Resources.Properties.Report.ResourceManager.GetString("Phase_" + phase.Value, Resources.Properties.Report.Culture) ?? phase.Value.ToString() : string.Empty;
        }

        /// <summary>
        /// The result of an operation, e.g. "File backup: Finished"; a job still running shows its phase.
        /// </summary>
        public static string MapStatus(PhaseEnum? phase, Operation operation)
        {
            return $"{operation}{Resources.Properties.Report.Colon} {MapPhase(phase)}";
        }
    }
}
