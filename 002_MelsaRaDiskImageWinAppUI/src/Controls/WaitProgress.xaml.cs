using System.Windows.Controls;

namespace MelsaRa.DiskImage.WinApp.UI.Controls
{
    /// <summary>
    /// Індикатор виконання операції - крапочки.
    /// </summary>
    public partial class WaitProgress : UserControl
    {
        /// <summary>
        /// Markup starts the dot animation on Loaded; no code-behind logic needed.
        /// </summary>
        public WaitProgress()
        {
            InitializeComponent();
        }
    }
}
