/*
 * Parses and builds the program's command-line switches /FILE:, /BACKGROUND, /BACKUP:<guid> and
 * /LANG:, each matched as a case-insensitive prefix. AppStart holds the prefix test and a helper
 * that joins switches into one argument string. AppStartUI.ParseParameters fills the shared Param
 * object and the Success flag from incoming arguments. CreateParam, CreateStartArgument and
 * Parameters.ToString produce argument text in the same switch syntax for another start of the
 * program.
 */
using System.IO;
using System;
using MelsaRa.Shared.Lib.Base.Logging;

namespace MelsaRa.DiskImage.Shared.Configuration;

public class AppStart
{
    /// <summary>
    /// Tests whether argument begins with key, ignoring case. On a match, value receives the rest
    /// of argument in its original case, e.g. argument "/lang:en" with key "/LANG:" gives true and
    /// value "en". When false is returned, value is left untouched.
    /// </summary>
    protected static bool GetArgument(string argument, string key, ref string value)
    {
        if (key == null) throw new ArgumentNullException(nameof(key));
        if (argument == null) throw new ArgumentNullException(nameof(argument));
        // Guards the Substring below, which would throw if the argument were shorter than the key.
        if (argument.Length < key.Length) return false;

        key = key.ToUpperInvariant();
        if (argument.ToUpperInvariant().Substring(0, key.Length) == key.ToUpperInvariant())
        {
            value = argument.Substring(key.Length);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Same case-insensitive prefix test without extracting a value, so both "/background" and
    /// "/BACKGROUNDX" match "/BACKGROUND".
    /// </summary>
    protected static bool GetArgument(string argument, string key)
    {
        if (key == null) throw new ArgumentNullException(nameof(key));
        if (argument == null) throw new ArgumentNullException(nameof(argument));
        if (argument.Length < key.Length) return false;
        key = key.ToUpperInvariant();

        if (argument.ToUpperInvariant().Substring(0, key.Length) == key.ToUpperInvariant())
            return true;
        return false;
    }

    protected static string AddParameter(string args, string key)
    {
        return AddParameter(args, key, "");
    }

    /// <summary>
    /// Encodes the flag as "1" or "0" written directly after the key.
    /// </summary>
    protected static string AddParameter(string args, string key, bool value)
    {
        return AddParameter(args, key, value ? "1" : "0");
    }

    /// <summary>
    /// Appends key and value as one token wrapped in double quotes, with a space before it only
    /// when args already has text; a null or empty key returns args unchanged. E.g. an empty args
    /// with key /LANG: and value en yields "/LANG:en" including the quotes.
    /// </summary>
    protected static string AddParameter(string args, string key, string value)
    {
        if (!string.IsNullOrEmpty(key))
        {
            if (!string.IsNullOrEmpty(args))
                args += " ";
            args += "\"" + key + value + "\"";
        }

        return args;
    }
}

public class AppStartUI : AppStart
{
    public class Parameters
    {
        public enum FileOpenAction
        {
            None,
            Manage,
            Mount,
            Restore,
        }

        public bool RunApplicationInBackground { get; set; }

        public bool RunBackupInBackground { get; set; }

        /// <summary>
        /// Stays Guid.Empty unless a /BACKUP: switch was parsed.
        /// </summary>
        public Guid BackupID { get; set; } = Guid.Empty;

        public string LangCode { get; set; } = string.Empty;

        public string Filename { get; set; } = string.Empty;

        /// <summary>
        /// Set only by an explicit /FILE: switch; a bare existing path fills Filename but leaves
        /// this false.
        /// </summary>
        public bool IsFileOpen { get; set; }

        public FileOpenAction OpenAction { get; set; }

        /// <summary>
        /// Rebuilds unquoted switch text from the language, background and backup settings, e.g.
        /// "/LANG:en /BACKGROUND /BACKUP:&lt;guid&gt;"; Filename, IsFileOpen and OpenAction are not
        /// written out.
        /// </summary>
        public override string ToString()
        {
            string retValue = string.Empty;

            if (!string.IsNullOrEmpty(LangCode))
                retValue += $"{PARAMETER_LANGUAGE}{LangCode} ";

            if (RunApplicationInBackground)
                retValue += $"{PARAMETER_BACKGROUND} ";

            if (RunBackupInBackground)
                retValue += $"{PARAMETER_BACKUP}{BackupID}";

            return retValue;
        }
    }

    public const string PARAMTER_OPENFILE = "/FILE:";
    private const string PARAMETER_BACKGROUND = "/BACKGROUND";
    private const string PARAMETER_BACKUP = "/BACKUP:";
    private const string PARAMETER_LANGUAGE = "/LANG:";
    private const string PARAMETER_EXPORTLANGUAGEFILE = "/EXPORTLANG";

    public Parameters Param { get; set; } = new Parameters();

    /// <summary>
    /// Produces "/BACKGROUND /BACKUP:&lt;guid&gt;", which ParseParameters reads back as both
    /// background flags set and BackupID restored.
    /// </summary>
    public static string CreateParam(Guid backupID)
    {
        return $"{PARAMETER_BACKGROUND} {CreateBackupParam(backupID)}";
    }

    private static string CreateBackupParam(Guid backupID)
    {
        return $"{PARAMETER_BACKUP}{backupID}";
    }

    public static string RunInBackground => PARAMETER_BACKGROUND;

    public bool Success { get; set; }

    /// <summary>
    /// Applies each argument to Param by its prefix; Param is not reset, so values from an earlier
    /// call remain. Null or empty args returns true with nothing changed. An unknown argument
    /// clears Success, but later arguments are still processed.
    /// </summary>
    public bool ParseParameters(string[] args)
    {
        try
        {
            Success = true;

            if (args != null && args.Length >= 1)
            {
                Internals.Log?.Info($"Parse parameters");

                foreach (string arg in args)
                {
                    string curArg = arg.Trim();


                    if (GetArgument(arg, PARAMETER_BACKGROUND))
                    {
                        Param.RunApplicationInBackground = true;
                    }
                    else if (curArg.IndexOf(PARAMETER_BACKUP, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        // Guid.Parse throws on a malformed value; the catch below turns that into
                        // false and skips the remaining arguments.
                        string value = curArg.Substring(PARAMETER_BACKUP.Length);
                        Param.BackupID = Guid.Parse(value);
                        Param.RunBackupInBackground = true;
                    }
                    else if (curArg.IndexOf(PARAMETER_LANGUAGE, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        Param.LangCode = curArg.Substring(PARAMETER_LANGUAGE.Length);
                        // A bare "/LANG:" with no code fails the parse but still stores the empty
                        // code.
                        if (string.IsNullOrEmpty(Param.LangCode))
                        {
                            Success = false;
                        }
                    }
                    else if (curArg.IndexOf(PARAMTER_OPENFILE, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        Param.Filename = curArg.Substring(PARAMTER_OPENFILE.Length);
                        // IsFileOpen is set even when the name is empty, in which case Success is
                        // cleared.
                        Param.IsFileOpen = true;
                        if (string.IsNullOrEmpty(Param.Filename))
                        {
                            Success = false;
                        }
                    }
                    else if (File.Exists(curArg))
                    {
                        // Checked after all switches, so an argument starting with a known switch
                        // is never taken as a path.
                        Param.Filename = curArg;
                    }
                    else
                    {
                        Success = false;
                    }
                }
            }

            return Success;
        }
        catch
        {
            // Also reached when an element of args is null, because Trim then throws.
            Success = false;
            return false;
        }
    }

    public static string CreateStartArgument()
    {
        // Returns only the background switch, wrapped in double quotes.
        return AddParameter(string.Empty, PARAMETER_BACKGROUND);
    }

    public override string ToString()
    {
        return $"Success: {Success}; Param: {Param}";
    }
}
