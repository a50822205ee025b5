/*
 * Code-behind for a WinRE graphic control; it only loads its XAML content.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace MelsaRa.BuildPE.WinApp.UI.Support
{
    public partial class WinreMediaGraphic : UserControl
    {
        public WinreMediaGraphic()
        {
            InitializeComponent();
        }
    }
}
