// Stand-in for the maker's base library: the command-line parser the programs build on.
namespace MelsaRa.Shared.Lib.Base.Support;

public class BaseParameters
{
    private const string PARAMETER_LANGUAGE = "/LANG:";

    public string[] Args { get; private set; } = [];

    public bool IsValid { get; set; } = true;

    public string LangCode { get; set; } = string.Empty;

    /// <summary>Keeps the arguments; fails only for a missing argument in the list.</summary>
    public bool ParseParameters(string[] args)
    {
        Args = args ?? [];
        IsValid = Args.All(a => a != null);
        return IsValid;
    }

    /// <summary>Case-insensitive prefix test of <paramref name="argument"/> against <paramref name="key"/>.</summary>
    public static bool GetArgument(string argument, string key) =>
        argument != null && key != null && argument.Trim().StartsWith(key, StringComparison.InvariantCultureIgnoreCase);

    /// <summary>Appends <paramref name="key"/> as one quoted token.</summary>
    public static string AddParameter(string args, string key)
    {
        if (string.IsNullOrEmpty(key))
        {
            return args;
        }
        return (string.IsNullOrEmpty(args) ? string.Empty : args + " ") + "\"" + key + "\"";
    }

    public static string CreateLanguageParameter(string langCode) => PARAMETER_LANGUAGE + langCode;
}
