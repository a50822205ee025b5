using System.Linq;
using System.Windows;
using MelsaRa.BuildPE.Core;
using MelsaRa.License.ClientLib;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.BuildPE.WinApp
{
    /// <summary>
    /// The licence check before a build: every loaded package that needs a licence must have one
    /// from the cfg files whose key the licence client accepts. Only then can the user continue.
    /// </summary>
    public partial class LicenseWindow : Window
    {
        public bool CanContinue { get; private set; }

        public LicenseWindow()
        {
            InitializeComponent();
            WindowEx.CenterWindow(this);
            var licensed = PEHelper.OOPCKGS.Where(p => p.NeedLicence).ToList();
            var valid = licensed.Where(HasValidLicense).ToList();
            LicenseState.Text = string.Join("\n", licensed.Select(p => string.Format(valid.Contains(p) ? Properties.Resources.LicenseStateValid : Properties.Resources.LicenseStateInvalid, p.Name)));
            ContinueButton.IsEnabled = licensed.Count > 0 && valid.Count == licensed.Count;
        }

        private static bool HasValidLicense(OOPCKG package)
        {
            return package.LicenseValid && package.Licenses.Skip(1).Any(l => LicenseKey.IsValid(l.Product, l.Key));
        }

        private void Continue_Click(object sender, RoutedEventArgs e)
        {
            CanContinue = ContinueButton.IsEnabled;
            Close();
        }
    }
}
