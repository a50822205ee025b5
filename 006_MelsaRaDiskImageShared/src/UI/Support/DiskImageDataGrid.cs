/*
 * Keeps sorting and filtering on the default collection view of ItemsSource. When the source
 * changes, OnItemsSourceChanged copies the old view's sort descriptions onto the new view and
 * reapplies FilterItemCallback through RefreshFilter. Sort replaces all sort descriptions with one
 * on a column's SortMemberPath and sets that column's header arrow. A new FilterItemCallback takes
 * effect only when RefreshFilter runs, either directly or on a source change.
 */
using System.Collections;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Data;

namespace MelsaRa.DiskImage.Shared.UI.Support
{
    /// <summary>
    /// A data grid that keeps its sort and filter when it is given a new item source.
    /// </summary>
    public class DiskImageDataGrid : DataGrid
    {
        /// <summary>Decides which items show; null shows all.</summary>
        public Func<object, bool> FilterItemCallback { get; set; }

        public void RefreshFilter()
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource);
            if (view == null)
            {
                return;
            }
            Func<object, bool> filter = FilterItemCallback;
            // The lambda captures the callback as it is now, so assigning a new callback later
            // needs another RefreshFilter call.
            view.Filter = filter == null ? null : item => filter(item);
            view.Refresh();
        }

        /// <summary>Sorts by the given column, as a click on its header would.</summary>
        public void Sort(int columnIndex, ListSortDirection direction)
        {
            ICollectionView view = CollectionViewSource.GetDefaultView(ItemsSource);
            // A missing view or an index outside Columns leaves the sort as it is.
            if (view == null || columnIndex < 0 || columnIndex >= Columns.Count)
            {
                return;
            }
            foreach (DataGridColumn column in Columns)
            {
                // Clears every arrow first, so only the sorted column shows one.
                column.SortDirection = null;
            }
            DataGridColumn sortColumn = Columns[columnIndex];
            view.SortDescriptions.Clear();
            view.SortDescriptions.Add(new SortDescription(sortColumn.SortMemberPath, direction));
            sortColumn.SortDirection = direction;
        }

        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            ICollectionView oldView = oldValue == null ? null : CollectionViewSource.GetDefaultView(oldValue);
            // The sort is read from the old view before the base switches to the new source.
            SortDescription[] sort = oldView?.SortDescriptions.ToArray() ?? Array.Empty<SortDescription>();
            base.OnItemsSourceChanged(oldValue, newValue);
            ICollectionView newView = newValue == null ? null : CollectionViewSource.GetDefaultView(newValue);
            if (newView != null)
            {
                foreach (SortDescription description in sort)
                {
                    newView.SortDescriptions.Add(description);
                }
                // The filter belongs to a view, so the new view gets it here.
                RefreshFilter();
            }
        }
    }
}
