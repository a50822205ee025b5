// Stand-in for the Microsoft.Dism package: how much DISM writes to its log.
namespace Microsoft.Dism;

public enum DismLogLevel
{
    LogErrorsWarningsInfo = 2,
}
