/*
 * Shows Microsoft.Win32 open, save and folder dialogs for backups and builds their filter strings.
 * Each filter entry has the form "Text (patterns)|patterns", and entries are joined with "|".
 * BrowseForBackupFile lists the backup kinds asked for. It puts a combined entry first when more
 * than one kind is chosen and always ends with All files. A start folder is passed only when it
 * exists; otherwise it is left empty.
 */
using System.Collections.Generic;
using System.Linq;
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Configuration;
using Microsoft.Win32;
using Texts = MelsaRa.DiskImage.Resources.Properties.Resources;

namespace MelsaRa.DiskImage.Shared.UI.Support
{
    /// <summary>
    /// The open, save and folder dialogs for backups; each returns null (or an empty list) when the
    /// user cancels.
    /// </summary>
    public static class FileDialogs
    {
        /// <summary>Opens a backup file of the kinds asked for.</summary>
        public static string BrowseForBackupFile(string title, bool diskImages = true, bool fileBackups = true, bool virtualDisks = true)
        {
            var patterns = new List<(string Text, string Extensions)>();
            if (diskImages)
            {
                patterns.Add((Texts.FileDialogs_Filter_DiskImages, "*" + SharedGlobals.FileExtension_DiskImage));
            }
            if (fileBackups)
            {
                patterns.Add((Texts.FileDialogs_Filter_FileBackups, "*" + SharedGlobals.FileExtension_FileBackup));
            }
            if (virtualDisks)
            {
                patterns.Add((Texts.FileDialogs_Filter_VirtualDisks, $"*{SharedGlobals.FileExtension_VHDImage};*{SharedGlobals.FileExtension_VHDXImage}"));
            }
            // With two or more kinds, the combined entry joins their patterns with ";". For disk
            // images and file backups, it lists both extensions under the all-backups text. With
            // one kind, no combined entry is added.
            if (patterns.Count > 1)
            {
                patterns.Insert(0, (Texts.FileDialogs_Filter_AllBackups, string.Join(";", patterns.Select(p => p.Extensions))));
            }
            // Always last, so the dialog has at least this entry even when no kind is chosen.
            patterns.Add((Texts.FileDialogs_Filter_AllFiles, "*.*"));

            var dialog = new OpenFileDialog
            {
                Title = title,
                CheckFileExists = true,
                Filter = string.Join("|", patterns.Select(p => $"{p.Text} ({p.Extensions})|{p.Extensions}"))
            };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        /// <summary>The filter of the save dialog for one kind of backup file.</summary>
        public static string BuildFileDialogFilter(bool isImage, DiskImageEAL.ImageFormat? imageFormat, string extension)
        {
            // Non-images use the file-backup text, VHD or VHDX images the virtual-disk text, and
            // any other or null format the disk-image text.
            string text = !isImage ? Texts.FileDialogs_Filter_FileBackups
                : imageFormat == DiskImageEAL.ImageFormat.VHD || imageFormat == DiskImageEAL.ImageFormat.VHDX ? Texts.FileDialogs_Filter_VirtualDisks
                : Texts.FileDialogs_Filter_DiskImages;
            // Two entries: the one extension for the kind, then all files.
            return $"{text} (*{extension})|*{extension}|{Texts.FileDialogs_Filter_AllFiles} (*.*)|*.*";
        }

        public static string BrowseForBackupFileToSave(string path, string filter)
        {
            var dialog = new SaveFileDialog
            {
                Filter = filter,
                OverwritePrompt = true,
                FileName = Path.GetFileName(path ?? string.Empty),
                InitialDirectory = Directory.Exists(Path.GetDirectoryName(path ?? string.Empty)) ? Path.GetDirectoryName(path) : string.Empty
            };
            return dialog.ShowDialog() == true ? dialog.FileName : null;
        }

        public static string BrowseForFolder(string path)
        {
            var dialog = new OpenFolderDialog { InitialDirectory = Directory.Exists(path) ? path : string.Empty };
            return dialog.ShowDialog() == true ? dialog.FolderName : null;
        }

        public static List<string> BrowseForFiles(string path)
        {
            // A path that is a folder is used as is; otherwise its parent is tried, e.g. a file
            // path opens in that file's folder.
            string folder = Directory.Exists(path) ? path : Path.GetDirectoryName(path ?? string.Empty);
            var dialog = new OpenFileDialog
            {
                Multiselect = true,
                CheckFileExists = true,
                InitialDirectory = Directory.Exists(folder) ? folder : string.Empty,
                Filter = $"{Texts.FileDialogs_Filter_AllFiles} (*.*)|*.*"
            };
            // An empty list, not null, on cancel.
            return dialog.ShowDialog() == true ? dialog.FileNames.ToList() : new List<string>();
        }
    }
}
