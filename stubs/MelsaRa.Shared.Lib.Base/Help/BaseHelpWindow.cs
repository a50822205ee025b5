// Stand-in for the maker's base library: the window base class of the dialogs that have a help page.
using System.Windows;

namespace MelsaRa.Shared.Lib.Base.Help;

public class BaseHelpWindow : Window
{
}
