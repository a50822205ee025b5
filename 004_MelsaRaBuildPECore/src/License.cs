namespace MelsaRa.BuildPE.Core;

/// <summary>
/// One licence entry: read from an ooregman.cfg, or declared by a package (then without key).
/// A value type, so a copy can be changed without touching the list it came from.
/// </summary>
public record struct License(string Product, string Version, string SubKey, string Name, string Company, string Key);
