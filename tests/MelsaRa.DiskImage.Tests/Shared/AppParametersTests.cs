/*
 * Feeds argument arrays to AppParameters.ParseParameters and checks the flags and values it sets.
 * It also checks the return value, which is false once any argument is rejected. Every test builds
 * its own AppParameters, so nothing is shared between cases.
 */
using MelsaRa.DiskImage.Shared.Configuration;

namespace MelsaRa.DiskImage.Tests.Shared;

/// <summary>W14/W5: the command line as the main and tray app parse it.</summary>
public class AppParametersTests
{
    /// <summary>
    /// /removetasks in lower case expects switch names to match regardless of case. Each flag is
    /// read back by its property name through reflection.
    /// </summary>
    [Theory]
    [InlineData("/BACKGROUND", nameof(AppParameters.RunApplicationInBackground))]
    [InlineData("/removetasks", nameof(AppParameters.RemoveAllTasks))]
    [InlineData("/PREPAREUNINSTALL", nameof(AppParameters.PrepareUninstall))]
    [InlineData("/PREPAREUPDATE", nameof(AppParameters.PrepareUpdate))]
    [InlineData("/CLEANUP", nameof(AppParameters.Cleanup))]
    public void EachSwitchSetsItsFlag(string argument, string flag)
    {
        var parameters = new AppParameters();

        Assert.True(parameters.ParseParameters([argument]));
        Assert.True((bool)typeof(AppParameters).GetProperty(flag)!.GetValue(parameters)!);
    }

    [Fact]
    public void ScheduledTaskCommandLineIsReadBack()
    {
        var id = Guid.NewGuid();
        var parameters = new AppParameters();

        // CreateParam builds the scheduled-task command line. Splitting on spaces works because a
        // Guid never holds one. The result must set both background flags and the backup id.
        Assert.True(parameters.ParseParameters(AppParameters.CreateParam(id).Split(' ')));
        Assert.True(parameters.RunApplicationInBackground);
        Assert.True(parameters.RunBackupInBackground);
        Assert.Equal(id, parameters.BackupID);
    }

    [Fact]
    public void LanguageAndFileAreTaken()
    {
        var parameters = new AppParameters();

        Assert.True(parameters.ParseParameters(["/LANG:de", "/FILE:backup.omg"]));
        Assert.Equal("de", parameters.LangCode);
        Assert.Equal("backup.omg", parameters.Filename);
        Assert.True(parameters.IsFileOpen);
    }

    /// <summary>
    /// Each bad argument is followed by /CLEANUP. Parsing returns false but still goes on, so
    /// Cleanup is set, while a rejected /BACKUP leaves RunBackupInBackground false.
    /// </summary>
    [Theory]
    [InlineData("/BACKUP:not-a-guid")]
    [InlineData("/BACKUP:")]
    [InlineData("/LANG:")]
    [InlineData("/NOSUCHSWITCH")]
    public void WrongArgumentMakesTheCommandLineInvalidButLaterSwitchesStillCount(string argument)
    {
        var parameters = new AppParameters();

        Assert.False(parameters.ParseParameters([argument, "/CLEANUP"]));
        Assert.True(parameters.Cleanup);
        Assert.False(parameters.RunBackupInBackground);
    }

    [Fact]
    public void ExistingFileGivenBareIsOpened()
    {
        // GetTempFileName creates the file, so the bare path names an existing file and becomes
        // Filename. The finally block removes it even if an assertion fails.
        var file = Path.GetTempFileName();
        try
        {
            var parameters = new AppParameters();

            Assert.True(parameters.ParseParameters([file]));
            Assert.Equal(file, parameters.Filename);
        }
        finally
        {
            File.Delete(file);
        }
    }
}
