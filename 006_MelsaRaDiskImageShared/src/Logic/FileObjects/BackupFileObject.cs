/*
 * Builds a tree over the volumes, folders and files inside one disk image or backup file so that a
 * user can pick what to include. InitRoot opens the image through AbstractVolumes and inserts each
 * volume that is not the container itself as a child of this root, ordered by path. Folder and
 * volume nodes list their own entries the first time Children is read, through
 * BackupFileObjectCollection.FindFiles, so only the folders actually visited are read. Each node
 * keeps its own selection flag. Setting a folder's selection cascades to its children, and reading
 * it derives true, null (partial) or false from them. The AllSelected and AllChildren properties
 * walk the tree to collect the chosen or all file objects.
 */
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using System;
using MelsaRa.DiskStat.FileSystem;
using MelsaRa.DiskStat.FileSystem.Security;
using MelsaRa.Shared.Lib.UI.MVVM;
using MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskImage.Shared.Logic.FileObjects
{
    public class BackupFileObject : ObservableObject
    {
        #region Properties

        /// <summary>
        /// Marks the synthetic ".." entry; Name then returns ".." whatever AbstractObject holds.
        /// </summary>
        public bool IsSpecialParentFolder { get; set; } = false;
        /// <summary>
        /// A node built with the parameterless constructor counts as root until Parent is set.
        /// </summary>
        public bool IsRoot
        {
            get { return this.Parent == null; }
        }
        public bool IsVolume
        {
            get { return this.AbstractObject?.IsVolume ?? false; }
        }
        /// <summary>
        /// Volumes count as folders, so they get lazily listed children and are walked as
        /// containers by the selection properties.
        /// </summary>
        public bool IsFolder
        {
            get
            {
                return this.AbstractObject?.IsFolder == true ||
                   this.AbstractObject?.IsVolume == true;
            }
        }
        public bool IsFile
        {
            get { return this.AbstractObject?.IsFile ?? false; }
        }

        /// <summary>
        /// Volumes show their label rather than their name, and a missing object yields an empty
        /// string instead of null.
        /// </summary>
        public string Name
        {
            get
            {
                if (IsSpecialParentFolder == false)
                {
                    if (IsVolume)
                        return ((AbstractVolume)this.AbstractObject)?.VolumeLabel ?? string.Empty;
                    else
                        return this.AbstractObject?.Name ?? string.Empty;
                }
                return "..";
            }
        }
        /// <summary>
        /// Only files report a size and everything else returns 0, so summing over a mixed list
        /// counts file bytes only.
        /// </summary>
        public long Length
        {
            get { return this.AbstractObject?.IsFile == true ? (this.AbstractObject as AbstractFile)?.Size ?? 0 : 0; }
        }
        /// <summary>
        /// Falls back to LastWriteTime when the creation time is null; folders and volumes are not
        /// AbstractFile, so the cast fails and they yield null.
        /// </summary>
        public DateTime? CreationTime
        {
            get { return (this.AbstractObject as AbstractFile)?.CreationTime ?? (this.AbstractObject as AbstractFile)?.LastWriteTime; }
        }
        /// <summary>
        /// Joins each ancestor's Name recursively; with a root named "" and a volume "Data" holding
        /// folder "Docs", Path.Combine gives "Data" and then "Data\Docs".
        /// </summary>
        public string Path
        {
            get { return (this.Parent == null) ? this.Name : System.IO.Path.Combine(this.Parent.Path, this.Name); }
        }

        public string FullPath
        {
            get { return this.Path; }
        }

        /// <summary>
        /// The node's own stored flag; for a folder that has children the public getter can report
        /// something else.
        /// </summary>
        private bool? _IsSelected = false;
        [XmlIgnore]
        public bool? IsSelected
        {
            // Reading Children here loads a folder's entries. Example: a folder whose own flag is
            // false, with one of three files selected, returns null to show partial selection.
            get
            {
                if ((IsFolderOrRoot) && (Children?.Count > 0))
                {
                    if ((_IsSelected == true) || AreAllChildrenSelected)
                    {
                        return true;
                    }
                    else if (AtLeastOneChildSelected)
                    {
                        return null;
                    }
                    else
                    {
                        return false;
                    }
                }
                return _IsSelected;
            }
            set
            {
                // Setting null cascades null to every descendant as well. Children are listed
                // first if they are not loaded yet, so the value also reaches entries that were
                // never shown.
                if ((IsFolderOrRoot) && (Children != null) && (Children.Count > 0))
                {
                    foreach (BackupFileObject child in Children.ToArray()) // avoid collection missmatch changes
                    {
                        child.IsSelected = value;
                    }
                }
                _IsSelected = value;
            }
        }
        public bool AreAllChildrenSelected
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Reads _Children, not Children, so it never loads anything: a folder that was never
        /// opened counts as selected only through its own flag. A child folder whose flag is null
        /// counts as selected, and nested folders are searched recursively.
        /// </summary>
        public bool AtLeastOneChildSelected
        {
            get
            {
                if ((_Children == null) || (_Children.Count == 0))
                {
                    return false;
                }
                foreach (var child in _Children)
                {
                    if (child._IsSelected == true)
                    {
                        return true;
                    }
                    else if (child.IsFolder || child.IsVolume)
                    {
                        if ((child._IsSelected != false) || child.AtLeastOneChildSelected)
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Depth-first, with each folder added before its contents. A folder is included when it is
        /// fully or partly selected (IsSelected is not false) and is then descended; a file is
        /// included only when it is selected. Each visited folder gets its entries loaded.
        /// </summary>
        public List<BackupFileObject> AllSelectedChildren
        {
            get
            {
                List<BackupFileObject> children = new List<BackupFileObject>();

                if (this.Children != null)
                {
                    foreach (BackupFileObject child in this.Children)
                    {
                        if ((child.IsFolder || child.IsVolume) && (child.IsSelected != false))
                        {
                            children.Add(child);
                            children.AddRange(child.AllSelectedChildren);
                        }
                        else if (child.IsFile && (child.IsSelected == true))
                        {
                            children.Add(child);
                        }
                    }
                }
                return children;
            }
        }

        /// <summary>
        /// Folders add nothing themselves and contribute only the file objects found under them;
        /// file nodes without an AbstractObject are skipped.
        /// </summary>
        public List<AbstractObject> AllSelectedChildrenAbstractObjects
        {
            get
            {
                List<AbstractObject> children = new List<AbstractObject>();

                if (this.Children != null)
                {
                    foreach (BackupFileObject child in this.Children)
                    {
                        if ((child.IsFolder || child.IsVolume) && (child.IsSelected != false))
                        {
                            children.AddRange(child.AllSelectedChildrenAbstractObjects);
                        }
                        else if (child.IsFile && (child.IsSelected == true) && (child.AbstractObject != null))
                        {
                            children.Add(child.AbstractObject);
                        }
                    }
                }
                return children;
            }
        }

        /// <summary>
        /// Ignores selection and reads every folder beneath this node, so it lists the whole
        /// subtree from the image.
        /// </summary>
        public List<AbstractObject> AllChildrenAbstractObjects
        {
            get
            {
                List<AbstractObject> children = new List<AbstractObject>();

                if (this.Children != null)
                {
                    foreach (BackupFileObject child in this.Children)
                    {
                        if (child.IsFolder || child.IsVolume)
                        {
                            children.AddRange(child.AllChildrenAbstractObjects);
                        }
                        else if (child.IsFile && (child.AbstractObject != null))
                        {
                            children.Add(child.AbstractObject);
                        }
                    }
                }
                return children;
            }
        }


        /// <summary>
        /// Root usually has no AbstractObject, so without the IsRoot check IsFolder would keep
        /// selection from cascading from the root to its volumes.
        /// </summary>
        private bool IsFolderOrRoot
        {
            get
            { return IsFolder || IsRoot; }
        }

        /// <summary>
        /// Counts direct children only, and reading it loads them.
        /// </summary>
        public long ChildrenCount
        {
            get
            {
                return Children?.Count ?? 0;
            }
        }


        public BackupFileObject? GetFirstVolumeInChildren 
        { 
            get
            {
                return Children?.FirstOrDefault(p => p.IsVolume);
            }
        }

        /// <summary>
        /// Counts folders at every depth of the selected subtree, including partly selected ones.
        /// </summary>
        public long ChildrenFoldersCountEnabled
        {
            get
            {
                return AllSelectedChildren.Count(p => p.IsFolder);
            }
        }

        public long ChildrenFilesCountEnabled
        {
            get
            {
                return AllSelectedChildren.Count(p => p.IsFile);
            }
        }

        public long ChildrenFilesLengthEnabled
        {
            get
            {
                return AllSelectedChildren.Where(p => p.IsFile).Sum(p => p.Length);
            }
        }

        /// <summary>
        /// Sums the direct file children only, unlike ChildrenFilesLengthEnabled, which covers the
        /// whole selected subtree.
        /// </summary>
        public long ChildrenFilesLength
        {
            get
            {
                return Children?.Where(p => p.IsFile).Sum(p => p.Length) ?? 0;
            }
        }

        /// <summary>
        /// Max over nullable dates skips nulls and returns null for an empty list.
        /// </summary>
        public DateTime? ChildrenMaxCreationTime
        {
            get
            {
                return Children?.Max(p => p.CreationTime);
            }
        }

        #endregion

        #region Object Hierarchy

        public AbstractObject? AbstractObject { get; set; }
        public BackupFileObject? Parent { get; set; } = null;

        /// <summary>
        /// True once the list exists, even when it is empty, so it means "loaded" rather than "not
        /// empty".
        /// </summary>
        public bool HasChildren { get { return _Children != null; } }

        private BackupFileObjectCollection? _Children;
        public BackupFileObjectCollection? Children
        {
            get
            {
                // For a non-folder InitChildren creates nothing, so _Children stays null and every
                // read tries again.
                if (!HasChildren)
                    InitChildren();
                return _Children;
            }
        }

        #endregion

        #region Constructors

        public BackupFileObject() { }

        public BackupFileObject(AbstractObject abstractObject, BackupFileObject? parent)
        {
            Init(abstractObject, parent);
        }

        private void Init(AbstractObject abstractObject, BackupFileObject? parent)
        {
            this.Parent = parent;
            this.AbstractObject = abstractObject;
        }

        /// <summary>
        /// The collection is assigned before FindFiles runs, so a failure that is swallowed here
        /// leaves a partial or empty list, and because HasChildren is then true the listing is not
        /// retried.
        /// </summary>
        private void InitChildren()
        {
            if (IsFolder && !HasChildren)
            {
                try
                {
                    this._Children = new BackupFileObjectCollection();
                    this._Children.FindFiles(this);
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Unlike InitChildren this lists nothing, and it replaces any list that already exists.
        /// </summary>
        public void CreateEmptyChildren()
        {
            this._Children = new BackupFileObjectCollection();
        }

        #endregion

        /// <summary>
        /// Clearing _Children first lets a second call rebuild the tree. The password is stored
        /// under the filename before the image is opened.
        /// </summary>
        public void InitRoot(string filename, System.Security.SecureString? password = null)
        {
            this._Children = null;

            if (password != null)
                DiskImagePasswordManager.Instance.StorePassword(filename, password);

            var volumes = new AbstractVolumes();
            volumes.Clear();
            volumes.InitDiskImageFiles(new List<string>() { filename });

            if (volumes != null)
            {
                foreach (AbstractVolume volume in volumes)
                {
                    // The image or backup file itself (its container) is left out; its drives are the tree.
                    if (!volume.IsDiskImageContainer)
                    {
                        AddVolume(volume);
                    }
                }
            }
        }

        /// <summary>
        /// Only objects with IsVolume get this node as their parent; any other object ends up with
        /// no parent and is not inserted. The insert position is the index of the first child whose
        /// FullPath compares greater, ignoring case: with children "C" and "E", a new "D" passes
        /// "C" (position 1) and stops at "E", so it is inserted at 1.
        /// </summary>
        private void AddVolume(AbstractVolume newVolume)
        {
            BackupFileObject? parent = null;
            if (newVolume.IsVolume)
                parent = this;

            var newVolumeItem = new BackupFileObject(newVolume, parent);

            int position = 0;
            if (parent?.Children != null)
            {
                foreach (BackupFileObject item in parent.Children)
                {
                    if (string.Compare(item.FullPath, newVolumeItem.FullPath, true) > 0)
                        break;
                    position++;
                }
            }

            // When the parent has no list yet, the loop above saw nothing and the position is 0,
            // so the new volume goes at the head of the empty list.
            if (parent != null && parent.HasChildren == false)
                parent.CreateEmptyChildren();

            parent?.InsertChild(position, newVolumeItem);
        }
        /// <summary>
        /// Reading Children can list the node's entries first; when it stays null, as for a
        /// non-folder, nothing is inserted and no change is raised.
        /// </summary>
        public void InsertChild(int index, BackupFileObject fileObject)
        {
            if (Children != null)
            {
                Children.Insert(index, fileObject);
                RaisePropertiesChangedChild();
            }
        }
        void RaisePropertiesChangedChild()
        {
            RaisePropertyChanged(nameof(Children));
            RaisePropertyChanged(nameof(HasChildren));
            RaisePropertyChanged(nameof(ChildrenCount));
        }

    }
}
