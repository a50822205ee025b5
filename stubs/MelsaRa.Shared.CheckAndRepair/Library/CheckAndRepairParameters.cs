// Stand-in for the maker's check-and-repair tool: what the calling product tells it.
namespace MelsaRa.Shared.CheckAndRepair.Library;

public class CheckAndRepairParameters
{
    public string ProductName { get; set; } = string.Empty;

    public int HelpID { get; set; }
}
