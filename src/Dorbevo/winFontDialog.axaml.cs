/*
 * Lists the system's font names in alphabetical order and preselects the current font and size. OK
 * copies the chosen name and size into the public fields that the caller reads after closing.
 */
using System.Linq;
using Avalonia.Controls;
using Avalonia.Interactivity;
using Avalonia.Media;

namespace Dorbevo
{
    /// <summary>
    /// Chooses a font and size for a snippet pane; _selectedFontName stays "" when cancelled.
    /// </summary>
    internal partial class winFontDialog : Window
    {
        public string _selectedFontName = "";
        public int _selectedFontSize;

        public winFontDialog()
        {
            InitializeComponent();
        }

        public winFontDialog(string title, string fontName, int fontSize) : this()
        {
            Title = title;
            var names = FontManager.Current.SystemFonts.Select(f => f.Name).OrderBy(n => n).ToList();
            lstFonts.ItemsSource = names;
            // A font that is not installed leaves no item selected, so OK changes nothing unless
            // the user picks one.
            lstFonts.SelectedItem = names.FirstOrDefault(n => n == fontName);
            numFontSize.Value = fontSize;
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            if (lstFonts.SelectedItem is string name)
            {
                _selectedFontName = name;
                // An empty size box falls back to 12, and a decimal value is truncated.
                _selectedFontSize = (int)(numFontSize.Value ?? 12);
            }
            Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
