namespace MelsaRa.DiskImage.Shared.Logic.Info;

/// <summary>
/// The placeholders of target path templates, written as {Name}.
/// </summary>
public enum PlaceholderEnum
{
    DefaultPath,
    ComputerName,
    UserName,
    Year,
    Month,
    Day,
    Hours,
    Minutes,
    Seconds,
    Weekday,
    CalendarWeek,
    Extension,
}
