/*
 * Parses the command line of the disk imaging application into typed flags and values, and builds
 * argument strings that parse back into the same state. ParseParameters first lets BaseParameters
 * handle the shared arguments, then sends each argument through an ordered chain of prefix checks.
 * Each problem is logged and sets IsValid to false without stopping the loop, so later arguments
 * are still examined. CreateParam and CreateStartArgument produce argument strings for a later
 * start of the program, and ToString renders the parsed state in the same switch syntax.
 */
using System;
using System.IO;

using BaseParameters = MelsaRa.Shared.Lib.Base.Support.BaseParameters;

using Log = MelsaRa.Shared.Lib.Base.Logging.Internals;
using MelsaRa.DiskImage.Shared.Logic.Network;

namespace MelsaRa.DiskImage.Shared.Configuration
{
    /// <summary>
    /// Adds product switches on top of the shared BaseParameters. IsValid and LangCode are
    /// inherited from that base and are written by both parsers.
    /// </summary>
    public class AppParameters : MelsaRa.Shared.Lib.Base.Support.BaseParameters
    {
        /// <summary>
        /// Matched case-insensitively at the start of the trimmed argument; the rest of the
        /// argument is taken as the file name, so "/FILE:C:\a.omg" yields "C:\a.omg".
        /// </summary>
        public const string PARAMETER_OPENFILE = "/FILE:";

        public const string PARAMETER_BACKGROUND = "/BACKGROUND";

        /// <summary>
        /// The colon is part of the prefix, so the prefix is 8 characters long and everything after
        /// it must parse as a GUID.
        /// </summary>
        private const string PARAMETER_BACKUP = "/BACKUP:";

        private const string PARAMETER_REMOVETASKS = "/REMOVETASKS";

        private const string PARAMETER_PREPAREUNINSTALL = "/PREPAREUNINSTALL";

        private const string PARAMETER_PREPAREUPDATE = "/PREPAREUPDATE";

        private const string PARAMETER_CLEANUP = "/CLEANUP";

        private const string PARAMETER_EXPORTLANGUAGEFILE = "/EXPORTLANG";

        /// <summary>
        /// ParseParameters never assigns OpenAction, so it stays at None, the first member with
        /// value 0, unless other code sets it.
        /// </summary>
        public enum FileOpenAction
        {
            None,
            Manage,
            Mount,
            Restore,
            OpenBackupOptions,
            OpenFindSehuerDevicesDialog,
            CreateVirtualDrive,
            ShowOpenDialog
        };

        public bool RunApplicationInBackground { get; set; } // scheduler started this executeable

        public bool RunBackupInBackground { get; set; } // scheduler started a backup, running in background

        /// <summary>
        /// Stays Guid.Empty until a /BACKUP: argument parses, and it is assigned only on the same
        /// path that sets RunBackupInBackground.
        /// </summary>
        public Guid BackupID { get; set; } = Guid.Empty; // the BackupID

        public bool RemoveAllTasks { get; set; } // remove all scheduled tasks

        public bool PrepareUninstall { get; set; } // Task to prepare uninstallation of the product

        public bool PrepareUpdate { get; set; } // Task to prepare update of the product

        public bool Cleanup { get; set; } // Task to perform cleanup of updated product

        public string Filename { get; set; } = string.Empty;
        /// <summary>
        /// Set only by the /FILE: form; a bare path that exists fills Filename but leaves this
        /// false.
        /// </summary>
        public bool IsFileOpen { get; set; }
        public FileOpenAction OpenAction { get; set; }

        /// <summary>
        /// Builds a summary from the parsed flags, for example "Success: True: /BACKGROUND
        /// /BACKUP:" followed by the GUID. The backup part comes last and has no trailing space;
        /// Filename and the open action are not included.
        /// </summary>
        public override string ToString()
        {
            string sResult = $"Success: {IsValid}: ";
            if (!String.IsNullOrEmpty(LangCode))
            {
                sResult += $"/LANG:{LangCode} ";
            }
            if (RunApplicationInBackground)
            {
                sResult += $"{PARAMETER_BACKGROUND} ";
            }
            if (RemoveAllTasks)
            {
                sResult += $"{PARAMETER_REMOVETASKS} ";
            }
            if (PrepareUninstall)
            {
                sResult += $"{PARAMETER_PREPAREUNINSTALL} ";
            }
            if (PrepareUpdate)
            {
                sResult += $"{PARAMETER_PREPAREUPDATE} ";
            }
            if (Cleanup)
            {
                sResult += $"{PARAMETER_CLEANUP} ";
            }
            if (RunBackupInBackground)
            {
                sResult += $"{PARAMETER_BACKUP}{BackupID}";
            }

            return sResult;
        }

        /// <summary>
        /// The result is "/BACKGROUND /BACKUP:" plus the GUID in its default 36-character
        /// hyphenated form. If the two parts arrive as separate arguments, ParseParameters sets
        /// RunApplicationInBackground, RunBackupInBackground and BackupID from them.
        /// </summary>
        public static string CreateParam(Guid backupID)
        {
            return PARAMETER_BACKGROUND + " " + CreateBackupParam(backupID);
        }

        private static string CreateBackupParam(Guid backupID)
        {
            return PARAMETER_BACKUP + backupID.ToString();
        }

