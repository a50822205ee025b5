/*
 * Wraps the base LiveUpdate so some editions skip update checks, and each wrapper returns whether
 * the base call actually ran. Fortress and ValnoLio editions skip both checks. Portable installs
 * also skip the after-exit check. DownloadRequestCallback maps download requests to hiding or
 * showing the main window, or shutting the app down.
 */
using System;
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.DiskImage.Shared.Licensing;
using MelsaRa.License.LiveUpdateLib.Logic;
using MelsaRa.License.SharedLib;

namespace MelsaRa.DiskImage.WinApp.Licensing
{
    internal class AppLiveUpdate : LiveUpdate
    {
        internal AppLiveUpdate(AppClientLicense license) : base(license)
        {
        }

        internal Boolean DoUpdateCheck(Boolean force)
        {
            // Fortress and ValnoLio editions never check for updates; false tells the caller no
            // check ran.
            if(SharedConfig.IsFortressMode || SharedConfig.IsValnoLio)
            {
                return false;
            }
            
            base.DoUpdateCheck(force);
            return true;
        }


        internal Boolean CheckForLiveUpdateAfterExit()
        {
            // Unlike DoUpdateCheck, this also excludes portable installs.
            if (SharedConfig.IsFortressMode || SharedConfig.IsPortable || SharedConfig.IsValnoLio)
            {
                return false;
            }

            base.CheckForLiveUpdateAfterExit();

            return true;
        }

        /// <summary>
        /// Hide and Show act on the current main window, and Shutdown goes through App.ShutdownApp.
        /// Any other value does nothing.
        /// </summary>
        private static void DownloadRequestCallback(LiveUpdateInfo.DownloadRequestEnum downloadRequest)
        {
            switch (downloadRequest)
            {
                case LiveUpdateInfo.DownloadRequestEnum.Hide:
                    System.Windows.Application.Current.MainWindow.Hide();
                    break;
                case LiveUpdateInfo.DownloadRequestEnum.Show:
                    System.Windows.Application.Current.MainWindow.Show();
                    break;
                case LiveUpdateInfo.DownloadRequestEnum.Shutdown:
                    ((App)System.Windows.Application.Current).ShutdownApp();
                    break;
            }
        }
    }
}
