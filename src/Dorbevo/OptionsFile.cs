namespace Dorbevo
{
    /// <summary>
    /// The options as a file: saved with the settings, exported to and imported from an options
    /// file of the user's choice, and reset to their defaults.
    /// </summary>
    internal static class OptionsFile
    {
        public static void Save()
        {
            DorbevoSettings.Save();
        }

        public static void Save(string path)
        {
            DorbevoSettings.Export(path);
        }

        /// <summary>
        /// Saves the current options to the backup file first, then resets them.
        /// </summary>
        public static void SaveAndResetToDefault(string backupPath)
        {
            Save(backupPath);
            DorbevoSettings.Clear();
        }

        public static void Import(string path, ref bool isInvalidFormat)
        {
            isInvalidFormat = !DorbevoSettings.Import(path);
        }
    }
}
