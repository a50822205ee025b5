/*
 * Lets the user choose where the build goes: an ISO file, a WIM file, or a removable drive
 * formatted as NTFS or FAT. The combo box is rebuilt when the window gets its handle, when a USB
 * device arrives or is removed, and when the show-all-drives box is clicked, and the previous
 * choice is kept by its display text. The choice is passed back through the static fields
 * StartMedia, StartMediaPath, StartMediaDevice and Canceled, which callers read after the window
 * closes. Continue tells the closing handler whether to close at once or first ask the user to
 * confirm cancelling.
 */
using Microsoft.Win32;
using MelsaRa.Shared.Lib.UI.Support;
using MelsaRa.BuildPE.Core;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using MelsaRa.Shared.Lib.UI.Dialogs;
using static MelsaRa.BuildPE.Core.UsbNotification;
using MelsaRa.BuildPE.WinApp.Properties;

namespace MelsaRa.BuildPE.WinApp
{
    /// <summary>
    /// Interaction logic for MediaCreationDialog.xaml
    /// </summary>
    public partial class MediaCreationDialog : Window
    {
        /// <summary>
        /// StartMedia becomes "ISO", "WIM" or "USB" after a confirmed choice; these statics are
        /// shared by every instance.
        /// </summary>
        public static string StartMedia = string.Empty;
        public static string StartMediaPath = string.Empty;
        public static DriveInfoEx? StartMediaDevice = null;
        public static bool Canceled = false;
        private IntPtr windowHandle;
        bool Continue = false;

        // Konstruktor
        public MediaCreationDialog()
        {
            InitializeComponent();
            WindowEx.CenterWindow(this);
            // Only Canceled is reset per dialog, so StartMediaPath and StartMediaDevice can still
            // hold values from an earlier run.
            Canceled = false;
        }

        // Hilfsmethoden
        private ComboBoxItem AddItem (string content, object? tag, string? selectedContent, ref ComboBoxItem? selectedItem)
        {
            ComboBoxItem newItem = new ComboBoxItem()
            {
                Content = content,
                Tag = tag
            };
            Target.Items.Add(newItem);
            // Items are matched by display text, so a drive that is still present after a refresh,
            // such as the same drive letter, is selected again.
            if ((selectedContent != null) && (selectedContent == content))
            {
                selectedItem = newItem;
            }
            return newItem;
        }

        private void InitMediaCombo()
        {
            string? selectedContent = null;
            ComboBoxItem? selectedItem = null;
            if (Target.SelectedItem != null)
            {
                // The current text is saved before the list is cleared, because clearing drops the
                // selection.
                selectedContent = (string)((ComboBoxItem)Target.SelectedItem).Content;
            }
            Target.Items.Clear();
            AddItem(Properties.Resources.IsoImage, "ISO", selectedContent, ref selectedItem);
            AddItem(Properties.Resources.WimImage, "WIM", selectedContent, ref selectedItem);
            // An indeterminate checkbox (null) counts as unchecked, so only the default drive set
            // is listed.
            foreach (DriveInfoEx driveInfo in DriveInfoEx.GetDrives(ShowAllDrives.IsChecked ?? false))
            {
                try
                {
                    // Only removable drives are offered, unless a drive's properties throw.
                    if (driveInfo.DriveType != DriveType.Removable) 
                    {

                        continue; 
                    }
                    if (driveInfo.DriveFormat == null) continue;
                    // The format must be exactly "NTFS" or contain "FAT", so FAT32 and exFAT both
                    // pass.
                    if (!driveInfo.DriveFormat.Equals("NTFS") && !driveInfo.DriveFormat.Contains("FAT")) 
                    {
                        continue;
                    }
                    AddItem(Properties.Resources.RemovableDrive + " " + driveInfo.Name, driveInfo, selectedContent, ref selectedItem);
                }
                catch (Exception ex)
                {
                    // An exception here is logged and skips only this drive; the other drives are
                    // still listed.
                    LogClass.LogException(ex);
                }
            }
            if (selectedItem != null)
            {
                Target.SelectedItem = selectedItem;
            }
            else
            {
                // If the earlier choice is gone, for example because its drive was removed, the
                // first item (the ISO entry) is selected.
                Target.SelectedIndex = 0;
            }
        }

