/*
 * Turns disk image files into a flat list of DiskImageDrive entries, one per volume whose file
 * system opens. GetAllDrives calls LoadOneImage for each path and concatenates the lists.
 * LoadOneImage starts the image engine, fills in a missing password, opens the image and reads its
 * exclusion list once. It then walks every drive and every volume and builds an entry for each.
 * Failures are logged or swallowed and appear only as fewer entries.
 */
using MelsaRa.DiskImage.EAL.Lib;
using MelsaRa.DiskStat.FileSystem.Security;
using MelsaRa.Shared.Lib.Base.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;

namespace MelsaRa.DiskStat.FileSystem
{
    public class DiskImageDrives
    {
        public static List<DiskImageDrive> GetAllDrives(List<string> analysisFilePaths, SecureString? password = null)
        {                           
            List<DiskImageDrive> allDriveList = new List<DiskImageDrive>();

            try
            {
                Internals.Log?.Debug($"GetAllDrives"); 

                foreach (var diskImageFileItem in analysisFilePaths)
                {
                    try
                    {
                        // A failing image is dropped by the catch below, and the loop goes on with
                        // the next path. The same password, possibly null, goes to every file.
                        var drivelist = LoadOneImage( diskImageFileItem, password);

                        if (drivelist != null && drivelist.Count > 0)
                        {
                            foreach (var drive in drivelist)
                            {
                                allDriveList.Add(drive);
                            }
                        }
                    }
                    catch { }
                }
            }
            catch(Exception ex)
            {
                Internals.Log?.Error($"GetAllDrives", ex);
            }

            return allDriveList;
        }
         
        /// <summary>
        /// Returns an empty list for a missing file or a null ImageInformation. An exception midway
        /// returns the volumes already added, because the catch falls through to the return.
        /// </summary>
        public static List<DiskImageDrive> LoadOneImage(string fullPath, SecureString? password = null)
        {
            Internals.Log?.Debug($"Image file: {fullPath}");            
              
            List<DiskImageDrive> imageDriveList = new List<DiskImageDrive>();

            List<string>? exclusions = null!;

            try
            {
                if (!System.IO.File.Exists(fullPath))
                {
                    Internals.Log?.Error($"LoadOneImage", new Exception($"File not found: {fullPath}"));
                    return imageDriveList;
                }

                // Start initializes the engine on a separate thread and blocks until it finishes.
                // A failure is rethrown here and lands in the outer catch.
                DiskImageEngine.Start();

                // A file opened without a password uses the one stored for it when it was opened.
                password ??= DiskImagePasswordManager.Instance.GetPassword(fullPath);

                ImageInformation? imageInformation = ImageInformation.Create(fullPath);

                if (imageInformation == null)
                {
                    Internals.Log?.Error($"LoadOneImage", new Exception($"ImageInformation.Create failed: {fullPath}"));
                    return imageDriveList;
                }

                var parentList = imageInformation.GetParentList();

                // Reading the exclusions may fail on its own: the entries then get a null
                // ExclusionList, and the rest of the image is still read. The one list is shared
                // by every entry of this image.
                try
                {
                    exclusions = imageInformation.GetExcludedEntries().ToList();
                }
                catch
                {

                    exclusions = null;
                }
                
                foreach (var imageSetName in parentList)
                { }

                var driveList = imageInformation.GetDriveList();
                // The loop bound comes from GetDiskCount on the image, not from driveList.
                ulong driveCount = imageInformation.GetDiskCount();

                for (uint i = 0; i < driveCount; i++)
                {
                    var drive = driveList.Get(i);
                    string model = drive.GetModel();

                    ImageDriveVolumeList imageDriveVolumeList = new ImageDriveVolumeList(drive);
                    uint volumeCount = imageDriveVolumeList.GetCount();

                    for (uint j = 0; j < volumeCount; j++)
                    {
                        var volume = imageDriveVolumeList.Get(j);

                        int volumeId = (int)volume.GetID();                      
                        string volumeLabel = volume.GetLabel();
                        string volumeName = volume.GetName();

                        // The volume ID, cast to int, and the password are passed to the image. A
                        // null file system skips the volume with no entry and no log.
                        DiskImageFileSystem? filesystem = imageInformation.GetVolumeFileSystem(volumeId, password);
                        if (filesystem == null)
                        {
                            // Skip volumes that are not supported by DiskBrowserItem due to password issues                     
                            continue;
                        }
                        
                        // Name prefers the volume name and falls back to the label: an empty name
                        // with label "Data" gives Name "Data". Every entry is marked as a ready
                        // fixed drive.
                        var image = new DiskImageDrive()
                        {
                            MachineName = imageInformation.GetCreationComputer(),
                            Name = !string.IsNullOrEmpty(volumeName) ? volumeName : volumeLabel,
                            VolumeLabel = volumeLabel,
                            TotalSize = (long)volume.GetSize(),
                            DriveType = DriveType.Fixed,
                            IsReady = true,
                            AvailableFreeSpace = (long)volume.GetFreeSpace(),
                            ImageFilePath = fullPath,
                            VolumeFilesystem = filesystem!,
                            FileSystem = volume.GetFilesystem(),
                            ExclusionList = exclusions
                        };

                        // The creation date is read and parsed for each volume, with the current
                        // culture. If it does not parse, DateCreated stays null.
                        string creationDate = imageInformation.GetCreationDate();

                        if(DateTime.TryParse(creationDate, out DateTime parseResult))
                        {
                            image.DateCreated = parseResult;                            
                        }
                         
                        imageDriveList.Add(image);
                    }
                }
            }
            catch (Exception ex)
            {
                Internals.Log?.Error($"LoadOneImage", ex);
            }


            return imageDriveList;
        }
    }    
}
