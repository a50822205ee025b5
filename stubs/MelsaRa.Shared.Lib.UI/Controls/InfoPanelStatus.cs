// Stand-in for the maker's UI library: the mark of an InfoPanelControl.
namespace MelsaRa.Shared.Lib.UI.Controls;

public enum InfoPanelStatus { Information, Warning, Error }
