/*
 * Shows the tool buttons and runs the matching action on each click. Every click handler except
 * ReturnToOverview goes through CheckTrialAndShowDialogIfNotAvailable, which shows a buy-now
 * dialog instead when the product is a trial and the button is unavailable. Refresh sets button
 * state from SharedConfig: fortress mode hides several tools, and a trial marks some unavailable.
 * The actions open dialogs, start external processes or call into MainWindow.Instance.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskImage.WinApp.Main;
using MelsaRa.Shared.CheckAndRepair.Dialog;
using MelsaRa.Shared.CheckAndRepair.Library;
using MelsaRa.DiskImage.Shared.Base;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Logic.Backup;
using MelsaRa.DiskImage.Shared.UI.Support;
using MelsaRa.DiskImage.WinApp.UI.Tools.ConnectNetworkDrive;
using MelsaRa.DiskImage.WinApp.UI.Tools.UnmountImage;
using MelsaRa.DiskImage.WinApp.UI.Tools.Validate;
using MelsaRa.Shared.Lib.Base.Support;
using MelsaRa.DiskImage.WinApp.UI.Tools.ConvertToVirtualDisk;
using MelsaRa.Shared.Lib.UI.Controls;
using MelsaRa.Shared.Lib.UI.Dialogs;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.DiskImage.WinApp.UI.Tools;

/// <summary>
/// Interaction logic for ToolsListControl.xaml
/// </summary>
public partial class ToolsListControl : BaseControl
{
    #region Construction

    public ToolsListControl()
    {
        InitializeComponent();
    }

    #endregion //Construction

    #region OVERRIDES BaseControl

    /// <summary>
    /// Tells the wizard navigation that this page has no Next button and that Previous acts as
    /// cancel.
    /// </summary>
    public override bool IsNextVisible() => false;

    public override bool IsPreviousCancel() => true;

    #endregion //OVERRIDES BaseControl

    #region Init

    /// <summary>
    /// The stored callback is what ReturnToOverview and a successful import use to go back; Refresh
    /// then sets availability for the first time.
    /// </summary>
    public void Init(Action movePreviousCallback)
    {
        MovePreviousCallback = movePreviousCallback;

        Refresh();
    }

    #endregion //Init

    #region Update

    /// <summary>
    /// Both disabling and collapsing are needed: the button can't be clicked and takes no layout
    /// space.
    /// </summary>
    private void DisableTool(DashboardButton tool)
    {
        tool.IsEnabled = false;
        tool.Visibility = Visibility.Collapsed;
    }

    /// <summary>
    /// Runs from Init and again from ToolsControl.RefreshLicense, so button state follows the
    /// current trial and fortress settings.
    /// </summary>
    public void Refresh()
    {
        // Seven tools are hidden here; Validate, CommandPrompt and ConnectNetworkDrive are not
        // changed by Refresh.
        if (SharedConfig.IsFortressMode)
        {
            DisableTool(FortressMode);
            DisableTool(CreateBootMedium);
            DisableTool(CheckAndRepair);
            DisableTool(MountImage);
            DisableTool(UnmountImage);
            DisableTool(Convert);
            DisableTool(ImportBackups);
        }
        else
        {
            // Five tools become unavailable in a trial and available otherwise; CheckAndRepair and
            // ImportBackups are not set here.
            FortressMode.SetAvailability(!SharedConfig.IsTrial);
            CreateBootMedium.SetAvailability(!SharedConfig.IsTrial);
            Convert.SetAvailability(!SharedConfig.IsTrial);

            MountImage.SetAvailability(!SharedConfig.IsTrial);
            UnmountImage.SetAvailability(!SharedConfig.IsTrial);
        }
    }

    #endregion //Update

    #region Tool callbacks

    /// <summary>
    /// Example: in a trial, a click on MountImage, which Refresh made unavailable, shows the dialog
    /// and MountImageCallback never runs. Outside a trial, the action runs even if the button is
    /// unavailable.
    /// </summary>
    private void CheckTrialAndShowDialogIfNotAvailable(DashboardButton tool, Action actionToBeCalled)
    {
        if (SharedConfig.IsTrial && !tool.IsAvailable)
        {
            NotAvailableInTrialDialog trialDialog = new NotAvailableInTrialDialog(SharedGlobals.OpenBuyNow);
            trialDialog.ShowDialog();
        }
        else
        {
            actionToBeCalled?.Invoke();
        }
    }

    public void FortressModeSelectedCallback()
    { 
        // Does nothing when there is no MainWindow instance.
        MainWindow.Instance?.StartFortressMode();
    }

    public void CheckAndRepairSelectedCallback()
    {
        // The shared check-and-repair dialog is given this application's name and help topic.
        CheckAndRepairParameters parameters = new CheckAndRepairParameters();
        parameters.ProductName = MelsaRa.DiskImage.Resources.Properties.Resources.ApplicationName;
        parameters.HelpID = SharedGlobals.HelpID_CheckAndRepairControl;

        CheckAndRepairControl.ShowDialog(parameters);
    }

    public void CommandPromptSelectedCallback()
    {
        // The shell starts in the root of the drive that holds the system directory, e.g. C:\ for
        // C:\Windows\system32. A null result from StartProcess counts as a failed launch.
        if (ProcessManager.StartProcess("cmd.exe", new ProcessManager.Parameters { WorkingDirectory = Directory.GetDirectoryRoot(Environment.SystemDirectory) }) == null)
        {
            MessageBoxEx.Show(MelsaRa.DiskImage.Resources.Properties.Tools.CommandPrompt_Error, MelsaRa.DiskImage.Resources.Properties.Tools.CommandPrompt_Error_Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    public void ConnectNetworkDriveCallback()
    {
        var dialog = new ConnectNetworkDriveDialog();
        dialog.ShowDialog();
    }

    #region Gui

    private void CreateBootMediumCallback()
    {
        // The UI language is passed to the boot-media builder as a command-line argument; with no
        // language code, no arguments are passed at all.
        string langCode = (System.Windows.Application.Current as App).LangCode;

        string fileName = SharedGlobals.BuildPEFileName;
        var parameters = new ProcessManager.Parameters()
        {
            WorkingDirectory = MelsaRa.Shared.Lib.Base.Config.Product.ExecutableFolder ?? string.Empty,
            Args = !string.IsNullOrEmpty(langCode) ? new string[] { BaseParameters.CreateLanguageParameter(langCode) } : null
        };

        // As with the command prompt, a null process result shows an error message box.
        if (ProcessManager.StartProcess(fileName, parameters) == null)
        {
            MessageBoxEx.Show(MelsaRa.DiskImage.Resources.Properties.Tools.BuildPE_Error, MelsaRa.DiskImage.Resources.Properties.Tools.BuildPE_Error_Title, MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }

    private void ImportBackupsCallback()
    {
        // If no file name comes back, the import stops here.
        string fileName = FileDialogs.BrowseForBackupFile(MelsaRa.DiskImage.Resources.Properties.Resources.BrowseForFile_OpenFile_Title);
        if (fileName != null)
        {
            // A null tuple, or no main window, ends the import. Otherwise the view goes back to
            // the overview first, then opens the backup set from the tuple's two parts.
            var backupPack = MainWindow.Instance?.LoadOrImportBackupFile(fileName, true);
            if (backupPack != null)
            {
                MovePreviousCallback?.Invoke();
                MainWindow.Instance?.ManageOneBackupSet(backupPack.Value.Item1, backupPack.Value.Item2);
            }
        }
    }

    private void ValidateCallback()
    {
        ValidateDialog dlg = new ValidateDialog();
        dlg.ShowDialog();
    }

    private void MountImageCallback()
    {
        MainWindow.Instance?.MountOneBackupFile();
    }

    private void UnmountImageCallback()
    {
        // When no drive is mounted, an information message is shown instead of the dialog.
        if (SharedGlobals.DiskImageControl.AnyDriveMounted)
        {
            UnmountImageDialog dlg = new UnmountImageDialog();
            dlg.ShowDialog();
            // Disks are rescanned only when the dialog returns true. The wait cursor lasts until
            // the using block ends.
            if (dlg.DialogResult == true)
            {
                using (new WaitCursor())
                {
                    (System.Windows.Application.Current as App).RescanDisks();
                }
            }
        }
        else
        {
            MessageBoxEx.Show(MelsaRa.DiskImage.Resources.Properties.Resources.UnmountImageDialog_Msg_NoImagesMounted, MelsaRa.DiskImage.Resources.Properties.Resources.UnmountImageDialog_Msg_NoImagesMounted_Title, MessageBoxButton.OK, MessageBoxImage.Information);
        }
    }

    private void ConvertCallback()
    {
        ConvertToVirtualDiskDialog dlg = new ConvertToVirtualDiskDialog();
        dlg.ShowDialog();
    }

    #endregion //Gui

    #endregion //Tool callbacks

    #region Tool buttons

    /// <summary>
    /// Each handler passes its own button with its action, so the trial check reads that button's
    /// availability.
    /// </summary>
    private void FortressMode_AddClick(object sender, RoutedEventArgs e) => CheckTrialAndShowDialogIfNotAvailable(FortressMode, FortressModeSelectedCallback);

    private void CheckAndRepair_AddClick(object sender, RoutedEventArgs e) => CheckTrialAndShowDialogIfNotAvailable(CheckAndRepair, CheckAndRepairSelectedCallback);
    
    private void CommandPrompt_AddClick(object sender, RoutedEventArgs e) => CheckTrialAndShowDialogIfNotAvailable(CommandPrompt, CommandPromptSelectedCallback);

    /// <summary>
    /// The only handler that skips the trial check, because it just navigates back.
    /// </summary>
    private void ReturnToOverview_AddClick(object sender, RoutedEventArgs e)
    {
        MovePreviousCallback?.Invoke();
    }
    
    private void ConnectNetworkDrive_AddClick(object sender, RoutedEventArgs e)
    {
        CheckTrialAndShowDialogIfNotAvailable(ConnectNetworkDrive, ConnectNetworkDriveCallback);
    }

    private void CreateBootMedium_AddClick(object sender, RoutedEventArgs e) => CheckTrialAndShowDialogIfNotAvailable(CreateBootMedium, CreateBootMediumCallback);

    private void Validate_AddClick(object sender, RoutedEventArgs e) => CheckTrialAndShowDialogIfNotAvailable(Validate, ValidateCallback);

    private void ImportBackups_AddClick(object sender, RoutedEventArgs e) => CheckTrialAndShowDialogIfNotAvailable(ImportBackups, ImportBackupsCallback);

    private void MountImage_AddClick(object sender, RoutedEventArgs e) => CheckTrialAndShowDialogIfNotAvailable(MountImage, MountImageCallback);

    private void UnmountImage_AddClick(object sender, RoutedEventArgs e) => CheckTrialAndShowDialogIfNotAvailable(UnmountImage, UnmountImageCallback);

    private void Convert_AddClick(object sender, RoutedEventArgs e) => CheckTrialAndShowDialogIfNotAvailable(Convert, ConvertCallback);

    #endregion //Tool buttons
}
