/*
 * Finds text in a snippet pane's TextBox. PerformSearch asks for a term and options through
 * winFind, stores them in static fields shared by every TextSearch, and searches from the top.
 * PerformSearchAgain searches from the end of the current selection. Search calls FindNext and
 * wraps once to the start, then either reports a miss in a message or focuses the box and selects
 * the match.
 */
using System;
using System.Threading.Tasks;
using Avalonia.Controls;

namespace Dorbevo
{
    internal enum SearchLocation { OriginalCode, ConvertedCode }

    /// <summary>
    /// Find and Find Again in one snippet pane. The last search term is shared by both panes, so
    /// Find Again continues with it in whichever pane had the focus.
    /// </summary>
    internal class TextSearch
    {
        private static string _searchTerm = "";
        private static bool _matchCase;
        private static bool _wholeWord;

        private readonly TextBox _textBox;
        private readonly Window _owner;

        public TextSearch(TextBox textBox, Window owner)
        {
            _textBox = textBox;
            _owner = owner;
        }

        public static bool HasPreviousSearch => _searchTerm.Length > 0;

        public async Task PerformSearch(SearchLocation location)
        {
            var dialog = new winFind(location == SearchLocation.OriginalCode ? "Original Code" : "Converted Code", _searchTerm, _matchCase, _wholeWord);
            await dialog.ShowDialog(_owner);
            // Cancel, or Find with an empty term (winFind leaves Proceed false then), keeps the
            // last search unchanged.
            if (!dialog.Proceed)
                return;

            _searchTerm = dialog.FindTerm;
            _matchCase = dialog.MatchCase;
            _wholeWord = dialog.WholeWord;
            await Search(0);
        }

        public async Task PerformSearchAgain()
        {
            // Math.Max takes the later end of the selection so the current match is passed over;
            // e.g. a match selected from 10 to 14 restarts the search at 14.
            if (HasPreviousSearch)
                await Search(Math.Max(_textBox.SelectionStart, _textBox.SelectionEnd));
        }

        /// <summary>
        /// Selects the next match at or after start, wrapping once to the top.
        /// </summary>
        private async Task Search(int start)
        {
            string text = _textBox.Text ?? "";
            int index = FindNext(text, _searchTerm, start, _matchCase, _wholeWord);
            // Only a search that began past 0 wraps, because one that began at 0 has already
            // covered the whole text.
            if (index < 0 && start > 0)
                index = FindNext(text, _searchTerm, 0, _matchCase, _wholeWord);

            if (index < 0)
            {
                await MessageDialogs.ShowMessage(_owner, "'" + _searchTerm + "' was not found.");
                return;
            }

            _textBox.Focus();
            // Setting the caret clears the selection, so it goes first.
            _textBox.CaretIndex = index + _searchTerm.Length;
            _textBox.SelectionStart = index;
            _textBox.SelectionEnd = index + _searchTerm.Length;
        }

        public static int FindNext(string text, string term, int start, bool matchCase, bool wholeWord)
        {
            StringComparison comparison = matchCase ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            // The start is clamped to the text length because IndexOf throws beyond it; each retry
            // starts one past the previous hit, so overlapping matches are tried too.
            for (int index = text.IndexOf(term, Math.Min(start, text.Length), comparison); index >= 0; index = text.IndexOf(term, index + 1, comparison))
            {
                // A whole-word hit needs no letter, digit or underscore directly before and after
                // it; e.g. "cat" fails in "cat_x" but passes in "cat.x".
                if (!wholeWord || (!IsWordChar(text, index - 1) && !IsWordChar(text, index + term.Length)))
                    return index;
                // Stops at the last character so the next IndexOf never starts beyond the text.
                if (index + 1 >= text.Length)
                    break;
            }
            return -1;
        }

        private static bool IsWordChar(string text, int index)
        {
            // Positions outside the text count as non-word, so a match at either end of the text
            // can still be a whole word.
            return index >= 0 && index < text.Length && (char.IsLetterOrDigit(text[index]) || text[index] == '_');
        }
    }
}
