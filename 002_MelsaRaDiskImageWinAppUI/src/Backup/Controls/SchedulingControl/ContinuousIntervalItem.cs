/*
 * Pairs an interval length in seconds with the text shown for it; ToString returns that text, so
 * list controls display it directly.
 */
namespace MelsaRa.DiskImage.WinApp.UI.Backup.Controls.SchedulingControl
{
    public class ContinuousIntervalItem
    {
        public int Seconds { get; set; }
        public string DisplayText { get; set; }

        public ContinuousIntervalItem(int seconds, string displayText)
        {
            Seconds = seconds;
            DisplayText = displayText;
        }

        public override string ToString()
        {
            return DisplayText;
        }
    }
}
