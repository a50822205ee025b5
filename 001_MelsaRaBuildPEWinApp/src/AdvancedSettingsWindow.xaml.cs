/*
 * Shows the pre-build cleanup and expert mode settings as check boxes and writes them back to the
 * user settings only when OK is clicked.
 */
using System.Windows;
using MelsaRa.BuildPE.WinApp.Properties;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.BuildPE.WinApp
{
    /// <summary>
    /// The pre-build cleanup and the expert mode; saved on OK.
    /// </summary>
    public partial class AdvancedSettingsWindow : Window
    {
        public AdvancedSettingsWindow()
        {
            InitializeComponent();
            WindowEx.CenterWindow(this);
            PreBuildCleanup.IsChecked = Settings.Default.PreBuildCleanup;
            ExpertMode.IsChecked = Settings.Default.ExpertMode;
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so == true stores an unset state as false.
            Settings.Default.PreBuildCleanup = PreBuildCleanup.IsChecked == true;
            Settings.Default.ExpertMode = ExpertMode.IsChecked == true;
            Settings.Default.Save();
            Close();
        }
    }
}
