// Stand-in for the maker's base library: thrown when a file or folder to be read is gone.
namespace MelsaRa.Shared.Lib.Base;

public class InvalidSourceException : Exception
{
    public InvalidSourceException(string source) : base($"Source not found: {source}")
    {
        Source = source;
    }
}
