/*
 * A list of report items that can compare a new item against the latest item carrying a phase.
 */
namespace MelsaRa.DiskImage.Shared.Report
{
    /// <summary>
    /// A collection of report items
    /// </summary>
    public class ReportItemCollection : List<ReportItem>
    {
        public bool LastItemIdentical(ReportItem reportItem)
        {
            if (this.Count > 0)
            {
                // Items without a phase are passed over. Equals compares Type, Phase and the
                // Parameters array reference, so separate arrays with the same content do not
                // match.
                var lastItem = this.FindLast(p => p.Phase.HasValue);
                if (lastItem != null)
                    return reportItem.Equals(lastItem);
            }

            return false;
        }
    }
}
