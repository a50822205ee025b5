namespace MelsaRa.DiskImage.Shared.Logic.Info;

/// <summary>
/// How well a target suits backups, best first.
/// </summary>
public enum RecommendationType
{
    Removable,
    Network,
    Fixed,
}
