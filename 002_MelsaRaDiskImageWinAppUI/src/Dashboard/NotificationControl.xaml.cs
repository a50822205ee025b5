/*
 * Shows the existing-backups resource text only when a backup has been created and a backup set
 * exists; otherwise it collapses the text. Nothing changes until Update is called.
 */
using MelsaRa.DiskImage.Shared.Configuration;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.DiskImage.WinApp.UI.Dashboard
{
    public partial class NotificationControl : UserControl
    {
        public NotificationControl()
        {
            InitializeComponent();
        }

        public void Update()
        {
            // Both checks return before the text is assigned, so any earlier text stays set while
            // collapsed.
            if (SharedConfig.GlobalSettings.BackupWasNeverCreated)
            { 
                this.InfoText.Visibility = Visibility.Collapsed;
                return;
            }

            if (SharedConfig.GlobalSettings.NoBackupSetExists)
            {
                this.InfoText.Visibility = Visibility.Collapsed;
                return;
            }

            this.InfoText.Text = MelsaRa.DiskImage.Resources.Properties.Resources.NotificationControl_ExistingBackups_Text;
            this.InfoText.Visibility = Visibility.Visible;
        }
    }
}
