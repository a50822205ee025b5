// Stand-in for the maker's UI library: tells that a function is not part of the trial and offers to buy.
using System.Windows;
using MelsaRa.Shared.Lib.UI.Properties;

namespace MelsaRa.Shared.Lib.UI.Dialogs;

public class NotAvailableInTrialDialog
{
    private readonly Action _buyNowCallback;

    public NotAvailableInTrialDialog(Action buyNowCallback)
    {
        _buyNowCallback = buyNowCallback;
    }

    /// <summary>True when the user chose to buy; the buy callback has then run.</summary>
    public bool? ShowDialog()
    {
        if (MessageBoxEx.Show(Resources.NotAvailableInTrial_Text, Resources.NotAvailableInTrial_Title,
                MessageBoxButton.YesNo, MessageBoxImage.Information) != MessageBoxResult.Yes)
        {
            return false;
        }
        _buyNowCallback?.Invoke();
        return true;
    }
}
