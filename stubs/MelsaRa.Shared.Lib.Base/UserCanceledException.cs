// Stand-in for the maker's base library: thrown when the user cancels a running task.
namespace MelsaRa.Shared.Lib.Base;

public class UserCanceledException : OperationCanceledException
{
}
