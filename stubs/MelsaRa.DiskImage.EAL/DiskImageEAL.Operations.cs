// Stand-in for the imaging engine: create, validate, restore, clone and convert (files copied into and out of zip archives).
using System.Security;

namespace MelsaRa.DiskImage.EAL.Lib;

public partial class DiskImageEAL
{
    public int CreateImage(DriveList drives, VolumeList volumes, RegionList regions, string file, CompressionTypes compression,
        ImageTypes type, ImageFormat format, EncryptionTypes? encryption, string? comments, SecureString? password) => NotYet();

    public int CreateIncrementalImage(string baseFile, string file, CompressionTypes compression, EncryptionTypes? encryption,
        string? comments, SecureString? password) => NotYet();

    public int CreateBackup(BackupSet backupSet, string file, string? comments, CompressionTypes compression,
        EncryptionTypes? encryption, SecureString? password, bool fortressMode) => NotYet();

    public int CreateIncrementalBackup(string baseFile, string file, string? comments, CompressionTypes compression,
        EncryptionTypes? encryption, SecureString? password, bool fortressMode) => NotYet();

    public int ValidateImage(string file, SecureString? password) => NotYet();

    public int ValidateBackup(string file, SecureString? password) => NotYet();

    public int CloneDrive(ImageTypes type, TargetSourceLinkageList linkage) => NotYet();

    public int RestoreImage(TargetSourceLinkageList linkage, string imageFile, SecureString? password) => NotYet();

    public int RestoreBackup(string backupFile, string targetDirectory, SecureString? password) => NotYet();

    public int ConvertToVHDX(string sourceFile, string password, string targetFile, string targetPassword) => NotYet();

    private int NotYet()
    {
        Begin();
        lastEngineError = EngineErrors.Internal;
        return (int)EngineErrors.Internal;
    }
}
