// Stand-in for the Microsoft.Dism package: an image mounted by DISM.
namespace Microsoft.Dism;

public class DismMountedImageInfo
{
    public string MountPath { get; init; } = string.Empty;
}
