/*
 * Collects a find term and the case and whole-word options, prefilled from the previous search.
 * TextSearch reads FindTerm, MatchCase and WholeWord after the dialog closes, and only when
 * Proceed is true.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;

namespace Dorbevo
{
    /// <summary>
    /// Asks for the text to find in one of the snippet panes.
    /// </summary>
    internal partial class winFind : Window
    {
        public bool Proceed { get; private set; }

        public winFind()
        {
            InitializeComponent();
        }

        public winFind(string where, string term, bool matchCase, bool wholeWord) : this()
        {
            Title = "Find in " + where;
            txtFindTerm.Text = term;
            chkMatchCase.IsChecked = matchCase;
            chkWholeWord.IsChecked = wholeWord;
            // The term is focused and selected once the window is shown, so typing replaces the
            // previous term.
            Opened += (s, e) => { txtFindTerm.Focus(); txtFindTerm.SelectAll(); };
        }

        public string FindTerm => txtFindTerm.Text ?? "";
        public bool MatchCase => chkMatchCase.IsChecked == true;
        public bool WholeWord => chkWholeWord.IsChecked == true;

        private void cmdFind_Click(object sender, RoutedEventArgs e)
        {
            // Find with an empty term closes like Cancel and leaves Proceed false.
            Proceed = FindTerm.Length > 0;
            Close();
        }

        private void cmdCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
