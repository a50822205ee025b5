using MelsaRa.DiskImage.Shared.Configuration;

namespace MelsaRa.DiskImage.Tests.Shared;

/// <summary>Runs the tests that use the program's settings as a portable copy in a temporary folder, one at a time.</summary>
public class PortableData : IDisposable
{
    public string Folder { get; } = Directory.CreateTempSubdirectory("oodi-").FullName;

    public PortableData()
    {
        Directory.CreateDirectory(Path.Combine(Folder, "Data"));
        SharedConfig.StartupPath = Folder;
        Assert.True(SharedConfig.Load(false));
    }

    public void Dispose() => Directory.Delete(Folder, true);
}

[CollectionDefinition(nameof(PortableData))]
public class PortableDataCollection : ICollectionFixture<PortableData>
{
}
