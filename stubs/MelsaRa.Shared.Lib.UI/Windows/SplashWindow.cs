// Stand-in for the maker's UI library: the start-up splash, a borderless window with a picture and a line of text.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MelsaRa.Shared.Lib.UI.Windows;

public class SplashWindow : Window
{
    public class SplashWindowSettings
    {
        public string? SplashScreenPath { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public Brush? Foreground { get; set; }

        public string? Text { get; set; }

        public Thickness Margin { get; set; }
    }

    /// <param name="windowPosition">"x,y" of the main window; the splash is centred there, else on the screen.</param>
    public SplashWindow(SplashWindowSettings settings, string? windowPosition)
    {
        WindowStyle = WindowStyle.None;
        ResizeMode = ResizeMode.NoResize;
        ShowInTaskbar = false;
        Topmost = true;
        Width = settings.Width;
        Height = settings.Height;
        WindowStartupLocation = WindowStartupLocation.CenterScreen;
        string[] xy = (windowPosition ?? string.Empty).Split(',');
        if (xy.Length == 2 && double.TryParse(xy[0], out double x) && double.TryParse(xy[1], out double y))
        {
            WindowStartupLocation = WindowStartupLocation.Manual;
            Left = x;
            Top = y;
        }
        var grid = new Grid();
        if (!string.IsNullOrEmpty(settings.SplashScreenPath))
        {
            try
            {
                grid.Children.Add(new Image { Source = new BitmapImage(new Uri(settings.SplashScreenPath)), Stretch = Stretch.Fill });
            }
            catch (Exception exc) when (exc is UriFormatException or System.IO.IOException or NotSupportedException)
            {
                Background = Brushes.DimGray;
            }
        }
        grid.Children.Add(new TextBlock { Text = settings.Text, Foreground = settings.Foreground ?? Brushes.White, Margin = settings.Margin });
        Content = grid;
    }
}
