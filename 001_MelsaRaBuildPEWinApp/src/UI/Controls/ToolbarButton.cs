/*
 * Gives toolbar buttons the same margins and padding and a flat look, with a transparent
 * background and no border, set in the constructor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace MelsaRa.BuildPE.WinApp.UI.Controls
{
    /// <summary>
    /// A flat button of the window's toolbar.
    /// </summary>
    public class ToolbarButton : Button
    {
        public ToolbarButton()
        {
            Margin = new Thickness(4, 2, 4, 2);
            Padding = new Thickness(8, 2, 8, 2);
            Background = Brushes.Transparent;
            BorderThickness = new Thickness(0);
        }
    }
}
