// Stand-in for the maker's UI library: shows the licence agreement (EULA.txt beside the program, else a note) in a window.
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace MelsaRa.Shared.Lib.UI.Dialogs;

public class EULADialog
{
    public class EULAOptions
    {
        public string? AppName { get; set; }
    }

    private readonly string appName;
    private readonly bool viewOnly;

    public EULADialog(string appName, bool viewOnly = false)
    {
        this.appName = appName;
        this.viewOnly = viewOnly;
    }

    /// <summary>True when the agreement was accepted (always for view only).</summary>
    public bool? ShowDialog()
    {
        string file = Path.Combine(AppContext.BaseDirectory, "EULA.txt");
        string text = File.Exists(file) ? File.ReadAllText(file) : $"The licence agreement of {appName} is not included.";
        var window = new Window { Title = appName, Width = 640, Height = 480, WindowStartupLocation = WindowStartupLocation.CenterOwner };
        var accept = new Button { Content = viewOnly ? "OK" : "Accept", IsDefault = true, Margin = new Thickness(8) };
        accept.Click += (_, _) => window.DialogResult = true;
        var panel = new DockPanel();
        DockPanel.SetDock(accept, Dock.Bottom);
        panel.Children.Add(accept);
        panel.Children.Add(new TextBox { Text = text, IsReadOnly = true, TextWrapping = TextWrapping.Wrap, VerticalScrollBarVisibility = ScrollBarVisibility.Auto });
        window.Content = panel;
        return window.ShowDialog() == true || viewOnly;
    }
}
