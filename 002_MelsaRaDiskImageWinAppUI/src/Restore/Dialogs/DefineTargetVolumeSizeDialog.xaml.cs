using System.Windows;
using MelsaRa.Shared.Lib.UI.Converter;

namespace MelsaRa.DiskImage.WinApp.UI.Restore.Dialogs
{
    /// <summary>
    /// Asks for the size of a restored volume when the target has room for more than the image holds:
    /// any size from what the image needs up to what the target offers.
    /// </summary>
    public partial class DefineTargetVolumeSizeDialog : Window
    {
        private readonly ulong SizeMin;
        private readonly ulong SizeMax;

        /// <summary>The chosen size in bytes; valid after ShowDialog returned true.</summary>
        public ulong SelectedSize { get; private set; }

        public DefineTargetVolumeSizeDialog(ulong sizeMin, ulong sizeMax)
        {
            InitializeComponent();
            SizeMin = sizeMin;
            SizeMax = sizeMax;
            MinText.Text = Converter.ConvertBytes(sizeMin, 2, true);
            MaxText.Text = Converter.ConvertBytes(sizeMax, 2, true);
            SizeSlider.Minimum = sizeMin;
            SizeSlider.Maximum = sizeMax;
            SizeSlider.Value = sizeMax;
        }

        private void SizeSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's double is held within the range, so its ends give the exact byte counts.
            SelectedSize = e.NewValue >= SizeMax ? SizeMax : Math.Max(SizeMin, (ulong)e.NewValue);
            SizeText.Text = Converter.ConvertBytes(SelectedSize, 2, true);
        }

        private void OKButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
