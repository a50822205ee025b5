using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskImage.Shared.Base
{
    public static class TabControlEx
    {
        /// <summary>
        /// Shows or hides the row of tab headers (the "HeaderPanel" of the tab control's template);
        /// the selected tab's content stays. Before the template is applied it waits for Loaded.
        /// </summary>
        public static void ShowHeader(TabControl tabControl, bool show)
        {
            tabControl.ApplyTemplate();
            if (!SetHeaderVisibility(tabControl, show))
            {
                tabControl.Loaded += (sender, e) => SetHeaderVisibility(tabControl, show);
            }
        }

        private static bool SetHeaderVisibility(TabControl tabControl, bool show)
        {
            if (tabControl.Template?.FindName("HeaderPanel", tabControl) is not UIElement headerPanel)
            {
                return false;
            }
            headerPanel.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            return true;
        }
    }
}
