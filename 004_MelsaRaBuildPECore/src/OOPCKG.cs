using System.Xml;

namespace MelsaRa.BuildPE.Core;

/// <summary>
/// A program package: a zip whose package.xml names it, what it needs and the licence it takes.
/// </summary>
public record OOPCKG
{
    public string Name { get; init; } = string.Empty;

    public string Version { get; init; } = string.Empty;

    /// <summary>The zip file.</summary>
    public string File { get; init; } = string.Empty;

    /// <summary>Folder in the image the package's files go to.</summary>
    public string Target { get; init; } = string.Empty;

    /// <summary>Names of the packages this one needs.</summary>
    public List<string> Dependencies { get; init; } = new();

    public bool NeedLicence => XmlLicence != null;

    /// <summary>The package's License element: the products whose licences it accepts.</summary>
    public XmlElement? XmlLicence { get; init; }

    /// <summary>First the entry the package declares, then every cfg licence matched to it.</summary>
    public List<License> Licenses { get; init; } = new();

    public bool LicenseValid { get; set; }

    /// <summary>Whether the build puts the package into the image (expert choice).</summary>
    public bool Selected { get; set; } = true;
}
