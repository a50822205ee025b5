/*
 * Names the main window's top-level actions, from backup management to About.
 */
namespace MelsaRa.DiskImage.WinApp.UI.Main.Support
{
    public enum ActionEventEnum { ManageBackups, CreatePCBackup, CreateDrivesBackup, CreateFilesBackup, CloneDisks, FortressMode, Tools, Settings, LogViewer, About }
}
