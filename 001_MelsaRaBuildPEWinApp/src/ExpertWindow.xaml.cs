using System.Windows;
using System.Windows.Controls;
using MelsaRa.BuildPE.Core;
using MelsaRa.Shared.Lib.UI.Support;

namespace MelsaRa.BuildPE.WinApp
{
    /// <summary>
    /// Shown before a build in expert mode: which loaded program packages go into the image.
    /// </summary>
    public partial class ExpertWindow : Window
    {
        public ExpertWindow()
        {
            InitializeComponent();
            WindowEx.CenterWindow(this);
            foreach (OOPCKG package in PEHelper.OOPCKGS)
            {
                var box = new CheckBox { Content = $"{package.Name} {package.Version}", IsChecked = package.Selected, Margin = new Thickness(0, 2, 0, 2) };
                box.Click += (s, e) => package.Selected = box.IsChecked == true;
                Packages.Children.Add(box);
            }
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
