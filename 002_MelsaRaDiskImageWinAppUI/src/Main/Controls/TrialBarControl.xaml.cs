using System;
using System.Windows;
using System.Windows.Controls;
using MelsaRa.DiskImage.Resources.Properties;

namespace MelsaRa.DiskImage.WinApp.UI.Main.Controls;

/// <summary>
/// The bar above the screens while the program runs as a trial: days left or expired, and the way
/// to the registration wizard.
/// </summary>
public partial class TrialBarControl : UserControl
{
    public TrialBarControl()
    {
        InitializeComponent();
    }

    public Action LaunchRegWizardCallback { get; set; }

    public bool HasExpired
    {
        set
        {
            if (value)
            {
                TrialText.Text = MelsaRa.DiskImage.Resources.Properties.Resources.TrialBarControl_Expired;
            }
        }
    }

    public void SetDaysLeft(int daysLeft)
    {
        TrialText.Text = string.Format(MelsaRa.DiskImage.Resources.Properties.Resources.TrialBarControl_DaysLeft, daysLeft);
    }

    private void RegisterButton_Click(object sender, RoutedEventArgs e)
    {
        LaunchRegWizardCallback?.Invoke();
    }
}
