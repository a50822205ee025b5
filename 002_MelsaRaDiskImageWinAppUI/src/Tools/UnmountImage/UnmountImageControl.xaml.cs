/*
 * Wraps the inner partition list control for the unmount dialog, keeping the list passed to Init
 * and answering which partitions are ticked. Init hands the two callbacks to the inner control and
 * then initialises it with the list. The callbacks are copied at that moment, so they must be set
 * before Init is called.
 */
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.ViewModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskImage.WinApp.UI.Tools.UnmountImage
{
    /// <summary>
    /// Interaction logic for UnmountImageControl.xaml
    /// </summary>
    public partial class UnmountImageControl : UserControl
    {
        /// <summary>
        /// Stays null until Init runs, so AtLeastOneDriveSelected returns false before then.
        /// </summary>
        private DiskImagePartitionCollectionViewModel SourceImageInfoList;

        public Action UpdateButtonsCallback { get; set; }

        public Action RefreshDrivesCallback { get; set; }

        // Selected drives
        public DiskImagePartitionCollectionViewModel SelectedDrives => new DiskImagePartitionCollectionViewModel(SourceImageInfoList?.Where(p => p is DiskImagePartitionViewModel { Selected: true }).Cast<DiskImagePartitionViewModel>().ToList());

        // Flag for determining if at least one drive has been selected
        public bool AtLeastOneDriveSelected => SourceImageInfoList?.Any(p => p is DiskImagePartitionViewModel { Selected: true }) == true;

        public UnmountImageControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A callback assigned to this control after Init never reaches the inner control, because
        /// only the values held at this moment are copied.
        /// </summary>
        public void Init(DiskImagePartitionCollectionViewModel sourceImageInfoList)
        {
            // Set callbacks
            DiskImagePartitionControl.RefreshDrivesCallback = this.RefreshDrivesCallback;
            DiskImagePartitionControl.UpdateButtonsCallback = this.UpdateButtonsCallback;

            // Assign data
            SourceImageInfoList = sourceImageInfoList;

            // Init data control
            DiskImagePartitionControl.Init(SourceImageInfoList, true);
        }
    }
}
