// Stand-in for the Microsoft.Dism package: how much DISM writes to its log.
namespace Microsoft.Dism;

public enum DismLogLevel
{
    LogErrors = 0,
    LogErrorsWarnings = 1,
    LogErrorsWarningsInfo = 2,
}
