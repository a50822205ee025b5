/*
 * A plain window that is centered when created and closed by its button handler; it has no state
 * of its own.
 */
using System.Windows;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.BuildPE.WinApp
{
    /// <summary>
    /// Interaction logic for Usage.xaml
    /// </summary>
    public partial class Usage : Window
    {
        public Usage()
        {
            InitializeComponent();
            WindowEx.CenterWindow(this);
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
