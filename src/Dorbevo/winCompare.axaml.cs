/*
 * Pairs original and converted files through CompareLauncher.FilePairs and lists the originals in
 * lstFiles. Whenever the selection changes, it reads both files of the chosen pair into the two
 * text boxes and shows their paths as captions.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Avalonia.Controls;

namespace Dorbevo
{
    /// <summary>
    /// Shows original and converted code side by side; for two folders, the list on the left
    /// holds each original file that has a converted file.
    /// </summary>
    internal partial class winCompare : Window
    {
        private readonly List<KeyValuePair<string, string>> _pairs = new List<KeyValuePair<string, string>>();

        public winCompare()
        {
            InitializeComponent();
        }

        public winCompare(string original, string converted) : this()
        {
            Title = "Compare " + AppCore.SourceLanguageName + " and " + AppCore.TargetLanguageName + " Code - " + AppCore.ProductName;
            _pairs.AddRange(CompareLauncher.FilePairs(original, converted));
            // For a single original file the list shows its file name; for a folder it shows each
            // path relative to that folder, e.g. /src/a/B.java under /src shows as a/B.java.
            lstFiles.ItemsSource = _pairs.Select(p => File.Exists(original) ? Path.GetFileName(p.Key) : p.Key.Substring(original.Length).TrimStart('/', '\\')).ToList();
            lstFiles.IsVisible = _pairs.Count > 1;
            // Selecting the first item raises SelectionChanged, which loads the first pair into
            // the panes; with no pairs, both panes stay empty.
            if (_pairs.Count > 0)
                lstFiles.SelectedIndex = 0;
        }

        private void lstFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (lstFiles.SelectedIndex < 0)
                return;
            KeyValuePair<string, string> pair = _pairs[lstFiles.SelectedIndex];
            FileIO.ReadOrImportTextFile(pair.Key, out string original);
            FileIO.ReadOrImportTextFile(pair.Value, out string converted);
            lblOriginal.Content = pair.Key;
            lblConverted.Content = pair.Value;
            txtOriginal.Text = original;
            txtConverted.Text = converted;
        }
    }
}
