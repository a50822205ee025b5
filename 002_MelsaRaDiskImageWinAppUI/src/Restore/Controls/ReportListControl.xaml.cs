/*
 * A WPF list control that shows report files in a sortable, filterable data grid and passes user
 * actions back to its host through callbacks given to Init. When the data context, the filter or
 * the selection changes, Update runs the host's button callback and switches between the grid and
 * an empty-list placeholder, and the status bar gets the total and selected counts. Deleting
 * merges the deletion requests of the selected rows, asks the user through a dialog and an
 * optional confirmation, then removes the matching backup files and the report files.
 */
using MelsaRa.DiskImage.WinApp.Main;
using MelsaRa.DiskImage.WinApp.UI.ManageBackups.Dialogs;
using MelsaRa.DiskImage.Resources.Properties;
using MelsaRa.DiskImage.Shared.Base;
using static MelsaRa.DiskImage.Shared.Logic.Backup.BackupSet;
using MelsaRa.DiskImage.Shared.UI.Support;
using MelsaRa.DiskImage.Shared.ViewModel;
using MelsaRa.DiskImage.Shared.Utils;
using MelsaRa.Shared.Lib.UI;
using MelsaRa.Shared.Lib.UI.Controls;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Diagnostics.CodeAnalysis;
using MelsaRa.DiskImage.Shared.Logic.Status;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;

namespace MelsaRa.DiskImage.WinApp.UI.Restore.Controls
{
	/// <summary>
	/// Interaktionslogik für ReportListControl.xaml
	/// </summary>
	public partial class ReportListControl : BaseFilesControl
	{
		#region Properties

		private Action DoubleClickCallback { get; set; }

		private Action UpdateButtonsCallback2 { get; set; }

		private Action<bool> NoItemsFoundCallback { get; set; }

		public bool IsOnlyOneBackupSelected => SelectedCount == 1;

		public int SelectedCount => DataGrid.SelectedItems?.Count ?? 0;

		public ReportFileViewModel SelectedItem => DataGrid.SelectedItem as ReportFileViewModel;

		public bool AtLeastOneSelected => DataGrid.SelectedItems?.Count > 0;

		public int Count => DataGrid.Items.Count;

		#endregion

		#region Construction

		public ReportListControl()
		{
			InitializeComponent();
			// Setting this in the constructor lets Init pass the filter callback to the grid; if
			// it were null, Init would skip the filter.
			SortKeepingDataGrid = DataGrid;
		}

		/// <summary>
		/// Any callback may be null, since each one is invoked with a null check. The closing
		/// Update makes the host's buttons and the placeholder match the grid right away.
		/// </summary>
		public void Init(Action doubleClickCallback, Action updateButtonsCallback, Func<object, bool> filterItemCallback, Action<bool> noItemsFoundCallback)
		{
			this.DoubleClickCallback = doubleClickCallback;
			this.UpdateButtonsCallback2 = updateButtonsCallback;
			if (SortKeepingDataGrid != null)
			{
				SortKeepingDataGrid.FilterItemCallback = filterItemCallback;
			}

			this.NoItemsFoundCallback = noItemsFoundCallback;

			Update();
		}

		#endregion

		#region Events

		protected void DataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			DoubleClickCallback?.Invoke();
			// Marking the event handled stops the double-click from also reaching other handlers
			// further up the tree.
			e.Handled = true;
		}

		/// <summary>
		/// The collection is returned unchanged, so the grid shows the items in the order and form
		/// the base class supplies.
		/// </summary>
		protected override IEnumerable GetFileObjectCollection(IEnumerable fileObjectCollection)
		{
			return fileObjectCollection;
		}

		private void UpdateButtons()
		{
			UpdateButtonsCallback2?.Invoke();

			UpdatePlaceholder();
		}

		public override void RefreshFilter()
		{
			base.RefreshFilter();

			// Refiltering can change the item count, so Update runs again to refresh the buttons
			// and the placeholder.
			Update();
		}

		public override void UpdateDataContext()
		{
			// Any other data context, including null, leaves the grid's current source and the
			// status bar untouched.
			if ((DataContext == null) || (!(DataContext is ReportFileCollectionViewModel)))
			{
				return;
			}

			SetItemSource(DataContext as ReportFileCollectionViewModel, 2, ListSortDirection.Descending, -1, ListSortDirection.Ascending);

			Update();

			UpdateStatusBar();
		}

		private void DataGridRow_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
		{

		}

		private void UpdatePlaceholder()
		{
			// The callback receives true when the list has rows, so its argument means "not
			// empty".
			bool listIsNotEmpty = DataGrid.Items.Count != 0;
			this.NoItemsFoundCallback?.Invoke(listIsNotEmpty);

			// Hidden rather than Collapsed keeps both elements' layout space reserved while
			// swapping them.
			this.ReportListControlGrid.Visibility = listIsNotEmpty ? Visibility.Visible : Visibility.Hidden;
			this.ReportListControlGrid_Empty.Visibility = listIsNotEmpty ? Visibility.Hidden : Visibility.Visible;

		}

