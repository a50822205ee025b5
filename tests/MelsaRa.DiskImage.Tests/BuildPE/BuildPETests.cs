/*
 * Checks how program packages and cfg licences are read and matched, and how a profile is filled
 * for a build. Packages are zip files with a package.xml manifest, written into a temporary folder
 * that each test instance owns. The first test reads three licences from a cfg, matches them to
 * the DiskImage package, and checks what CreateRegmanCFG writes back. The other tests cover
 * refused packages and licences, profile variables and steps, and a tool step's progress and exit
 * code. PEHelper keeps its packages, licences, variables and steps in static lists, so ClearAll
 * runs both before and after each test.
 */
using System.IO.Compression;
using System.Xml;
using MelsaRa.BuildPE.Core;

namespace MelsaRa.DiskImage.Tests.BuildPE;

using License = MelsaRa.BuildPE.Core.License;

/// <summary>B1/B2: program packages and cfg licences read at start, the profile filled for a build.</summary>
[Collection("BuildPE")]
public class BuildPETests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own "b1-" folder.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory("b1-").FullName;

    public BuildPETests()
    {
        PEHelper.ClearAll();
    }

    public void Dispose()
    {
        PEHelper.ClearAll();
        // The recursive delete also removes the Profiles subfolder that CreateRegmanCFG creates.
        Directory.Delete(folder, true);
    }

    /// <summary>
    /// A null manifest gives a zip with only the OODiskImage.exe entry, which ParseZipFile must
    /// refuse.
    /// </summary>
    private string Zip(string name, string? manifest)
    {
        string file = Path.Combine(folder, name + ".zip");
        using ZipArchive zip = ZipFile.Open(file, ZipArchiveMode.Create);
        if (manifest != null)
        {
            // In Create mode a ZipArchive allows only one open entry stream, and this writer is
            // disposed at the end of the if block, before the next CreateEntry.
            using var writer = new StreamWriter(zip.CreateEntry("package.xml").Open());
            writer.Write(manifest);
        }
        zip.CreateEntry("OODiskImage.exe");
        return file;
    }

    private string DiskImageZip() => Zip("diskimage", """
        <Package Name="DiskImage" Version="20.1" Target="OODI">
          <Dependency>Base</Dependency>
          <License Product="DiskImage" Version="20" SubKey="SOFTWARE\ALRITRA\DiskImage" MinVersion="19">
            <Accept>DiskImage</Accept><Accept>DiskImage Server</Accept>
          </License>
        </Package>
        """);

    [Fact]
    public void PackagesAndCfgLicencesAreReadAndMatched()
    {
        // Base is written into the same folder as the DiskImage package that depends on it; the
        // second test leaves it out, and CheckDependencies then returns false.
        Zip("base", "<Package Name=\"Base\" Version=\"1\" Target=\"\" />");
        string cfg = Path.Combine(folder, "ooregman.cfg");
        // Only the three [License] sections count, giving 3 at the count check: the ";" line and
        // the [Other] section's Key are skipped. The spaces around AAAA-BBBB must be trimmed.
        File.WriteAllText(cfg, """
            [License]
            Product=DiskImage Server
            Version=20
            Name=Ann
            Company=Northwind
            Key= AAAA-BBBB 
            ; another product
            [License]
            Product=SafeErase
            Version=20
            Key=CCCC
            [Other]
            Key=ignored
            [License]
            Product=DiskImage
            Version=18
            Key=DDDD
            """);
        PEHelper.CfgLicenses.AddRange(RegMan.ReadCFG(cfg));
        // A cfg that does not exist adds no licence and throws nothing.
        PEHelper.CfgLicenses.AddRange(RegMan.ReadCFG(Path.Combine(folder, "missing.cfg")));

        OOPCKG package = PEHelper.ParseZipFile(DiskImageZip())!;
        Assert.True(PEHelper.CheckDependencies(package));
        Assert.Equal(("DiskImage", "20.1", "OODI", true), (package.Name, package.Version, package.Target, package.NeedLicence));
        // The manifest licence keeps its SubKey, and its name, company and key stay empty.
        Assert.Equal(new License("DiskImage", "20", @"SOFTWARE\ALRITRA\DiskImage", "", "", ""), Assert.Single(package.Licenses));

        Assert.Equal(3, PEHelper.CfgLicenses.Count);
        var matched = new List<License>();
        foreach (License cfgLicence in PEHelper.CfgLicenses)
        {
            License licence = cfgLicence;
            // Traced: "DiskImage Server" 20 is accepted and 20 >= MinVersion 19. "SafeErase" is
            // not in the Accept list, and "DiskImage" 18 is below 19. The copy in the licence
            // variable after the call is the one collected.
            if (PEHelper.CheckLicense(package, ref licence))
            {
                matched.Add(licence);
            }
        }
        // Only a product the package accepts, at its MinVersion or above.
        Assert.Equal(new License("DiskImage Server", "20", "", "Ann", "Northwind", "AAAA-BBBB"), Assert.Single(matched));

        // The licences matched to a package are written for the image and read back alike.
        package.Licenses.Add(matched[0] with { SubKey = package.Licenses[0].SubKey });
        package.LicenseValid = true;
        // CreateRegmanCFG writes Profiles/ooregman.cfg from the packages in OOPCKGS. Skip(1) drops
        // the manifest licence, which has no key and is not expected back.
        PEHelper.OOPCKGS.Add(package);
        PEHelper.CreateRegmanCFG(folder);
        Assert.Equal(package.Licenses.Skip(1), RegMan.ReadCFG(Path.Combine(folder, "Profiles", "ooregman.cfg")));
    }

    [Fact]
    public void PackagesWithoutManifestOrDependencyOrWithBadLicenceVersionAreRefused()
    {
        Assert.Null(PEHelper.ParseZipFile(Zip("plain", null)));
        OOPCKG package = PEHelper.ParseZipFile(DiskImageZip())!;
        // The Base zip is absent here, so the dependency fails.
        Assert.False(PEHelper.CheckDependencies(package));

        // A key of only a space counts as no key.
        var keyless = new License("DiskImage", "20", "", "", "", " ");
        Assert.False(PEHelper.CheckLicense(package, ref keyless));
        var badVersion = new License("DiskImage", "x", "", "", "", "KEY");
        // A version that is not a number throws instead of giving false.
        Assert.Throws<FormatException>(() => PEHelper.CheckLicense(package, ref badVersion));
    }

    [Fact]
    public void ConfigVarsFillTheProfileAndABuildKeepsTheLoadedPackages()
    {
        // This package must survive both builds, as the last assertion checks.
        PEHelper.OOPCKGS.Add(new OOPCKG { Name = "DiskImage" });
        // %BUILDPE_TEST% in Args becomes "env", while $(NOPE), which names no variable, stays as
        // written.
        Environment.SetEnvironmentVariable("BUILDPE_TEST", "env");
        var profile = new XmlDocument();
        profile.LoadXml("""
            <Profile>
              <Vars><Var Name="TOOLS">$(PATH_APP)/tools</Var></Vars>
              <Steps>
                <Step Name="CLEANUP_BUILD" />
                <Step Name="MOUNT_WINPE_WIM" Run="$(TOOLS)/dism" Args="/ImageFile:$(WIM_FILE) %BUILDPE_TEST% $(NOPE)" ExpectedReturn="-1" />
                <Step Name="COPY_FILE" Copy="$(ISO_FILE)" To="$(PATH_MEDIA)/x.iso" />
              </Steps>
              <Functions><Step Name="DISCARD_WINPE_WIM" Run="dism" /></Functions>
            </Profile>
            """);

        // The test builds twice to show that a repeat does not duplicate the steps and does not
        // drop the packages.
        for (int build = 0; build < 2; build++)
        {
            PEHelper.FillConfigVars("/app", "test.iso");
            PEHelper.FillAll(profile);
        }

        string work = PEHelper.Vars[Constants.PATH_PE_SOURCE];
        Assert.Equal(["CLEANUP_BUILD", "MOUNT_WINPE_WIM", "COPY_FILE"], PEHelper.Steps.Select(s => s.Name));
        BuildStep mount = PEHelper.Steps[1];
        // $(TOOLS) is defined as $(PATH_APP)/tools, so with "/app" it resolves to
        // "/app/tools/dism".
        Assert.Equal("/app/tools/dism", mount.Command);
        // WIM_FILE is expected under the work folder as media/sources/boot.wim.
        Assert.Equal($"/ImageFile:{Path.Combine(work, "media", "sources", "boot.wim")} env $(NOPE)", mount.Arguments);
        Assert.Equal(-1, mount.ExpectedReturn);
        // ISO_FILE is the "test.iso" passed to FillConfigVars. PATH_MEDIA is work/media, joined
        // here with "/x.iso" as written.
        Assert.Equal(("test.iso", Path.Combine(work, "media") + "/x.iso"), (PEHelper.Steps[2].Source, PEHelper.Steps[2].Target));
        // A step without ExpectedReturn, such as the one under Functions, gets 0.
        Assert.Equal(0, PEHelper.Fcts[Constants.DISCARD_WINPE_WIM].ExpectedReturn);
        Assert.Equal("DiskImage", Assert.Single(PEHelper.OOPCKGS).Name);

        profile.LoadXml("<Profile><Steps><Step Name=\"UNKNOWN\" /></Steps></Profile>");
        // A step name the builder does not know makes FillAll throw InvalidDataException.
        Assert.Throws<InvalidDataException>(() => PEHelper.FillAll(profile));
    }

    [Fact]
    public void AToolStepReportsItsProgressAndReturnCode()
    {
        // The step runs sh, which prints one progress line and exits with 3.
        var step = new BuildStep { Name = "T", Command = "sh", Arguments = "-c \"echo '[==   42.5% ]'; exit 3\"" };
        var percents = new List<int>();
        step.BuildStepStatusChangedEvent += (s, e) => percents.Add(e.ProgressPercentage);
        Assert.Equal(3, step.RunStep());
        // The 42.5% in the output is reported once, as 42.
        Assert.Equal([42], percents);
    }
}
