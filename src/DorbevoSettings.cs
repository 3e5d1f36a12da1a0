using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;

/// <summary>
/// The program's one settings store: named values kept in settings.xml in the user's
/// application-data folder. Each Set writes the file, so a value survives a restart.
/// </summary>
internal static class DorbevoSettings
{
    private static readonly object _lock = new object();
    private static Dictionary<string, string> _values;

    public static string SettingsFilePath
    {
        get
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "JavaToPythonConverter", "settings.xml");
        }
    }

    private static Dictionary<string, string> Values
    {
        get
        {
            if (_values == null)
                Load();
            return _values;
        }
    }

    /// <summary>
    /// Reads the settings file again; a missing or unreadable file gives an empty store, so every
    /// setting reads its default.
    /// </summary>
    public static void Load()
    {
        lock (_lock)
        {
            if (!File.Exists(SettingsFilePath) || !TryRead(SettingsFilePath, out _values))
                _values = new Dictionary<string, string>(StringComparer.Ordinal);
        }
    }

    public static void Save()
    {
        Export(SettingsFilePath);
    }

    /// <summary>
    /// Writes every setting to a file of the settings file's format.
    /// </summary>
    public static void Export(string path)
    {
        lock (_lock)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            XElement root = new XElement("settings");
            foreach (KeyValuePair<string, string> pair in Values)
                root.Add(new XElement("setting", new XAttribute("key", pair.Key), pair.Value));
            new XDocument(root).Save(path);
        }
    }

    /// <summary>
    /// Replaces every setting with those of the file; false, with nothing changed, when the file
    /// is not a settings file.
    /// </summary>
    public static bool Import(string path)
    {
        if (!TryRead(path, out Dictionary<string, string> values))
            return false;
        lock (_lock) _values = values;
        Save();
        return true;
    }

    /// <summary>
    /// Removes every setting, so each reads its default again.
    /// </summary>
    public static void Clear()
    {
        lock (_lock) _values = new Dictionary<string, string>(StringComparer.Ordinal);
        Save();
    }

    private static bool TryRead(string path, out Dictionary<string, string> values)
    {
        values = new Dictionary<string, string>(StringComparer.Ordinal);
        try
        {
            XElement root = XDocument.Load(path).Root;
            if (root.Name != "settings")
                return false;
            foreach (XElement element in root.Elements("setting"))
            {
                if (element.Attribute("key") == null)
                    return false;
                values[(string)element.Attribute("key")] = element.Value;
            }
            return true;
        }
        catch (System.Xml.XmlException)
        {
            return false;
        }
    }

    public static string GetString(string key, string defaultValue)
    {
        lock (_lock)
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
    }

    public static void SetString(string key, string value)
    {
        lock (_lock) Values[key] = value ?? "";
        Save();
    }

    public static bool GetBoolean(string key, bool defaultValue)
    {
        return bool.TryParse(GetString(key, null), out bool value) ? value : defaultValue;
    }

    public static void SetBoolean(string key, bool value)
    {
        SetString(key, value.ToString());
    }

    public static int GetInteger(string key, int defaultValue)
    {
        return int.TryParse(GetString(key, null), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
    }

    public static void SetInteger(string key, int value)
    {
        SetString(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));
    }
}
