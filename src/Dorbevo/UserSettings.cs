/*
 * Maps named user settings onto string, integer and boolean keys of DorbevoSettings. Each property
 * reads its key with a default and writes the value back unchanged, so the values are held only in
 * that store. Settings exposes the remembered picker folders through one shared Default instance.
 * The static classes cover the folder browser, the history sort, the last save folder, fonts and
 * window sizes. WindowSizeService builds its keys from the window's type name, so each window
 * class gets its own size and state entries.
 */
using System;
using Avalonia.Controls;

namespace Java_to_Python_Studio.Properties
{
    /// <summary>
    /// The folders that the main window's pickers remember, kept in the settings store.
    /// </summary>
    internal sealed class Settings
    {
        /// <summary>
        /// This is one shared instance, and the properties hold no state of their own, so every
        /// read goes to the store.
        /// </summary>
        public static Settings Default { get; } = new Settings();

        /// <summary>
        /// This returns "" until a folder has been stored, and callers treat that as no remembered
        /// folder.
        /// </summary>
        public string LastUsedFolderExport
        {
            get { return DorbevoSettings.GetString("last_used_folder_export", ""); }
            set { DorbevoSettings.SetString("last_used_folder_export", value); }
        }

        public string LastUsedFolderImportFolder
        {
            get { return DorbevoSettings.GetString("last_used_folder_import", ""); }
            set { DorbevoSettings.SetString("last_used_folder_import", value); }
        }

        public string LastUsedFolderTarget
        {
            get { return DorbevoSettings.GetString("last_used_folder_target", ""); }
            set { DorbevoSettings.SetString("last_used_folder_target", value); }
        }

        public string LastUsedSnippetSourceFolder
        {
            get { return DorbevoSettings.GetString("last_used_snippet_source_folder", ""); }
            set { DorbevoSettings.SetString("last_used_snippet_source_folder", value); }
        }
    }
}

namespace Dorbevo
{
    /// <summary>
    /// User settings of the main window kept in the settings store.
    /// </summary>
    internal static class UserSettings
    {
        public static string FolderBrowserStartFolder
        {
            get { return DorbevoSettings.GetString("folder_browser_start_folder", ""); }
            set { DorbevoSettings.SetString("folder_browser_start_folder", value); }
        }

        public static int HistorySortColumn
        {
            // The value is clamped to 0..3 on read, so a stored 7 reads as 3 and -1 reads as 0;
            // the default is 2, and the setter stores any value unchanged.
            get { return Math.Max(0, Math.Min(3, DorbevoSettings.GetInteger("history_sort_column", 2))); }
            set { DorbevoSettings.SetInteger("history_sort_column", value); }
        }

        public static bool HistorySortDescending
        {
            // The sort is descending unless a value has been stored.
            get { return DorbevoSettings.GetBoolean("history_sort_descending", true); }
            set { DorbevoSettings.SetBoolean("history_sort_descending", value); }
        }
    }

    internal static class AppSettings
    {
        /// <summary>
        /// The folder of the last saved snippet output; the save dialog starts there.
        /// </summary>
        public static string LastSaveFolder
        {
            get { return DorbevoSettings.GetString("last_save_folder", ""); }
            set { DorbevoSettings.SetString("last_save_folder", value); }
        }
    }

    internal static class AppRegistry
    {
        public static int GetInt(string key, int defaultValue)
        {
            return DorbevoSettings.GetInteger(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            DorbevoSettings.SetInteger(key, value);
        }

        /// <summary>
        /// Set once a re-registration has been made; nothing here registers, so it stays false.
        /// </summary>
        public static bool IsReRegistered
        {
            get { return DorbevoSettings.GetBoolean("is_reregistered", false); }
        }

        public static void SaveUserSettingsFile()
        {
            DorbevoSettings.Save();
        }
    }

    /// <summary>
    /// Keeps the size and state of the main window and of resizable dialogs between runs, under
    /// the window's class name.
    /// </summary>
    internal static class WindowSizeService
    {
        public static void RestoreWindowSize(Window window)
        {
            string name = window.GetType().Name;
            int width = DorbevoSettings.GetInteger(name + "_width", 0);
            int height = DorbevoSettings.GetInteger(name + "_height", 0);
            // Width and height are applied together, and only when each is at least the window's
            // minimum; e.g. a stored width of 300 against a MinWidth of 400 keeps the layout's own
            // size.
            if (width >= window.MinWidth && height >= window.MinHeight)
            {
                window.Width = width;
                window.Height = height;
            }
            // Only Maximized is restored; a stored Normal or Minimized state leaves the window as
            // it opens, so it never starts minimized.
            if (DorbevoSettings.GetString(name + "_state", "") == WindowState.Maximized.ToString())
                window.WindowState = WindowState.Maximized;
        }

        public static void SaveWindowSize(Window window, WindowState state, int normalWidth, int normalHeight)
        {
            string name = window.GetType().Name;
            // A zero or negative size keeps the size stored earlier, but the state is still
            // written.
            if (normalWidth > 0 && normalHeight > 0)
            {
                DorbevoSettings.SetInteger(name + "_width", normalWidth);
                DorbevoSettings.SetInteger(name + "_height", normalHeight);
            }
            DorbevoSettings.SetString(name + "_state", state.ToString());
        }

        public static void SaveWindowSize(Window window)
        {
            // The current size is truncated to whole pixels, e.g. 812.6 becomes 812; callers that
            // track the normal size separately use the other overload.
            SaveWindowSize(window, window.WindowState, (int)window.Width, (int)window.Height);
        }
    }

    /// <summary>
    /// The fonts of the snippet panes.
    /// </summary>
    internal static class FontSettings
    {
        public static void GetSourceFont(out string font, out float size)
        {
            font = DorbevoSettings.GetString("source_font_name", "DejaVu Sans Mono");
            // Sizes are stored as whole numbers, so the float size is always integral; it is 13
            // when nothing has been stored.
            size = DorbevoSettings.GetInteger("source_font_size", 13);
        }

        public static void GetOutputFont(out string font, out float size)
        {
            font = DorbevoSettings.GetString("output_font_name", "DejaVu Sans Mono");
            size = DorbevoSettings.GetInteger("output_font_size", 13);
        }

        /// <summary>
        /// Writes the same two keys that GetSourceFont reads.
        /// </summary>
        public static void WriteSourceCodeSettings(string font, int size)
        {
            DorbevoSettings.SetString("source_font_name", font);
            DorbevoSettings.SetInteger("source_font_size", size);
        }

        public static void WriteConvertedCodeSettings(string font, int size)
        {
            DorbevoSettings.SetString("output_font_name", font);
            DorbevoSettings.SetInteger("output_font_size", size);
        }
    }
}
