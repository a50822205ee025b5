using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.Shared.Lib.UI.Converter;

namespace MelsaRa.DiskImage.WinApp.UI.Shared
{
    /// <summary>
    /// The disks and volumes of a list (to back up, restore to, mount, unmount or just to show):
    /// selection, size and, where targets are offered, the target of each.
    /// </summary>
    public partial class DiskImagePartitionControl : UserControl
    {
        public DiskImagePartitionControl()
        {
            InitializeComponent();
        }

        /// <summary>Called when the selection changed.</summary>
        public Action UpdateButtonsCallback { get; set; }

        /// <summary>Called when a target was chosen.</summary>
        public Action TargetSelectionChangedCallback { get; set; }

        /// <summary>When set, a button lets the user read the drives again.</summary>
        public Action RefreshDrivesCallback { get; set; }

        /// <summary>
        /// Shows the list; with hideRegions only disks and volumes are listed, not the empty space
        /// between them.
        /// </summary>
        public void Init(DiskImagePartitionCollectionViewModel diskImagePartitions, bool hideRegions)
        {
            if (diskImagePartitions != null)
            {
                Action selectionChanged = diskImagePartitions.SelectionChangedCallback;
                diskImagePartitions.SelectionChangedCallback = () =>
                {
                    selectionChanged?.Invoke();
                    UpdateButtonsCallback?.Invoke();
                };
            }
            PartitionGrid.ItemsSource = hideRegions
                ? diskImagePartitions?.OfType<DiskImagePartitionViewModel>().Where(p => !p.IsRegionOnly && !p.IsEmptySpace).ToList()
                : diskImagePartitions;
            TargetColumn.Visibility = diskImagePartitions?.Any(p => p.TargetList != null) == true ? Visibility.Visible : Visibility.Collapsed;
            RefreshButton.Visibility = RefreshDrivesCallback != null ? Visibility.Visible : Visibility.Collapsed;
        }

        private void Target_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            TargetSelectionChangedCallback?.Invoke();
            UpdateButtonsCallback?.Invoke();
        }

        private void RefreshButton_Click(object sender, RoutedEventArgs e)
        {
            RefreshDrivesCallback?.Invoke();
        }
    }

    /// <summary>A byte count as text, e.g. "931.51 GB".</summary>
    public class BytesConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is ulong bytes ? Converter.ConvertBytes(bytes, 2, true) : string.Empty;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
