// Stand-in for the maker's UI library: its own texts (English only).
namespace MelsaRa.Shared.Lib.UI.Properties;

public static class Resources
{
    public static string Button_Cancel => "Cancel";

    public static string Button_Close => "Close";

    public static string LanguageUsed_Default => "Language of the operating system";

    public static string NotAvailableInTrial_Title => "Not available in the trial version";

    public static string NotAvailableInTrial_Text => "This function is not available in the trial version. Do you want to buy the full version now?";
}
