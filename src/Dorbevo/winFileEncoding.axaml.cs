/*
 * Offers a fixed list of encoding web names and preselects the one that FileIO.DefaultEncoding
 * currently uses. OK stores the chosen name under default_file_encoding, and Cancel stores
 * nothing.
 */
using System.Linq;
using System.Text;
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
    /// <summary>
    /// Chooses the encoding of code files that have no byte-order mark.
    /// </summary>
    internal partial class winFileEncoding : Window
    {
        private static readonly string[] _encodings = { "utf-8", "windows-1252", "iso-8859-1", "windows-1250", "windows-1251", "shift_jis", "gb2312", "big5", "euc-kr" };

        public winFileEncoding()
        {
            InitializeComponent();
        }

        public winFileEncoding(bool firstRun) : this()
        {
            // The sentence about a non-English system is added in front only when firstRun is
            // true.
            lblCaption.Text = (firstRun ? "Your system's language is not English. " : "") + "Choose the encoding in which " + AppCore.ProductName + " reads code files that have no byte-order mark:";
            cboEncoding.ItemsSource = _encodings;
            string current = FileIO.DefaultEncoding.WebName;
            // A current encoding that is not in the list, e.g. utf-16, falls back to utf-8, the
            // first entry.
            cboEncoding.SelectedItem = _encodings.FirstOrDefault(e => e == current) ?? _encodings[0];
        }

        private void cmdOK_Click(object sender, RoutedEventArgs e)
        {
            DorbevoSettings.SetString("default_file_encoding", (string)cboEncoding.SelectedItem);
            Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
