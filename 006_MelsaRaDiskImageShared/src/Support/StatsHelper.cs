using MelsaRa.DiskImage.Shared.Logic.FileObjects;
using MelsaRa.Shared.Lib.UI.Converter;

namespace MelsaRa.DiskImage.Shared.Support
{
    public static class StatsHelper
    {
        /// <summary>
        /// How many files and folders are selected below the root and their size, with the numbers
        /// in bold for TextBlockHelper.FormattedText.
        /// </summary>
        public static string GetStatsString(BackupFileObject? root) => string.Format(
            Resources.Properties.Resources.StatsHelper_Selection,
            $"<b>{root?.ChildrenFilesCountEnabled ?? 0}</b>",
            $"<b>{root?.ChildrenFoldersCountEnabled ?? 0}</b>",
            $"<b>{Converter.ConvertBytes((ulong)(root?.ChildrenFilesLengthEnabled ?? 0), 2, true)}</b>");
    }
}
