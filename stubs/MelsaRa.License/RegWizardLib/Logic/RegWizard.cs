// Stand-in for the maker's registration wizard. Registration needs the licence server, which can't be had:
// the wizard says so, offers the buy-now page and registers nothing.
using System.Windows;

namespace MelsaRa.License.RegWizardLib.Logic;

public class RegWizard
{
    private readonly RegWizardInfo info;
    private readonly Action? onClose;

    public RegWizard(RegWizardInfo info, Action? onClose)
    {
        this.info = info;
        this.onClose = onClose;
    }

    public bool? ShowDialog()
    {
        string text = $"{info.ProductName} {info.ProductVersion}\n\nThe licence server can't be reached: no key can be registered.\nOpen the buy-now page?";
        if (MessageBox.Show(text, info.ProductName ?? string.Empty, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
        {
            info.BuyNowCallback?.Invoke();
        }
        onClose?.Invoke();
        return false;
    }
}
