// Stand-in for the maker's base library: settings kept as an XML file (XmlSerializer), written only when changed.
using System.IO;
using System.Xml.Serialization;

namespace MelsaRa.Shared.Lib.Base.Settings;

public abstract class CommonSettings : SettingsBase
{
    public enum SettingsTypeEnum
    {
        Global,
        User,
        BackupConfig,
    }

    private string? savedState;

    private readonly SettingsTypeEnum settingsType;

    protected CommonSettings(SettingsTypeEnum settingsType)
    {
        this.settingsType = settingsType;
    }

    /// <summary>Where the program keeps the files of each settings type; set by the program at start.</summary>
    public static Func<SettingsTypeEnum, string>? ConfigFilenameProvider { get; set; }

    public string GetConfigFilename() => ConfigFilenameProvider?.Invoke(settingsType)
        ?? throw new InvalidOperationException("No settings location is set");

    /// <summary>Reads a settings file; null when it is missing or can't be read.</summary>
    public static object? Load(Type type, string filename)
    {
        try
        {
            if (!File.Exists(filename))
            {
                return null;
            }
            using var stream = File.OpenRead(filename);
            return new XmlSerializer(type).Deserialize(stream);
        }
        catch (Exception exc) when (exc is IOException or UnauthorizedAccessException or InvalidOperationException)
        {
            Logging.Internals.Log?.Error($"Settings could not be read: {filename}", exc);
            return null;
        }
    }

    /// <summary>Remembers the current values; Save writes only what differs from them.</summary>
    public void SaveState() => savedState = Serialize();

    /// <summary>Writes the file when the values changed since the last load or save, or always with <paramref name="force"/>.</summary>
    public bool Save(bool force = false)
    {
        string state = Serialize();
        if (!force && state == savedState)
        {
            return true;
        }
        string filename = GetConfigFilename();
        try
        {
            string? folder = Path.GetDirectoryName(filename);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(filename, state);
            savedState = state;
            return true;
        }
        catch (Exception exc) when (exc is IOException or UnauthorizedAccessException)
        {
            Logging.Internals.Log?.Error($"Settings could not be written: {filename}", exc);
            return false;
        }
    }

    private string Serialize() => SettingsEx.ToXml(this);
}