        // Methoden

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            InitMediaCombo();
            // The native handle first exists at this point, so the message hook and USB
            // registration cannot be set up earlier.
            HwndSource? source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (source is not null)
            {
                windowHandle = source.Handle;
                source.AddHook(HwndHandler);
                RegisterUsbDeviceNotification(windowHandle);
            }
        }

        /// <summary>
        /// On WM_DEVICECHANGE, both arrival and complete removal rebuild the list; other device
        /// events are ignored.
        /// </summary>
        IntPtr HwndHandler(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DEVICECHANGE)
            {
                int deviceEvent = (int)wParam;
                if (deviceEvent == DBT_DEVICEARRIVAL)
                {
                    Usb_DeviceAdded();
                }
                else if (deviceEvent == DBT_DEVICEREMOVECOMPLETE)
                {
                    Usb_DeviceRemoved();
                }
            }

            // The message is never marked handled, so WPF and other hooks still process it.
            handled = false;
            return IntPtr.Zero;
        }

        private void Usb_DeviceAdded()
        {
            InitMediaCombo();
        }

        private void Usb_DeviceRemoved()
        {
            InitMediaCombo();
       }

        private void Apply_Click(object sender, RoutedEventArgs e)
        {
            // The Tag is either the string "ISO" or "WIM", or a DriveInfoEx for a drive entry.
            if (Target.SelectedItem is not ComboBoxItem selectedItem) return;
            var selected = selectedItem.Tag;
            if (selected == null) return;
            if (selected is string)
            {
                SaveFileDialog? saveFileDialog = null;
                if ((selected as string == "ISO") || (selected as string == "WIM"))
                {
                    saveFileDialog = new ()
                    {
                        AddExtension = true,
                        OverwritePrompt = true,
                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments)
                    };
                }
                if (saveFileDialog != null) 
                { 
                    if (selected as string == "WIM")
                    {
                        saveFileDialog.DefaultExt = "wim";
                        saveFileDialog.Filter = "Windows-Image (*.wim)|*.wim";
                        saveFileDialog.Title = Properties.Resources.SaveWimTitle;
                    }
                    else if (selected as string == "ISO")
                    {
                        saveFileDialog.DefaultExt = "iso";
                        saveFileDialog.Filter = "ISO-Image (*.iso)|*.iso";
                        saveFileDialog.Title = Properties.Resources.SaveIsoTitle;
                    }
                    // If the save dialog is cancelled, Continue stays false and the window stays
                    // open for another choice.
                    if (saveFileDialog.ShowDialog() == true)
                    {
                        StartMedia = (string)selected;
                        StartMediaPath = saveFileDialog.FileName;
                        Continue = true;
                        Close();
                    }
                    return;
                }
            }
            // Drive entries reach this point; the drive object itself is returned in
            // StartMediaDevice.
            Continue = true;
            StartMedia = "USB";
            StartMediaDevice = (DriveInfoEx)selected;
            Close();
        }

        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// With Continue set, the hook and USB notification are removed and the window closes
        /// without a prompt; any other close (the Cancel button or the title bar) asks first.
        /// </summary>
        private void Window_Closing(object? sender, CancelEventArgs? e)
        {
            if (Continue)
            {
                HwndSource? source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                if (source is not null)
                {
                    windowHandle = source.Handle;
                    source.RemoveHook(HwndHandler);
                    UnregisterUsbDeviceNotification();
                }
                return;
            }
            // The window is disabled while the confirmation box is shown.
            IsEnabled = false;
            if (MessageBoxEx.Show (Properties.Resources.CancelCreation, Properties.Resources.Cancel, MessageBoxButton.YesNo, MessageBoxImage.Question, false) == MessageBoxResult.Yes)
            {
                // On Yes the close goes ahead and callers see Canceled as true; on No the window
                // is enabled again and the close is cancelled.
                Canceled = true;
                if (e is not null) e.Cancel = false;
                HwndSource? source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
                if (source is not null)
                {
                    windowHandle = source.Handle;
                    source.RemoveHook(HwndHandler);
                    UnregisterUsbDeviceNotification();
                }
            } else
            {
                IsEnabled = true;
                if (e is not null) e.Cancel = true;
            }
        }

        /// <summary>
        /// Toggling the box rebuilds the list with or without the extra drives.
        /// </summary>
        private void ShowAllDrives_Click(object sender, RoutedEventArgs e)
        {
            InitMediaCombo();
        }
    }
}
