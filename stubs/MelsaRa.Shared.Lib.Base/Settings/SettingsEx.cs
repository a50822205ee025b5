// Stand-in for the maker's base library: copying and comparing settings through their XML form.
using System.IO;
using System.Xml.Serialization;

namespace MelsaRa.Shared.Lib.Base.Settings;

public static class SettingsEx
{
    /// <summary>A deep copy, made by writing the object as XML and reading it back.</summary>
    public static T Clone<T>(T settings)
    {
        if (settings == null)
        {
            return settings;
        }
        var serializer = new XmlSerializer(settings.GetType());
        using var stream = new MemoryStream();
        serializer.Serialize(stream, settings);
        stream.Position = 0;
        return (T)serializer.Deserialize(stream)!;
    }

    /// <summary>True when both give the same XML, i.e. every saved value is equal.</summary>
    public static bool IsIdentical<T>(this T settings, T other)
    {
        if (settings == null || other == null)
        {
            return settings == null && other == null;
        }
        return ToXml(settings) == ToXml(other);
    }

    /// <summary>The object as UTF-8 XML text, as the settings files hold it.</summary>
    internal static string ToXml(object settings)
    {
        using var stream = new MemoryStream();
        new XmlSerializer(settings.GetType()).Serialize(stream, settings);
        return System.Text.Encoding.UTF8.GetString(stream.ToArray());
    }
}
