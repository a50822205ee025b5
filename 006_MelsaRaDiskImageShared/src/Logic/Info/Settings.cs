namespace MelsaRa.DiskImage.Shared.Logic.Info;

/// <summary>
/// The default templates of a backup's folder and file name.
/// </summary>
public static class Settings
{
    public static string DefaultTemplatePath => TargetPath.GetPlaceholderString(PlaceholderEnum.DefaultPath);

    public static string DefaultTemplateFileName =>
        $"{TargetPath.GetPlaceholderString(PlaceholderEnum.ComputerName)}_{TargetPath.GetPlaceholderString(PlaceholderEnum.Year)}-{TargetPath.GetPlaceholderString(PlaceholderEnum.Month)}-{TargetPath.GetPlaceholderString(PlaceholderEnum.Day)}{TargetPath.GetPlaceholderString(PlaceholderEnum.Extension)}";
}
