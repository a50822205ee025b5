/*
 * Orders rows of the restore file list for a sortable column, in a fixed order of tiers. The
 * special parent entry comes first in either direction, folders come before files, and otherwise
 * the chosen column decides, with any unknown column name falling back to FullPath. Direction
 * flips the result only after the first tier, so a descending sort lists files before folders.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskImage.Shared.Logic.FileObjects;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace MelsaRa.DiskImage.WinApp.UI.Restore.Support
{
    /// <summary>
    /// Verarbeiten von Spalten
    /// </summary>
    public class BackupFileObjectVMComparer : IComparer<BackupFileObjectViewModel>
    {
        /// <summary>
        /// Spalte
        /// </summary>
        string SortColumn { set; get; }

        /// <summary>
        /// Richtung
        /// </summary>
        ListSortDirection Direction { set; get; }

        /// <param name="direction"></param>
        /// <param name="sortColumn"></param>
        public BackupFileObjectVMComparer(ListSortDirection direction, string sortColumn)
        {
            Direction = direction;
            // Matched against literal column names in Compare; any other string sorts by FullPath.
            SortColumn = sortColumn;
        }

        /// <summary>
        /// Sortieren
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <returns>-1: a wird vor b angezeigt; 1: b wird vor a angezeigt</returns>
        /// <exception cref="ArgumentNullException"></exception>
        public int Compare(BackupFileObjectViewModel? a, BackupFileObjectViewModel? b)
        {
            // Null rows are rejected rather than ordered, so a sort whose list contains null
            // throws.
            if (a == null)
            {
                throw new ArgumentNullException("a");
            }

            if (b == null)
            {
                throw new ArgumentNullException("b");
            }

            // special folder then "upper" will be listed first
            if (a.IsSpecialParentFolder && !b.IsSpecialParentFolder)
            {
                return -1;
            }

            if (!a.IsSpecialParentFolder && b.IsSpecialParentFolder)
            {
                return 1;
            }

            // Two special rows tie; these early returns bypass Direction, so the parent entry
            // stays on top in both directions.
            if (a.IsSpecialParentFolder && b.IsSpecialParentFolder)
            {
                return 0;
            }

            int result = 0;

            // Wenn a eine Datei ist und b ein Ordner → a kommt nach b
            if (a.IsFile && b.IsFolder)
            {
                // This folder/file result is also negated for Descending, so a descending sort
                // puts files ahead of folders.
                result = 1;
            }
            // Wenn a ein Ordner ist und b eine Datei → a kommt vor b
            else if (a.IsFolder && b.IsFile)
            {
                result = -1;
            }
            else
            {
                switch (SortColumn)
                {
                    case "IsEnabled":
                        // Ascending puts selected rows after unselected ones; false and null tie.
                        // Example: a selected and b null gives 1, so b comes first.
                        if (a.IsSelected == true && (b.IsSelected == false || b.IsSelected == null))
                            result = 1;
                        else if ((a.IsSelected == false || IsSelectedIsNull(a.IsSelected))
                            && b.IsSelected == true)
                        {
                            result = -1;
                        }
                        else
                        {
                            result = 0;
                        }
                        break;
                    case "ChildrenLength":
                        // Larger ChildrenLength sorts later when ascending; equal values tie.
                        if (a.ChildrenLength == b.ChildrenLength)
                        {
                            result = 0;
                        }
                        else
                        {
                            if (a.ChildrenLength > b.ChildrenLength)
                                result = 1;
                            else
                            {
                                result = -1;
                            }
                        }
                        break;
                    case "ChildrenCount":
                        if (a.ChildrenCount == b.ChildrenCount)
                        {
                            result = 0;
                        }
                        else
                        {
                            if (a.ChildrenCount > b.ChildrenCount)
                                result = 1;
                            else
                            {
                                result = -1;
                            }
                        }
                        break;
                    case "CreationTime":
                        // An earlier CreationTime comes first when ascending.
                        if (a.CreationTime != b.CreationTime)
                        {
                            if (a.CreationTime > b.CreationTime)
                                result = 1;
                            else
                            {
                                result = -1;
                            }
                        }
                        else
                        {
                            result = 0;
                        }
                        break;
                    case "FullPath":
                    default:
                        {
                            // The comparison is case-sensitive and uses invariant culture rules,
                            // not ordinal ones; a null FullPath sorts before any string.
                            result = string.Compare(a.FullPath, b.FullPath, false, CultureInfo.InvariantCulture);
                        }
                        break;
                }
            }

            // Example: an ascending result of -1 (a older) becomes 1, so newer rows come first.
            if (Direction == ListSortDirection.Descending)
            {
                return result * -1;
            }
            return result;
        }

        #region Helper
        /// <summary>
        /// Prüfung NullableBool
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool IsSelectedIsNull(Object? obj)
        {
            // A boxed null bool? arrives here as a null reference, which makes this the null test
            // for IsSelected.
            return obj == null;
        }
        #endregion
    }
}
