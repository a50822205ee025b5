/*
 * Wraps one BackupFileObject for display, forwarding its kind, names, sizes, dates and selection
 * and giving neutral defaults when no object is set. Writes to IsSelected pass through to the
 * wrapped node, where a folder's value cascades to its children. The ".." entry never takes or
 * reports a selection. The icon is chosen once from the node's kind and then cached.
 */
using System.Windows.Media;

using MelsaRa.Shared.Lib.UI.Support.Icons;
using MelsaRa.Shared.Lib.UI.MVVM;

namespace MelsaRa.DiskImage.Shared.Logic.FileObjects
{
    public class BackupFileObjectViewModel : ObservableObject
    {
        #region Construction

        public BackupFileObject? BackupFileObject { get; set; }

        public BackupFileObjectViewModel()
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// The size column is hidden for ".." and for anything that is not a file.
        /// </summary>
        public bool IsFileLengthHidden
        {
            get { return this.IsSpecialParentFolder || !IsFile; }
        }
        public bool IsSpecialParentFolder
        {
            get { return this.BackupFileObject?.IsSpecialParentFolder ?? false; }
        }
        public bool IsRoot
        {
            get { return this.BackupFileObject?.IsRoot ?? false; }
        }
        public bool IsFolder
        {
            get { return this.BackupFileObject?.IsFolder ?? false; }
        }
        public bool IsVolume
        {
            get { return this.BackupFileObject?.IsVolume ?? false; }
        }
        public bool IsFile
        {
            get { return this.BackupFileObject?.IsFile ?? false; }
        }

        /// <summary>
        /// The ".." entry always reads null, and writes to it are ignored.
        /// </summary>
        public bool? IsSelected
        {
            get { return this.IsSpecialParentFolder ? null : this.BackupFileObject?.IsSelected; }
            // Any value other than true is stored as false, so a null from a three-state checkbox
            // clears the node. Only this view model raises the change; the view models of parents
            // or children are not notified from here.
            set
            {
                if (this.IsSpecialParentFolder)
                {
                    return;
                }
                if (this.IsSelected != value)
                {
                    if (this.BackupFileObject != null)
                    {
                        BackupFileObject.IsSelected = (value == true) ? true : false;

                        RaisePropertyChanged(nameof(IsSelected));
                    }
                }
            }
        }
        public string Name
        {
            get { return this.BackupFileObject?.Name ?? string.Empty; }
        }
        public string Path
        {
            get { return this.BackupFileObject?.Path ?? string.Empty; }
        }
        public string FullPath
        {
            get { return this.BackupFileObject?.FullPath ?? string.Empty; }
        }
        /// <summary>
        /// Folders get prefix "0" and files "1", so a folder "Zeta" ("0Zeta") sorts ahead of a file
        /// "Alpha" ("1Alpha").
        /// </summary>
        public string NameForSorting
        {
            get { return (IsFile ? "1" : "0") + Name; }
        }
        /// <summary>
        /// The root and volumes show the newest creation time among their direct children.
        /// DateTime.MinValue is turned into null so that it shows as blank.
        /// </summary>
        public DateTime? CreationTime
        {
            get
            {
                var date = (this.BackupFileObject?.IsRoot == true ||
                    this.BackupFileObject?.IsVolume == true) ? this.BackupFileObject?.ChildrenMaxCreationTime : this.BackupFileObject?.CreationTime;

                return (date == DateTime.MinValue) ? null : date;
            }
        }

        /// <summary>
        /// Non-folders return null; for folders, reading it lists the folder's entries.
        /// </summary>
        public long? ChildrenCount
        {
            get { return this.BackupFileObject?.IsFolder == true ? this.BackupFileObject.ChildrenCount : null; }
        }
        /// <summary>
        /// For folders this sums only the direct file children; for files it returns the file's own
        /// length.
        /// </summary>
        public long? ChildrenLength
        {
            get { return this.BackupFileObject?.IsFolder == true ? this.BackupFileObject.ChildrenFilesLength : this.BackupFileObject?.Length; }
        }
        public long Length
        {
            get { return this.BackupFileObject?.Length ?? 0; }
        }

        private ImageSource? _IconPath;
        /// <summary>
        /// Lets a null result be cached as well, so a node that is not a volume, folder or file is
        /// not checked again on each read.
        /// </summary>
        private bool _IconPathWasChecked;
        public ImageSource? IconPath
        {
            get
            {
                if (_IconPathWasChecked == false)
                {
                    if (IsVolume)
                        _IconPath = IconHelper.GetDefaultDriveIcon();
                    else
                        if (IsFolder)
                        _IconPath = IconHelper.GetDefaultFolderIcon();
                    else
                        if (IsFile)
                        _IconPath = IconHelper.GetDefaultFileIcon();

                    _IconPathWasChecked = true;
                }
                return _IconPath;
            }
        }

        #endregion

    }
}