		private void DataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			Update();
			UpdateStatusBar();
		}

		private void ShowDeletedBackupFiles_Click(object sender, RoutedEventArgs e)
		{
			UpdateDataContext();
		}

		#endregion

		#region Methods

		public override void Update()
		{
			UpdateButtons();
		}

		private void UpdateStatusBar()
		{
			ReportFileCollectionViewModel selected = this.GetSelected();
			// The cast requires the data context to be a ReportFileCollectionViewModel. With no
			// selection, null is passed so the status bar shows only the total.
			MainWindow.Instance?.StatusBarControl.UpdateBackupStats(((ReportFileCollectionViewModel)this.DataContext).DisplayCount, selected.Count > 0 ? selected.DisplayCount : null);
		}

		public ReportFileCollectionViewModel GetSelected()
		{
			// A new collection is built on every call, so the result is never null and is empty
			// when nothing is selected.
			ReportFileCollectionViewModel result = new();
			if (DataGrid.SelectedItems != null)
			{
				foreach (ReportFileViewModel r in DataGrid.SelectedItems)
				{
					result.Add(r);
				}
			}

			return result;
		}

		private void DataGrid_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Clicks that leave no report row selected do not trigger an update.
			if (DataGrid.SelectedItem is ReportFileViewModel)
			{
				this.Update();
			}
		}

		/// <summary>
		/// Returns false when there is nothing to delete, nothing is selected, or the user cancels
		/// at either prompt. Returns true once a deletion has been attempted, whether it succeeded
		/// or not; that outcome is shown only in a message box.
		/// </summary>
		public bool DeleteSelectedReports()
		{
			DeletionRequest deleteRequestForSelected = this.GetDeletionRequestForSelected();
			if ((deleteRequestForSelected == null) || !deleteRequestForSelected.AnythingToDelete)
			{
				return false;
			}
			int selectedCount = this.GetSelected()?.Count ?? 0;
			if (selectedCount == 0)
			{
				return false;
			}
			DeleteBackupDialog deleteBackupDialog = new(selectedCount, deleteRequestForSelected);
			if (!deleteBackupDialog.ShowDialog().GetValueOrDefault())
			{
				return false;
			}
			if ((deleteBackupDialog.WhatShallBeDeleted == null) || !deleteBackupDialog.WhatShallBeDeleted.AnythingToDelete)
			{
				return false;
			}
			// An extra yes/no prompt appears only when the backups themselves are to be removed.
			if (deleteBackupDialog.WhatShallBeDeleted.DeleteBackups)
			{
				MessageBoxResult confirmResult = MessageBoxEx.Show(MelsaRa.DiskImage.Resources.Properties.Resources.BackupSetManageControl_DeleteExistingBackups_Msg, MelsaRa.DiskImage.Resources.Properties.Resources.BackupSetManageControl_DeleteExistingBackups_Title, MessageBoxButton.YesNo, MessageBoxImage.Question);
				if (confirmResult != MessageBoxResult.Yes)
				{
					return false;
				}
			}
			// The selection is read again here, so the rows deleted are the ones selected at this
			// moment.
			if (this.Delete(this.GetSelected(), deleteBackupDialog.WhatShallBeDeleted))
			{
				MessageBoxEx.Show(MelsaRa.DiskImage.Resources.Properties.Resources.BackupSetManageControl_DeleteBackup_Success_Text, MelsaRa.DiskImage.Resources.Properties.Resources.BackupSetManageControl_DeleteBackup_Success_Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
			else
			{
				MessageBoxEx.Show(MelsaRa.DiskImage.Resources.Properties.Resources.BackupSetManageControl_DeleteBackup_Error_Text, MelsaRa.DiskImage.Resources.Properties.Resources.BackupSetManageControl_DeleteBackup_Error_Title, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			UpdateButtons();
			return true;
		}

		/// <summary>
		/// The flags are combined with OR. For example, if one row requests only backup deletion
		/// and another only report deletion, the merged request has both flags set.
		/// </summary>
		private DeletionRequest GetDeletionRequestForSelected()
		{
			ReportFileCollectionViewModel selected = this.GetSelected();
			if (selected == null)
			{
				return null;
			}
			DeletionRequest deletionRequest = new();
			foreach (ReportFileViewModel item in selected)
			{
				DeletionRequest deletionRequestForSelected = item.GetDeletionRequest();
				deletionRequest.DeleteBackups |= deletionRequestForSelected.DeleteBackups;
				deletionRequest.DeleteReports |= deletionRequestForSelected.DeleteReports;
				deletionRequest.DeleteTask |= deletionRequestForSelected.DeleteTask;
				deletionRequest.HasScheduledTask |= deletionRequestForSelected.HasScheduledTask;
			}
			return deletionRequest;
		}

		private bool Delete(ReportFileCollectionViewModel reportsToDelete, DeletionRequest deleteOrder)
		{
			if (reportsToDelete != null)
			{
				// The wait cursor is disposed when the block exits, including on an early return
				// of false.
				using (new WaitCursor())
				{
					MainWindow.Instance?.StatusBarControl.UpdateStatus(new ActionStatus(ProgressEnum.ReadingBackupSets));

					foreach (ReportFileViewModel r in reportsToDelete)
					{
						// The backups the report tells of go as well when the user chose so.
						if (deleteOrder.DeleteBackups)
						{
							// Only backup files whose ReportFile equals this report's filename,
							// ignoring case, are deleted.
							foreach (BackupFile backupFile in r.BackupSetViewModel.BackupSet.BackupFiles.Where(p => string.Equals(p.ReportFile, r.ReportFile.Filename, StringComparison.OrdinalIgnoreCase)))
							{
								if (!backupFile.Delete(BackupFile.DeletionReasonType.UserRequest, deleteOrder))
								{
									// Deletion stops at the first failure. Files already deleted
									// stay deleted, and the remaining reports are left untouched.
									return false;
								}
							}
							// Global settings are saved after each report's backups are removed,
							// before the report file itself is deleted.
							SharedConfig.GlobalSettings.Save(false);
						}
						// Because of short-circuit evaluation, ReportFile.Delete is called only
						// when report deletion was requested.
						if (deleteOrder.DeleteReports && !r.ReportFile.Delete())
						{
							return false;
						}
					}
				}
			}
			return true;
		}

		#endregion
	}
}
