using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using MelsaRa.DiskImage.Shared.UI.Support;

namespace MelsaRa.DiskImage.Shared.Base
{
    /// <summary>
    /// A page that lists files (backups, reports, files to back up) in a grid whose sort and
    /// filter survive a new list.
    /// </summary>
    public class BaseFilesControl : BaseControl
    {
        protected DiskImageDataGrid SortKeepingDataGrid { get; set; }

        /// <summary>The part of the collection the grid shows.</summary>
        protected virtual IEnumerable GetFileObjectCollection(IEnumerable fileObjectCollection) => fileObjectCollection;

        public virtual void RefreshFilter()
        {
            SortKeepingDataGrid?.RefreshFilter();
        }

        /// <summary>Reads the list from the DataContext again.</summary>
        public virtual void UpdateDataContext()
        {
        }

        public virtual void Update()
        {
        }

        /// <summary>
        /// Shows the collection; the first time (no sort yet) it is sorted by the given columns, a
        /// second column of -1 meaning none.
        /// </summary>
        protected void SetItemSource(IEnumerable fileObjectCollection, int sortColumn, ListSortDirection sortDirection, int sortColumn2, ListSortDirection sortDirection2)
        {
            if (SortKeepingDataGrid == null)
            {
                return;
            }
            bool sorted = SortKeepingDataGrid.Columns.Any(c => c.SortDirection != null);
            SortKeepingDataGrid.ItemsSource = GetFileObjectCollection(fileObjectCollection);
            if (!sorted)
            {
                SortKeepingDataGrid.Sort(sortColumn, sortDirection);
                if (sortColumn2 >= 0 && sortColumn2 < SortKeepingDataGrid.Columns.Count && SortKeepingDataGrid.Items.SortDescriptions.Count > 0)
                {
                    SortKeepingDataGrid.Items.SortDescriptions.Add(new SortDescription(SortKeepingDataGrid.Columns[sortColumn2].SortMemberPath, sortDirection2));
                }
            }
        }

        protected void BaseFilesControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateDataContext();
        }

        /// <summary>
        /// A right click on a column header offers to show or hide the grid's columns.
        /// </summary>
        protected void BaseFilesControl_DataGrid_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender is not DataGridColumnHeader || SortKeepingDataGrid == null)
            {
                return;
            }
            var menu = new ContextMenu();
            foreach (DataGridColumn column in SortKeepingDataGrid.Columns.Where(c => c.Header is string))
            {
                var item = new MenuItem { Header = column.Header, IsCheckable = true, IsChecked = column.Visibility == Visibility.Visible };
                item.Click += (s, a) => column.Visibility = item.IsChecked ? Visibility.Visible : Visibility.Collapsed;
                menu.Items.Add(item);
            }
            menu.IsOpen = true;
            e.Handled = true;
        }
    }
}
