/*
 * Holds one label/value row of a backup report, or a separator row when built without arguments;
 * the labelled constructor runs the label through AddColon.
 */
using System;
using System.Text.Json.Serialization;

namespace MelsaRa.DiskImage.Shared.Logic.Backup
{
    public class BackupInfo
    {
        public bool IsSeparator { get; set; }

        public string Label { get; set; } = string.Empty;
        public string Info { get; set; } = string.Empty;
        public bool IsVisible { get; set; } = true;

        public BackupInfo(bool isVisible, string label, string info)
        {
            IsVisible = isVisible;
            Label = AddColon(label);
            Info = info;
        }

        public BackupInfo()
        {
            IsSeparator = true;
        }

        private static string AddColon(string label)
        {
            // The check uses the trimmed colon resource, so a label already ending in the bare
            // colon gets no second one; null or empty labels are returned unchanged.
            if (!string.IsNullOrEmpty(label) && !label.EndsWith(Resources.Properties.Report.Colon.Trim()))
            {
                return label + Resources.Properties.Report.Colon;
            }
            return label;
        }

    }
}