        /// <summary>
        /// Returns false at once if the base parse fails. Otherwise every argument is checked and
        /// the final IsValid is returned, so a single bad argument fails the whole call. Unexpected
        /// exceptions are caught below and also give false.
        /// </summary>
        public bool ParseParameters(string[] args)
        {
            try
            {
                IsValid = base.ParseParameters(args);
                if (!IsValid)
                {
                    return false;
                }

                // A null or empty array skips the loop, so the result is whatever the base parse
                // decided.
                if (args != null && args.Length >= 1)
                {
                    Log.Log?.Info("Parse parameters");

                    foreach (string arg in args)
                    {
                        // The trimmed copy is used for the prefix checks and the extracted values,
                        // while the plain flag checks pass the raw arg to GetArgument.
                        string sArg = arg.Trim();

                        // The else-if chain gives the first matching test the argument, and only
                        // an argument that matches no test reaches the file-name fallback at the
                        // end.
                        if (BaseParameters.GetArgument(arg, PARAMETER_BACKGROUND))
                        {
                            RunApplicationInBackground = true;
                        }
                        else if (BaseParameters.GetArgument(arg, PARAMETER_REMOVETASKS))
                        {
                            RemoveAllTasks = true;
                        }
                        else if (BaseParameters.GetArgument(arg, PARAMETER_PREPAREUNINSTALL))
                        {
                            PrepareUninstall = true;
                        }
                        else if (BaseParameters.GetArgument(arg, PARAMETER_PREPAREUPDATE))
                        {
                            PrepareUpdate = true;
                        }
                        else if (BaseParameters.GetArgument(arg, PARAMETER_CLEANUP))
                        {
                            Cleanup = true;
                        }
                        else if (sArg.IndexOf(PARAMETER_BACKUP, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            try
                            {
                                // A bare "/BACKUP:" is 8 characters, not more than the prefix
                                // length, so it is rejected. The continue moves on to the next
                                // argument instead of ending the parse.
                                if (sArg.Length <= PARAMETER_BACKUP.Length)
                                {
                                    Log.Log?.Error($"Backup parameter missing GUID value: {sArg}");
                                    IsValid = false;
                                    continue;
                                }

                                string guidValue = sArg.Substring(PARAMETER_BACKUP.Length);
                                if (string.IsNullOrWhiteSpace(guidValue))
                                {
                                    Log.Log?.Error($"Backup parameter GUID is empty: {sArg}");
                                    IsValid = false;
                                    continue;
                                }

                                // BackupID is assigned before the flag is set, so a parse
                                // exception leaves both BackupID and RunBackupInBackground
                                // unchanged.
                                BackupID = Guid.Parse(guidValue);
                                RunBackupInBackground = true;
                            }
                            catch (Exception ex) when (ex is FormatException || ex is OverflowException ||
                                                       ex is ArgumentNullException || ex is ArgumentOutOfRangeException)
                            {
                                // The exception filter lets any other exception type reach the
                                // outer catch, which ends the whole parse with false.
                                Log.Log?.Error($"Invalid GUID format in parameter: {sArg}", ex);
                                IsValid = false;
                            }
                        }
                        else if (sArg.IndexOf("/LANG:", StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            // "/LANG:" alone is 6 characters, not more than the prefix length, so
                            // no code is taken; "/LANG:de" yields LangCode "de".
                            if (sArg.Length <= "/LANG:".Length)
                            {
                                Log.Log?.Error($"Language parameter missing value: {sArg}");
                                IsValid = false;
                            }
                            else
                            {
                                LangCode = sArg.Substring("/LANG:".Length);
                                if (string.IsNullOrWhiteSpace(LangCode))
                                {
                                    Log.Log?.Error($"Invalid language code parameter: {sArg}");
                                    IsValid = false;
                                }
                            }
                        }
                        else if (sArg.IndexOf(PARAMETER_OPENFILE, StringComparison.InvariantCultureIgnoreCase) == 0)
                        {
                            if (sArg.Length <= PARAMETER_OPENFILE.Length)
                            {
                                Log.Log?.Error($"File parameter missing filename: {sArg}");
                                IsValid = false;
                            }
                            else
                            {
                                // Filename and IsFileOpen are set before the blank check, so they
                                // stay set even when that check marks the parse invalid.
                                Filename = sArg.Substring(PARAMETER_OPENFILE.Length);
                                IsFileOpen = true;
                                if (string.IsNullOrWhiteSpace(Filename))
                                {
                                    Log.Log?.Error($"Invalid filename parameter: {sArg}");
                                    IsValid = false;
                                }
                            }
                        }
                        else // any other parameter is treated as a filename
                        {
                            // A bare argument counts only if NetworkAwareFile.Exists accepts it as
                            // an existing file. Such an argument sets Filename but not IsFileOpen,
                            // and any other text is logged as unknown and fails the parse.
                            try
                            {
                                if (NetworkAwareFile.Exists(sArg))
                                {
                                    Filename = sArg;
                                }
                                else
                                {
                                    Log.Log?.Warning("Unknown parameter: " + sArg);
                                    IsValid = false;
                                }
                            }
                            catch (Exception ex) when (ex is ArgumentException || ex is PathTooLongException ||
                                                       ex is NotSupportedException)
                            {
                                Log.Log?.Error($"Invalid file path in parameter: {sArg}", ex);
                                IsValid = false;
                            }
                        }
                    }
                }

                return IsValid;
            }
            catch (Exception ex)
            {
                // This catches anything the inner filters let through, as well as failures of the
                // base parse, and turns them into a false result.
                Log.Log?.Error("AppParameters.ParseParameters: Unexpected error parsing parameters", ex);
                IsValid = false;
                return false;
            }
        }

        /// <summary>
        /// Starts from an empty string and adds only /BACKGROUND through the base helper. Parsing
        /// the result sets RunApplicationInBackground alone, unlike CreateParam, which also carries
        /// a backup ID.
        /// </summary>
        public static string CreateStartArgument()
        {
            return AddParameter(string.Empty, AppParameters.PARAMETER_BACKGROUND);
        }

        private static string AddParameter(string strValueTotal, string strValueParameter)
        {
            return BaseParameters.AddParameter(strValueTotal, strValueParameter);
        }
    }
}
