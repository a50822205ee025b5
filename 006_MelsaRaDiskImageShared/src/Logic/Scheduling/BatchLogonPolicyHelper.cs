/*
 * Grants the current Windows user the SeBatchLogonRight user right by passing the local security
 * policy through secedit.exe and back. TryEnableBatchLogonRight exports the policy to a cfg file
 * in a fresh temp folder, edits the privilege line as plain text, writes the file back and applies
 * only the user rights area. Each secedit step goes through RunSecedit, which reports success only
 * for exit code 0 within the timeout. When the SID is already listed it returns true without
 * applying anything. The temp folder is deleted in finally whenever its path was set, and every
 * failure comes back as false with a log entry instead of an exception.
 */
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using Logging = MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskImage.Shared.Logic.Scheduling
{
    /// <summary>
    /// Helper to ensure the current user has the Log on as batch job (SeBatchLogonRight) privilege,
    /// which is required by the Task Scheduler to run tasks when the user is not signed in.
    /// </summary>
    public static class BatchLogonPolicyHelper
    {
        /// <summary>
        /// Key of the line inside the [Privilege Rights] section of the exported cfg; lines are
        /// matched by prefix of their trimmed text, ignoring case.
        /// </summary>
        private const string PrivilegeName = "SeBatchLogonRight";
        private const string PrivilegeRightsSection = "[Privilege Rights]";
        /// <summary>
        /// Upper bound for each secedit run (30000 ms = 30 s); a run still going after that is
        /// killed and counted as a failure.
        /// </summary>
        private const int SeceditTimeoutMs = 30000;

        /// <summary>
        /// Attempts to add SeBatchLogonRight to the current user via secedit.exe.
        /// Returns true if the privilege was already present or was successfully added.
        /// Requires elevation (administrator).
        /// </summary>
        public static bool TryEnableBatchLogonRight()
        {
            // Declared outside the try so finally can see it; it stays null when the SID check
            // fails, so there is nothing to delete in that case.
            string tempDir = null;
            try
            {
                // User?.Value gives null when the identity has no user SID, which the check below
                // turns into a false result.
                string userSid = WindowsIdentity.GetCurrent().User?.Value;
                if (string.IsNullOrEmpty(userSid))
                {
                    Logging.Internals.Log?.Error($"{nameof(BatchLogonPolicyHelper)}: Unable to determine current user SID");
                    return false;
                }

                // The "N" format gives 32 hex digits without hyphens, so each call gets its own
                // folder and separate calls never share cfg or database files.
                tempDir = Path.Combine(Path.GetTempPath(), $"OODiskImage_Policy_{Guid.NewGuid():N}");
                Directory.CreateDirectory(tempDir);

                string cfgPath = Path.Combine(tempDir, "secpol.cfg");
                // This database file does not exist yet; secedit /configure uses it as its working
                // database, and it is removed along with the folder.
                string dbPath = Path.Combine(tempDir, "secedit.sdb");

                // Export current security policy
                Logging.Internals.Log?.Debug($"{nameof(BatchLogonPolicyHelper)}: Exporting current security policy");
                if (!RunSecedit($"/export /cfg \"{cfgPath}\""))
                {
                    Logging.Internals.Log?.Error($"{nameof(BatchLogonPolicyHelper)}: Failed to export security policy");
                    return false;
                }

                // A zero exit code alone is not relied on; the cfg must actually exist before it
                // is read.
                if (!File.Exists(cfgPath))
                {
                    Logging.Internals.Log?.Error($"{nameof(BatchLogonPolicyHelper)}: Exported config file not found");
                    return false;
                }

                string cfgContent = File.ReadAllText(cfgPath);
                // secedit cfg files list accounts by SID with a leading '*'; the bare SID is used
                // for the presence test and the starred form is what gets written.
                string userSidEntry = $"*{userSid}";

                // Taken only when a line has the privilege as its key (not e.g. SeDenyBatchLogonRight).
                if (cfgContent.Split('\n').Any(l => l.TrimStart().StartsWith(PrivilegeName, StringComparison.OrdinalIgnoreCase)))
                {
                    // Privilege already defined; check if user is already listed
                    string[] lines = cfgContent.Split('\n');
                    // Only the first matching key line is edited; the break stops the loop after
                    // it.
                    for (int i = 0; i < lines.Length; i++)
                    {
                        string trimmed = lines[i].TrimStart();
                        if (trimmed.StartsWith(PrivilegeName, StringComparison.OrdinalIgnoreCase))
                        {
                            // Example: "SeBatchLogonRight = *S-1-5-32-544" without the SID becomes
                            // "SeBatchLogonRight = *S-1-5-32-544,*S-1-5-21-1-2-3-1001";
                            // TrimEnd('\r') removes the carriage return left by the '\n' split, so
                            // the SID joins the value instead of following the line end.
                            if (trimmed.Contains(userSid))
                            {
                                Logging.Internals.Log?.Info($"{nameof(BatchLogonPolicyHelper)}: User already has {PrivilegeName}");
                                // Returns before the cfg is rewritten or /configure runs, so an
                                // already granted user causes no policy change; finally still
                                // removes the temp folder.
                                return true;
                            }

                            // Append user SID to existing entry
                            lines[i] = $"{lines[i].TrimEnd('\r')},{userSidEntry}";
                            break;
                        }
                    }

                    // Unedited lines still carry their trailing '\r', so joining with '\n' gives
                    // them back their CRLF endings.
                    cfgContent = string.Join("\n", lines);
                }
                else if (cfgContent.Contains(PrivilegeRightsSection))
                {
                    // [Privilege Rights] section exists but no SeBatchLogonRight entry
                    cfgContent = cfgContent.Replace(PrivilegeRightsSection, $"{PrivilegeRightsSection}\r\n{PrivilegeName} = {userSidEntry}");
                }
                else
                {
                    // No [Privilege Rights] section at all; append one
                    cfgContent = cfgContent + $"\r\n{PrivilegeRightsSection}\r\n{PrivilegeName} = {userSidEntry}\r\n";
                }

                File.WriteAllText(cfgPath, cfgContent);

                // Apply modified policy
                Logging.Internals.Log?.Debug($"{nameof(BatchLogonPolicyHelper)}: Applying modified security policy");
                // /areas USER_RIGHTS limits the apply step to user rights assignments, so other
                // sections of the exported policy are not configured again.
                if (!RunSecedit($"/configure /db \"{dbPath}\" /cfg \"{cfgPath}\" /areas USER_RIGHTS"))
                {
                    Logging.Internals.Log?.Error($"{nameof(BatchLogonPolicyHelper)}: Failed to apply modified security policy");
                    return false;
                }

                Logging.Internals.Log?.Info($"{nameof(BatchLogonPolicyHelper)}: Successfully enabled {PrivilegeName} for current user");
                return true;
            }
            catch (Exception ex)
            {
                Logging.Internals.Log?.Error($"{nameof(BatchLogonPolicyHelper)}: Unexpected error: {ex.Message}");
                Logging.Internals.Log?.Debug($"{nameof(BatchLogonPolicyHelper)}: Stack trace: {ex.StackTrace}");
                return false;
            }
            finally
            {
                // Runs after the returns in try and catch alike; the recursive delete removes both
                // the cfg and the sdb, and cleanup errors are only logged at Debug, so they never
                // change the result.
                if (tempDir != null)
                {
                    try { Directory.Delete(tempDir, true); }
                    catch (Exception cleanupEx)
                    {
                        Logging.Internals.Log?.Debug($"{nameof(BatchLogonPolicyHelper)}: Cleanup failed: {cleanupEx.Message}");
                    }
                }
            }
        }

        /// <summary>
        /// Runs secedit.exe hidden, with its output redirected, and returns true only when it
        /// started, exited within the timeout and returned 0; any exception, such as a failed
        /// start, yields false.
        /// </summary>
        private static bool RunSecedit(string arguments)
        {
            try
            {
                var psi = new ProcessStartInfo
                {
                    FileName = "secedit.exe",
                    Arguments = arguments,
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    CreateNoWindow = true
                };

                using (var process = Process.Start(psi))
                {
                    if (process == null)
                    {
                        Logging.Internals.Log?.Error($"{nameof(BatchLogonPolicyHelper)}: Failed to start secedit.exe");
                        return false;
                    }

                    // The return value of WaitForExit is not used; HasExited decides instead, and
                    // a process still running is killed on a best-effort basis.
                    process.WaitForExit(SeceditTimeoutMs);
                    if (!process.HasExited)
                    {
                        Logging.Internals.Log?.Error($"{nameof(BatchLogonPolicyHelper)}: secedit.exe timed out");
                        try { process.Kill(); } catch { /* best effort */ }
                        return false;
                    }

                    if (process.ExitCode != 0)
                    {
                        // Standard error is read only after the process has exited, and only on
                        // failure, so it can be added to the log.
                        string stderr = process.StandardError.ReadToEnd();
                        Logging.Internals.Log?.Error($"{nameof(BatchLogonPolicyHelper)}: secedit.exe exited with code {process.ExitCode}: {stderr}");
                        return false;
                    }

                    return true;
                }
            }
            catch (Exception ex)
            {
                Logging.Internals.Log?.Error($"{nameof(BatchLogonPolicyHelper)}: Exception running secedit.exe: {ex.Message}");
                return false;
            }
        }
    }
}
