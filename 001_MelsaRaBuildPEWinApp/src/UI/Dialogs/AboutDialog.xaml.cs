using System.Windows;
using MelsaRa.BuildPE.WinApp.Configuration;
using MelsaRa.Shared.Lib.Base.Config;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.BuildPE.WinApp.UI.Dialogs
{
    /// <summary>
    /// Name, version and copyright of the builder.
    /// </summary>
    public partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
            WindowEx.CenterWindow(this);
            AppName.Text = Globals.ApplicationName;
            // ProductVersion is empty unless Globals.Init has run, which leaves only the localized
            // label.
            AppVersion.Text = $"{Properties.Resources.Version} {Globals.ProductVersion}";
            AppCopyright.Text = Product.Copyright;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
