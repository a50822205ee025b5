/*
 * Starts the configured main application with administrator rights when a path is set; any
 * exception from the start is caught and dropped, so callers never see it.
 */
using MelsaRa.DiskImage.Shared.Configuration;
using MelsaRa.Shared.Lib.Base.Support;

namespace MelsaRa.DiskImage.TrayApp.Logic
{
	internal class AppManagement
	{
		internal static void ShowOrLaunchWinApp()
		{
			try
			{
				if (SharedConfig.GlobalSettings.MainAppPath != null)
				{
					ProcessManager.StartProcess(SharedConfig.GlobalSettings.MainAppPath, new ProcessManager.Parameters
					{
						RunAsAdmin = true
					});
				}
			}
			catch { }
		}
	}
}
